/*
 * Gathers food from a berry bush. Begin satisfies the Sustenance and Abundance needs once and
 * starts the picking animation. Each Update then takes a fixed amount of food from the bush into
 * the follower's resources until the time units or the bush's food run out.
 */
namespace Skynet.Actions
{
	[ProtoBuf.ProtoContract]
	public class PickBerries : FollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1)]
		public BerryBush target;
		#endregion

		public PickBerries()
		{
		}

		public override FollowerActionType Type
		{
			get { return FollowerActionType.PickBerries; }
		}

		public PickBerries Set(bool skipIfFailure = false, BerryBush target = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			return this;
		}

		public override void OnClear()
		{
			this.target = null;
		}

		protected override Action.Status Begin()
		{
			if (this.target == null) return Action.Status.Failure;

			follower.needs.ActionDone(Need.Sustenance, 1f);
			follower.needs.ActionDone(Need.Abundance, 1f);

			if (follower.followerAnimation)
			{
				follower.followerAnimation.DisableAllTools();
				follower.followerAnimation.Special1();
			}

			return Action.Status.Running;
		}

		protected override void End()
		{
		}

		public override Action.Status Update()
		{
			if (this.target == null) return Action.Status.Failure;

			var animation = follower.followerAnimation;
			if (animation)
			{
				animation.LookToPoint(target.centerTile.point);
				animation.Special1();
			}

			// Both an exhausted time budget and an empty bush end the action with Success, not
			// Failure; Food is only checked when UpdateTimeUnits returned true.
			if (base.UpdateTimeUnits() && (this.target).Food > 0)
			{
				GatherFood();
			}
			else
			{
				if (animation) animation.Stop();
				return Action.Status.Success;
			}

			return Action.Status.Running;
		}

		void GatherFood()
		{
			FollowerValues values = Values.follower;

			// Only the amount TakeFood actually returns is credited, and nothing is added when it
			// returns zero or less.
			int taken = target.TakeFood(values.berriesGatheredPerTimeunitUpdate);

			if (taken > 0)
			{
				follower.AddResource(Resource.Food, taken);
			}
		}

		public override ITarget GetTarget()
		{
			return this.target;
		}
	}
}
