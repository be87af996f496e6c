/*
 * Runs a follower fishing at sea from a fish school. Begin registers use of the school, spends the
 * metal cost up front and resets the tally of gathered food. Each Update catches fish while the
 * school has any and adds them to the follower's food. The action succeeds early when food reaches
 * the storage maximum, or otherwise when time runs out. End hands any remaining time units back to
 * the school.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FishAtSea : FollowerAction
    {
        [ProtoMember(1)]
        public FishSchool target;

        [ProtoMember(2)]
        public float metalCost;

        [ProtoMember(3)]
        public float gatheredFood;

        public override FollowerActionType Type { get { return FollowerActionType.FishAtSea; } }

        public override void OnClear()
        {
            target = null;
        }

        /// <summary>
        /// A school counts as valid only if it exists and reports CanBeFishedFrom, and the start
        /// check is the same test.
        /// </summary>
        public static bool IsValidTarget(FishSchool target)
        {
            return target != null && target.CanBeFishedFrom;
        }

        public static bool IsValidStartTarget(FishSchool target)
        {
            return IsValidTarget(target);
        }

        public static Predicate<FishSchool> isValidTarget = IsValidTarget;
        public static Predicate<FishSchool> isValidStartTarget = IsValidStartTarget;

        /// <summary>
        /// The tier cost is picked by the follower's metal level, then clamped between
        /// huntMetalCost and metalAvailable. Example: an abundance cost of 3 with huntMetalCost 1
        /// and 2 metal available gives 2. Below both levels the tier cost is 0, which the clamp
        /// raises to huntMetalCost.
        /// </summary>
        public static float GetMetalCost(Follower follower, float metalAvailable)
        {
            FollowerValues followerValues = Values.follower;

            float addMetalCost = 0f;
            if (metalAvailable >= follower.metalsAbundanceLevel)
                addMetalCost = followerValues.huntMetalCostAbundance;
            else if (metalAvailable >= follower.metalsSatisfiedLevel)
                addMetalCost = followerValues.huntMetalCostSatisfied;

            addMetalCost = Mathf.Clamp(addMetalCost, followerValues.huntMetalCost, metalAvailable);
            return addMetalCost;
        }

        public FishAtSea Set(bool skipIfFailure = false, FishSchool target = null, float metalCost = 0f)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.metalCost = metalCost;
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
            if (target == false || !target.CanBeFishedFrom)
                return Status.Failure;

            target.RegisterUse();
            // The gathered-food tally restarts with each run so that the success animation
            // reflects only this fishing trip. The metal is spent here, before any fish are
            // caught.
            gatheredFood = 0f;

            follower.SpendResource(Resource.Metal, metalCost);
            follower.needs.ActionDone(Need.Sustenance, 1f);
            follower.needs.ActionDone(Need.Abundance, 1f);

            if (follower.followerAnimation && follower.followerAnimation.HasBoat)
                follower.followerAnimation.ActivateBoat(true);

            return Status.Running;
        }

        protected override void End()
        {
            if (TimeUnits > 0 && target)
                target.ReturnReservedTime(TimeUnits);
        }

        public override Status Update()
        {
            if (target == null || !target.CanBeFishedFrom)
                return Status.Failure;

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.LookToPoint(target.transform.position);
                followerAnimation.Work();
            }

            // A school with no fish left does not fail the action. The action keeps running and
            // simply catches nothing on that tick.
            if (target.HasFish)
            {
                float fishAmount = target.CatchFish(follower);
                follower.AddResource(Resource.Food, fishAmount);
                gatheredFood += fishAmount;
            }

            // Fishing stops early as soon as the follower's food equals the storage maximum
            // exactly, even if time units remain.
            if (follower.food == Values.storage.foodMax)
            {
                PlayFoodSuccessAnimation();
                return Status.Success;
            }

            if (UpdateTimeUnits())
            {
                return Status.Running;
            }
            else
            {
                PlayFoodSuccessAnimation();
                return Status.Success;
            }
        }

        private void PlayFoodSuccessAnimation()
        {
            FollowerAnimation followerAnimation = follower.followerAnimation;

            // The success animation plays only when at least some food was caught during this run.
            if (gatheredFood > 0f && followerAnimation)
                followerAnimation.Success();
        }

        public override object GetTargetObject()
        {
            return target;
        }

        /// <summary>
        /// The amount depends on metals per follower in the home city. Below lowSkillMetal it gives
        /// the low amount, above highSkillMetal it gives the high amount, and between the two
        /// bounds inclusive it gives the medium amount.
        /// </summary>
        public static float GetFoodPerUpdateByFollowerSkill(Follower follower)
        {
            FishValues fv = IslandFishManager.values;

            if (follower.homeCity.cProps.storage.GetMetalsPerFollower() < fv.lowSkillMetal)
                return fv.lowSkillFishAmount;
            else if (follower.homeCity.cProps.storage.GetMetalsPerFollower() > fv.highSkillMetal)
                return fv.highSkillFishAmount;
            else
                return fv.mediumSkillFishAmount;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
