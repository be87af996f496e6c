/*
 * A follower action that destroys fish in a school in fixed packages per update. It uses the work
 * animation while doing so. Begin validates and registers use of the school, lowers the follower's
 * sustenance and abundance needs, and shows a boat if one exists. Update subtracts each batch from
 * reservedDestruction until time runs out or the school stops being fishable. End gives back any
 * unused reservation.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class DestroyFishInSchool : FollowerAction
    {
        [ProtoMember(1)]
        public FishSchool target;
        /// <summary>
        /// Reserved package count; each update subtracts packagesDestroyedPerUpdate from it, and
        /// End returns only what remains above zero.
        /// </summary>
        [ProtoMember(2)]
        public int reservedDestruction;

        public override FollowerActionType Type
        {
            get { return FollowerActionType.DestroyFishInSchool; }
        }

        public static Predicate<FishSchool> isValidTarget = new Predicate<FishSchool>(IsValidTarget);
        public static Predicate<FishSchool> isValidStartTarget = new Predicate<FishSchool>(IsValidStartTarget);

        public DestroyFishInSchool()
        {
        }

        public override void OnClear()
        {
            target = null;
        }

        public static bool IsValidTarget(FishSchool target)
        {
            return target != null && target.CanBeFishedFrom;
        }
        public static bool IsValidStartTarget(FishSchool target)
        {
            return IsValidTarget(target);
        }

        public DestroyFishInSchool Set(bool skipIfFailure = false, int reservedDestruction = 0, FishSchool target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.reservedDestruction = reservedDestruction;
            return this;
        }

        /// <summary>
        /// Turns a destroyed Unity target into a real null so the saved data does not point at a
        /// destroyed school.
        /// </summary>
        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (!target) target = null;
        }

        protected override Status Begin()
        {
            // The negated check rejects both a missing and a destroyed school.
            if (!target || !target.CanBeFishedFrom) return Status.Failure;

            target.RegisterUse();

            follower.needs.NegativeAction(Need.Sustenance);
            follower.needs.NegativeAction(Need.Abundance);

            if (follower.followerAnimation && follower.followerAnimation.HasBoat)
                follower.followerAnimation.ActivateBoat(true);

            return Status.Running;
        }

        public override Status Update()
        {
            // Ends with Success as soon as the school is gone or no longer fishable, so the
            // remaining reservation is handled in End.
            if (target == null || !target.CanBeFishedFrom) return Status.Success;

            var animation = follower.followerAnimation;
            if (animation)
            {
                animation.LookToPoint(target.transform.position);
                animation.Work();
            }

            // Packages are destroyed only while fish remain, yet the time keeps counting down
            // either way.
            if (target.HasFish)
            {
                int packages = IslandFishManager.values.packagesDestroyedPerUpdate;
                target.DestroyFish(packages);
                reservedDestruction -= packages;
            }

            if (UpdateTimeUnits())
                return Status.Running;

            // The animation is not stopped at completion.
            return Status.Success;
        }

        protected override void End()
        {
            // For example, 9 reserved with 3 destroyed per update over 2 updates returns 3 to the
            // school.
            if (reservedDestruction > 0 && target) target.ReturnReservedTime(reservedDestruction);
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
