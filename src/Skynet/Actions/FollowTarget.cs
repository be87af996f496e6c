/*
 * Keeps a walkable agent chasing whatever tile its target occupies. Each update sets the agent's
 * logical tile to the target's tile and lets the animation walk there over one time unit. Set
 * fills the serialized fields, and Begin just reports Running. Update never returns Success:
 * reaching the target only stops the animation, and only a null target gives Failure.
 */
using ProtoBuf;
using UnityEngine.Serialization;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FollowTarget : WalkableAction
    {
        [ProtoMember(1)]
        private ITarget target;

        [ProtoMember(2)]
        private bool run;

        public FollowTarget()
        {
        }

        public FollowTarget Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, ITarget target = null,
            bool run = false)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.run = run;
            SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            target = null;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == null)
            {
                target = null;
            }
        }

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);

            // For an action already under way when the game was loaded, the animation is turned
            // back toward the target's tile. A missing animation only logs a warning.
            if (hasBegun)
            {
                var a = walkable.animation;
                if (!a)
                {
                    UnityEngine.Debug.LogWarning("No animation in Deserialized()", agent);
                }
                else
                {
                    a.LookToPoint(target.centerTile.point);
                }
            }
        }

        //--Status

        protected override Status Begin()
        {
            return Status.Running;
        }

        public override Status Update()
        {
            UpdateTimeUnits();

            var animation = walkable.animation;
            if ((bool) animation)
            {
                // Snapping to the logical tile first ends any walk still playing from the previous
                // update, so each new walk starts from where the agent logically is.
                animation.SnapToPoint(walkable.centerTile.point);
            }

            if (target == null)
            {
                return Status.Failure;
            }

            // On the same tile as the target, the animation stops but the action keeps running, so
            // following resumes once the target moves away.
            if (walkable.centerTile == target.centerTile)
            {
                if ((bool) animation)
                {
                    animation.SnapToPoint(walkable.centerTile.point);
                    animation.Stop();
                }

                return Status.Running;
            }

            if ((bool) animation)
            {
                // The walk lasts one time unit in seconds, matching the single jump of the logical
                // tile below.
                animation.WalkToPoint(target.centerTile.point, GameTime.GetInstance().secondsPerTimeUnit, run);
            }

            // The logical position jumps right away, ahead of the animation; the snap at the start
            // of the next update completes the visual move.
            walkable.centerTile = target.centerTile;

            return Status.Running;
        }

        //--Target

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
