/*
 * A follower action that razes a mine after its time units run out. The warrior flag turns on fire
 * particles at the start and picks the looping animation over the build animation. The mine is
 * then destroyed through Map.current.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class DestroyMine : GeneralFollowerAction
    {
        [ProtoMember(1)]
        private global::Mine target;

        [ProtoMember(2)]
        private bool warrior = false;

        [ProtoMember(3)]
        public OreType oreType = OreType.NoOre;

        public static Predicate<global::Mine> isValidTarget = new Predicate<global::Mine>(IsValidTarget);

        public DestroyMine() { }

        /// <summary>
        /// A mine is valid only when it exists and has not already been razed.
        /// </summary>
        public static bool IsValidTarget(global::Mine target)
        {
            var valid = false;
            if (target != null && !target.isRaized)
                valid = true;
            return valid;
        }

        public DestroyMine Set(bool skipIfFailure = false, global::Mine target = null, bool warrior = false, OreType oreType = OreType.NoOre)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.warrior = warrior;
            this.oreType = oreType;

            return this;
        }

        public override void OnClear()
        {
            this.target = null;
        }

        protected override Status Begin()
        {
            if (!IsValidTarget(target)) return Status.Failure;
            // Fire particles appear only for warrior raids and are turned on once, at the start.
            if (warrior)
                target.ShowFireParticles(true);
            return Status.Running;
        }

        public override Status Update()
        {
            var animation = follower.followerAnimation;
            if (animation)
            {
                // Faces the mine's center tile on every tick while time passes.
                animation.LookToPoint(target.centerTile.point);
                if (warrior)
                    animation.Looping();
                else
                    animation.Build();
            }

            if (UpdateTimeUnits())
                return Status.Running;

            // Once time is up the map destroys the mine; the warrior flag is not passed on here.
            Map.current.DestroyMine(target);

            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
