/*
 * Prepares a follower's children for migration. It takes them out of the home city's queue of
 * grown children, marks every child as migrating, hides babies so the follower carries them, and
 * walks the older children to the target tile to wait there. Begin does all of this in one call
 * and returns Success, or Failure when the follower has no children.
 */
using System.Collections.Generic;

namespace Skynet.Actions
{
	/// <summary>
	///	Sends the follower's children towards a target tile. Babies are hidden and carried by the follower.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class MoveChildren : FollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1)]
		public Tile targetTile;
		#endregion

		public MoveChildren()
		{
		}

		public override FollowerActionType Type
		{
			get { return FollowerActionType.MoveChildren; }
		}

		public override void OnClear()
		{
			this.targetTile     = null;
		}

		public MoveChildren Set(bool skipIfFailure = false, Tile targetTile = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.targetTile    = targetTile;
			return this;
		}


		[ProtoBuf.ProtoBeforeSerialization]
		void OnSerialize()
		{
			if (targetTile == null) this.targetTile = null;
		}

		protected override Action.Status Begin()
		{
			if (follower.children.Count == 0)
			{
				CarryBaby(false);
				return Action.Status.Failure;
			}
			
			// The city's queue is copied into a pooled queue and cleared, and only children that
			// do not belong to this follower are re-added. Children leaving with the parent
			// therefore stop waiting in this city's grown-children queue. The pooled queue is
			// released afterwards.
			if ((follower.homeCity).grownChildrenQueue.Count > 0)
			{
				Queue<ChildData> newQueue = Smooth.Pools.QueuePool<ChildData>.Instance.Borrow();
				newQueue.Enqueue((follower.homeCity).grownChildrenQueue);
				(follower.homeCity).grownChildrenQueue.Clear();
				
				while (newQueue.Count > 0)
				{
					ChildData child = newQueue.Dequeue();
					
					if (!follower.children.Contains(child))
					{
						(follower.homeCity).EnqueueGrownChild(child);
					}
				}

				Smooth.Pools.QueuePool<ChildData>.Instance.Release(newQueue);
			}
			
			bool carryBaby = false;
			int notBabyAge = Values.follower.notBabyAge;
			
			for (int i = 0; i < follower.children.Count; i++)
			{
				ChildData child = follower.children[i];
				child.migrating = true;
				
				// Children younger than notBabyAge are hidden instead of walked, and one such baby
				// is enough to turn on the carried-baby tool.
				if (child.myAge < notBabyAge)
				{
					(child.thisChildFollower).gameObject.SetActive(false);
					carryBaby       = true;
					continue;
				}
				
				child.GoToTileAndWait(targetTile);
			}
			
			CarryBaby(carryBaby);
			
			return Action.Status.Success;
		}

		void CarryBaby(bool carry)
		{
			if (follower.followerAnimation)
			{
				follower.followerAnimation.tools[2].SetActive(carry);
			}
		}

		public override ITarget GetTarget()
		{
			return this.targetTile;
		}
	}
}
