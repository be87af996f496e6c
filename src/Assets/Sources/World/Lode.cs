using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// A segment of an island's main land where ores of one kind are generated together.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Lode
{
	[ProtoMember(1)]
	public Island island;

	[ProtoMember(2)]
	public List<Tile> tiles = new List<Tile>();

	/// <summary>Whether ores have been generated in the lode</summary>
	[ProtoMember(3)]
	public bool isUsed;

	/// <summary>Whether the lode has tiles for ores besides its center</summary>
	public bool IsValid
	{
		get { return tiles.Count > 1; }
	}
}
