/*
 * A simple-follower action for handing out food or metal. A static predicate decides whether a
 * follower is short of either resource. Begin opens the information panel's Distribute entry and
 * starts the work animation. Update keeps facing the target until time runs out, then stops the
 * animation and succeeds; it moves no resources itself.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Distribute : SimpleFollowerAction
    {
        [ProtoMember(1)]
        ITarget target;

        /// <summary>
        /// Kinds of goods that can be handed out, with None as the empty value.
        /// </summary>
        public enum Type
        {
            None,
            Food,
            Metal
        };

        public static Predicate<Follower> isValidTarget = new Predicate<Follower>(IsValidTarget);

        public Distribute()
        {
        }

        /// <summary>
        /// A follower qualifies when either its own food is below its abundance level or its city's
        /// metal per follower is below its metal abundance level; for example, food 3 against a
        /// level of 5 qualifies even when metal is plentiful.
        /// </summary>
        public static bool IsValidTarget(Follower target)
        {
            bool validFollowerFood = target.food < target.foodAbundanceLevel;

            bool validCityMetal =
                (target.homeCity.cProps.storage.GetMetalsPerFollower() < target.metalsAbundanceLevel);

            return (validFollowerFood || validCityMetal);
        }

        public Distribute Set(ITarget target = null, int timeUnitsAvailable = 0, bool skipIfFailure = false)
        {
            this.target = target;
            this.skipIfFailure = skipIfFailure;
            this.SetTimeUnits(timeUnitsAvailable);

            return this;
        }

        public override void OnClear()
        {
            target = null;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == null) target = null;
        }

        protected override Status Begin()
        {
            // The panel is opened once, when the action starts.
            InformationPanel.instance.Open("Distribute");

            if (simpleFollower.followerAnimation)
            {
                simpleFollower.followerAnimation.Work();
            }

            return Status.Running;
        }

        public override Status Update()
        {
            var animation = simpleFollower.followerAnimation;
            // While time remains, the follower only turns toward the target; nothing else changes.
            if (this.UpdateTimeUnits())
            {
                if (target != null && animation)
                {
                    animation.LookToPoint(target.centerTile.point);
                }

                return Status.Running;
            }

            if (animation)
            {
                animation.Stop();
            }

            return Status.Success;
        }

        public override object GetTargetObject()
        {
            return this.target;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
