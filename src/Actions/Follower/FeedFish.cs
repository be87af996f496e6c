/*
 * Runs a follower feeding a fish school, in a boat if the animation has one. Begin checks that the
 * school still exists and credits Sustenance and Abundance. Update calls FeedFish on the school
 * each tick until the time units run out. End returns the unused time to the school, but only when
 * plannedChange is positive.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FeedFish : FollowerAction
    {
        [ProtoMember(1)]
        public FishSchool target;

        [ProtoMember(2)]
        public float plannedChange;

        public override FollowerActionType Type { get { return FollowerActionType.FeedFish; } }

        public override void OnClear()
        {
            target = null;
        }

        public static bool IsValidTarget(FishSchool target)
        {
            return target != null;
        }

        public static bool IsValidStartTarget(FishSchool target)
        {
            return IsValidTarget(target);
        }

        public static Predicate<FishSchool> isValidTarget = IsValidTarget;
        public static Predicate<FishSchool> isValidStartTarget = IsValidStartTarget;

        public FeedFish Set(bool skipIfFailure = false, float plannedChange = 0f, FishSchool target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.plannedChange = plannedChange;

            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            // Before serialization, a school whose bool conversion is false is replaced with null
            // so that only a live reference is stored.
            if (target == false)
                target = null;
        }

        protected override Status Begin()
        {
            if (target == false || !IsValidTarget(target))
                return Status.Failure;

            follower.needs.ActionDone(Need.Sustenance, 1f);
            follower.needs.ActionDone(Need.Abundance, 1f);

            if (follower.followerAnimation && follower.followerAnimation.HasBoat)
                follower.followerAnimation.ActivateBoat(true);

            return Status.Running;
        }

        public override Status Update()
        {
            if (target == null || !IsValidTarget(target))
                return Status.Failure;

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.LookToPoint(target.transform.position);
                followerAnimation.Special1();
            }

            // FeedFish runs on every Update that passes the validity check, including the last
            // one. The number of calls therefore equals the number of successful updates.
            target.FeedFish();

            if (UpdateTimeUnits())
            {
                return Status.Running;
            }
            else
            {
                if (followerAnimation)
                    followerAnimation.Stop();
                return Status.Success;
            }
        }

        protected override void End()
        {
            // Reserved time is returned only for a positive plannedChange. A zero or negative
            // plannedChange leaves the school's reservation as it is.
            if (plannedChange > 0f && target != null)
                target.ReturnReservedTime(TimeUnits);
        }

        public override object GetTargetObject()
        {
            return target;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
