/*
 * Pairs a commandment with one associated foundation in a protobuf-serializable component; the
 * constructor stores both given references as they are.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class CommandmentAssociationConnection : MonoBehaviour
{
	#region Fields

	[ProtoMember(1)]
	public Commandment commandment;

	[ProtoMember(2)]
	public CommandmentFoundation association;

	#endregion

	#region Constructor

	public CommandmentAssociationConnection(Commandment p_commandment, CommandmentFoundation p_association)
	{
		this.commandment = p_commandment;
		this.association = p_association;
	}

	#endregion
}
