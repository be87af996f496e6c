/*
 * Runs a follower killing another follower. Begin rejects a target that is already gone. Update
 * works until the time units run out, then kills the target with cause KilledByFollower and
 * succeeds, with no fight roll.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class KillFollower : FollowerAction
    {
        [ProtoMember(1)]
        public Follower target;

        public override FollowerActionType Type { get { return FollowerActionType.KillFollower; } }

        public override void OnClear()
        {
            target = null;
        }

        public KillFollower Set(bool skipIfFailure = false, Follower target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == false)
                target = null;
        }

        protected override Status Begin()
        {
            // The target is checked only here; Update does not check it again before killing.
            if (target == false)
                return Status.Failure;

            return Status.Running;
        }

        public override Status Update()
        {
            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
                followerAnimation.Work();

            // When time remains the action keeps running. Otherwise the kill happens straight
            // away, unlike the animal actions, which roll FightOrFlight.
            if (UpdateTimeUnits())
                return Status.Running;

            //Success
            target.Kill(CauseOfDeath.KilledByFollower);

            return Status.Success;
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
