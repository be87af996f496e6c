/*
 * Plants a new berry bush on a target tile. Begin satisfies the Sustenance and Abundance needs and
 * starts the work animation, and Update keeps working while time units remain. When they are
 * spent, CreateNewBush pays the food cost and spawns, initializes and registers a growing bush on
 * the tile.
 */
using UnityEngine;

namespace Skynet.Actions
{
	[ProtoBuf.ProtoContract]
	public class PlantBerries : FollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1)]
		private Tile targetTile;
		#endregion

		public PlantBerries()
		{
		}

		public override FollowerActionType Type
		{
			get { return FollowerActionType.PlantBerries; }
		}

		public PlantBerries Set(bool skipIfFailure = false, Tile targetTile = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.targetTile = targetTile;
			return this;
		}

		public override void OnClear()
		{
			this.targetTile = null;
		}

		protected override Action.Status Begin()
		{
			if (targetTile == null) return Action.Status.Failure;

			follower.needs.ActionDone(Need.Sustenance, 1f);
			follower.needs.ActionDone(Need.Abundance, 1f);
			if (follower.followerAnimation) follower.followerAnimation.Work();

			return Action.Status.Running;
		}

		public override Action.Status Update()
		{
			var animation = follower.followerAnimation;
			if (animation)
			{
				animation.LookToPoint(targetTile.point);
				animation.Work();
			}

			// The bush is created only on the update where the time budget is used up, so no bush
			// exists until the full planting time has passed.
			if (!base.UpdateTimeUnits())
			{
				CreateNewBush();
				if (animation) animation.Stop();
				return Action.Status.Success;
			}

			return Action.Status.Running;
		}

		void CreateNewBush()
		{
			follower.SpendResource(Resource.Food, Values.berries.foodCostToPlant);

			Map map = Map.current;
			// Random.Range with int arguments excludes 360, which gives a yaw of 0 to 359 degrees.
			BerryBush bush = PrefabHelper.Spawn<BerryBush>(map.berryBushPrefab, targetTile.point, Quaternion.Euler(0.0f, Random.Range(0, 360), 0.0f), map.berryBushFolder);
			bush.Initialize(targetTile);
			bush.SetToGrowing();
			map.AddBerryBush(bush);
		}

		public override ITarget GetTarget()
		{
			return this.targetTile;
		}
	}
}
