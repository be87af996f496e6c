/*
 * Runs a follower killing an animal as a warrior. Begin switches the follower to Warrior mode, and
 * Update works until the time units run out. A single FightOrFlight roll then decides whether the
 * animal dies. No resources are gained or spent, and the action succeeds either way.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FollowerKillAnimal : FollowerAction
    {
        [ProtoMember(1)]
        public Animal target;

        public override FollowerActionType Type { get { return FollowerActionType.FollowerKillAnimal; } }

        public override void OnClear()
        {
            target = null;
        }

        public FollowerKillAnimal Set(bool skipIfFailure = false, Animal target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            // Before serialization, a target whose bool conversion is false is replaced with null.
            if (target == false)
                target = null;
        }

        protected override Status Begin()
        {
            if (target == false)
                return Status.Failure;

            follower.currentHuntMode = Follower.HuntMode.Warrior;

            return Status.Running;
        }

        public override Status Update()
        {
            if (target == null)
                return Status.Failure;

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
                followerAnimation.Work();

            if (UpdateTimeUnits())
                return Status.Running;

            // If FightOrFlight returns true, the animal survives, yet the action still returns
            // Success.
            bool success = !target.FightOrFlight(follower);
            if (success)
            {
                target.Die();
            }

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
