/*
 * Runs a follower working a farm for food. Begin rejects a farm that is gone, no longer on a farm
 * tile or out of crops, and credits the Sustenance and Abundance needs otherwise. Each Update
 * works the farm once and adds food scaled by the city's Granary expertise. Whenever the action
 * ends early or fails, unspent time units are handed back to the farm through ReturnWorkTime.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Farm : FollowerAction
    {
        [ProtoMember(1)]
        public global::Farm target;

        public override FollowerActionType Type { get { return FollowerActionType.Farm; } }

        public override void OnClear()
        {
            target = null;
        }

        /// <summary>
        /// A farm is valid only when it exists, its center tile is still of farm type and its crops
        /// are above zero. The start check applies exactly the same test.
        /// </summary>
        public static bool IsValidTarget(global::Farm target)
        {
            return target != null && target.centerTile.type == Tile.Type.Farm && target.crops > 0;
        }

        public static bool IsValidStartTarget(global::Farm target)
        {
            return IsValidTarget(target);
        }

        public static Predicate<global::Farm> isValidTarget = IsValidTarget;
        public static Predicate<global::Farm> isValidStartTarget = IsValidStartTarget;

        public Farm Set(bool skipIfFailure = false, global::Farm target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            return this;
        }

        protected override Status Begin()
        {
            if (!IsValidTarget(target))
            {
                // Unspent time units go back to the farm before failing, so the time reserved on
                // it is not left claimed by an action that never ran.
                if (TimeUnits > 0 && target != null)
                    target.ReturnWorkTime(TimeUnits);
                return Status.Failure;
            }

            follower.needs.ActionDone(Need.Sustenance, 1f);
            follower.needs.ActionDone(Need.Abundance, 1f);
            return Status.Running;
        }

        protected override void End()
        {
            if (target != null && TimeUnits > 0)
                target.ReturnWorkTime(TimeUnits);
        }

        public override Status Update()
        {
            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.LookToPoint(target.centerTile.point);
                followerAnimation.Work();
            }

            // While time remains, a farm that was raized mid-work fails the action after returning
            // its unspent time. Otherwise one unit of farm work is done and the action keeps
            // running.
            if (UpdateTimeUnits())
            {
                if (target != null && target.isRaized)
                {
                    if (TimeUnits > 0)
                        target.ReturnWorkTime(TimeUnits);
                    return Status.Failure;
                }

                WorkFarm();
                return Status.Running;
            }

            // The final Update also works the farm, so every Update that does not fail produces
            // exactly one WorkFarm call.
            WorkFarm();

            return Status.Success;
        }

        private void WorkFarm()
        {
            if (target == null)
                return;

            FollowerValues followerValues = Values.follower;
            target.Work();
            // Example: with foodGainPerTimeUnit 1, foodGainPerExpertiseBonus 0.5 and Granary level
            // 2, each call adds 1 + 0.5 × 2 = 2 food.
            float addFood = followerValues.foodGainPerTimeUnit + followerValues.foodGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Granary);
            follower.AddResource(Resource.Food, addFood);
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
