/*
 * Plays one of several combat animations on a simple follower for a number of time units, then
 * succeeds. While time remains, the follower turns to face a target if one is set. The chosen
 * animation starts once in Begin, and Update only refreshes the facing until UpdateTimeUnits
 * reports that time is used up.
 */
using ProtoBuf;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Warrior : SimpleFollowerAction
    {
        /// <summary>
        /// PlayAnimation maps these combat moves onto generic follower animation slots; for
        /// example, Defend plays Build and Charge plays the looping animation.
        /// </summary>
        public enum Animation
        {
            Attack,
            Defend,
            Charge,
            ShieldBang,
            Taunt,
            Stomp,
            Threaten
        }

        /// <summary>
        /// protobuf-net stores the enum as its number, so reordering the members changes what a
        /// loaded save plays.
        /// </summary>
        [ProtoMember(1)]
        private Animation animation;

        [ProtoMember(2)]
        private ITarget target;

        public Warrior()
        {
        }

        public Warrior Set(Animation animation = Animation.Attack, ITarget target = null, int timeUnitsAvailable = 0,
            bool skipIfFailure = false)
        {
            this.animation = animation;
            this.target = target;
            this.skipIfFailure = skipIfFailure;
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

        private void PlayAnimation()
        {
            var followerAnimation = simpleFollower.followerAnimation;

            // Without an animation component nothing plays, but the action still runs for its time
            // units.
            if ((bool) followerAnimation)
            {
                switch (animation)
                {
                    case Animation.Attack:
                        followerAnimation.Work();
                        break;
                    case Animation.Defend:
                        followerAnimation.Build();
                        break;
                    case Animation.ShieldBang:
                        followerAnimation.Special1();
                        break;
                    case Animation.Taunt:
                        followerAnimation.Special2();
                        break;
                    case Animation.Stomp:
                        followerAnimation.Special3();
                        break;
                    case Animation.Threaten:
                        followerAnimation.Special4();
                        break;
                    case Animation.Charge:
                        followerAnimation.Looping();
                        break;
                }
            }
        }

        protected override Status Begin()
        {
            PlayAnimation();
            return Status.Running;
        }

        public override Status Update()
        {
            if (UpdateTimeUnits())
            {
                if (target != null)
                {
                    // This call needs followerAnimation whenever a target is set, because it lacks
                    // the check that PlayAnimation makes.
                    simpleFollower.followerAnimation.LookToPoint(target.centerTile.point);
                }

                return Status.Running;
            }

            return Status.Success;
        }

        /// <summary>
        /// Both accessors expose the same target, while Trader reports none through GetTarget.
        /// </summary>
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
