/*
 * A follower action that works on a berry bush for its time units and then sets the bush to
 * wither. Begin rejects a missing bush and starts the work animation once. Update counts down the
 * time and, when it runs out, withers the bush and stops the animation.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class DestroyBerries : FollowerAction
    {
        [ProtoMember(1)]
        public BerryBush target;

        public override FollowerActionType Type
        {
            get { return FollowerActionType.DestroyBerries; }
        }

        public DestroyBerries() { }

        public DestroyBerries Set(bool skipIfFailure = false, BerryBush target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            return this;
        }

        protected override Status Begin()
        {
            if (target == null)
                return Status.Failure;

            // The work animation is started only here, not on every tick.
            this.follower.followerAnimation.Work();
            return Status.Running;
        }

        public override Status Update()
        {
            // Each call uses up time; the bush is affected only after the time is used up.
            if (this.UpdateTimeUnits())
                return Status.Running;

            DestroyBush();

            this.follower.followerAnimation.Stop();

            return Status.Success;
        }

        /// <summary>
        /// The bush is set to withering rather than removed outright.
        /// </summary>
        private void DestroyBush()
        {
            target.SetToWithering();
        }

        public override ITarget GetTarget()
        {
            return target;
        }

        public override void OnClear()
        {
            this.target = null;
        }

    }
}
