/*
 * Lets a SimpleFollower, cached from the same GameObject in Awake, act as both action performer
 * and walkable for the agent order queue.
 */
using UnityEngine;
using ProtoBuf;

namespace Skynet
{
	[ProtoContract(AsReferenceDefault = true)]
	public class SimpleFollowerAgent : Agent
	{
		SimpleFollower simpleFollower;

		public SimpleFollowerAgent()
		{
		}

		public override IActionPerformer ActionPerformer
		{
			get { return simpleFollower; }
		}
		public override IWalkable Walkable
		{
			get { return simpleFollower; }
		}

		protected void Awake()
		{
			simpleFollower = GetComponent<SimpleFollower>();
		}
	}
}
