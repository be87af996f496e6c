/*
 * A follower action that razes a farm after its time units run out. The warrior flag chooses the
 * looping animation instead of the build animation and is also passed to the map's DestroyFarm, so
 * raids and ordinary dismantling share one flow.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class DestroyFarm : GeneralFollowerAction
    {
        [ProtoMember(1)]
        private global::Farm target;

        [ProtoMember(2)]
        private bool warrior;

        /// <summary>
        /// Cached delegate for passing the validity check without allocating.
        /// </summary>
        public static Predicate<global::Farm> isValidTarget = new Predicate<global::Farm>(IsValidTarget);

        public DestroyFarm() { }

        /// <summary>
        /// Only a null check; a farm that has already been destroyed is not screened out here.
        /// </summary>
        public static bool IsValidTarget(global::Farm target)
        {
            return target != null;
        }

        /// <summary>
        /// The map argument is not stored; Update uses Map.current instead.
        /// </summary>
        public DestroyFarm Set(
            bool skipIfFailure = false,
            global::Farm target = null,
            bool warrior = false,
            Map map = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.warrior = warrior;

            return this;
        }

        public override void OnClear()
        {
            this.target = null;
        }

        protected override Status Begin()
        {
            if (!IsValidTarget(target)) return Status.Failure;
            return Status.Running;
        }

        public override Status Update()
        {
            var animation = follower.followerAnimation;
            if (animation)
            {
                // Faces the farm's center tile on every tick, so the pose is kept while time
                // passes.
                animation.LookToPoint(target.centerTile.point);
                if (warrior)
                    animation.Looping();
                else
                    animation.Build();
            }

            if (UpdateTimeUnits())
                return Status.Running;

            // The farm is destroyed only after UpdateTimeUnits reports that no time is left.
            var map = Map.current;
            map.DestroyFarm(target, warrior);
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
