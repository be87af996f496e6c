/*
 * Runs a follower feeding an animal, either a friendly one or a dangerous one. GetFoodCost picks a
 * food price from the follower's food level, and Set stores that price along with the kind of
 * feeding. Begin equips the matching tool, and crediting needs only for friendly feeding. Update
 * waits for the time units and the tool animation to finish, then lets the animal accept the food.
 * Food is spent only when the feeding succeeds.
 */
using System;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FeedAnimal : FollowerAction
    {
        /// <summary>
        /// This field is not a ProtoMember, so it is not saved. After a load it reads false, and
        /// the action behaves as friendly feeding.
        /// </summary>
        private bool feedDangerous;

        [ProtoMember(1)]
        public Animal target;

        [ProtoMember(2)]
        public float foodCost;

        public override FollowerActionType Type { get { return FollowerActionType.FeedAnimal; } }

        public override void OnClear()
        {
            target = null;
        }

        /// <summary>
        /// The tiers are checked from highest to lowest. Food at or above the abundance level costs
        /// feedAnimalCostAbundance, food at or above the satisfied level costs
        /// feedAnimalCostSatisfied, and anything below both costs 0.
        /// </summary>
        public static float GetFoodCost(Follower follower, float foodAvailable)
        {
            float cost = 0f;
            if (foodAvailable >= follower.foodAbundanceLevel)
                cost = Values.follower.feedAnimalCostAbundance;
            else if (foodAvailable >= follower.foodSatisfiedLevel)
                cost = Values.follower.feedAnimalCostSatisfied;

            return cost;
        }

        public FeedAnimal Set(bool skipIfFailure = false, Animal target = null, float foodCost = 0f, Task task = Task.FeedFriendly)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.foodCost = foodCost;
            feedDangerous = task == Task.FeedDangerous;
            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            // A target whose bool conversion is false is replaced with null before serialization,
            // so only a live target or null is written.
            if (target == false)
                target = null;
        }

        protected override Status Begin()
        {
            if (target == false)
                return Status.Failure;

            if (!feedDangerous)
            {
                follower.needs.ActionDone(Need.Sustenance, 1f);
                follower.needs.ActionDone(Need.Abundance, 1f);
            }

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.DisableAllTools();
                // Tool 3 is used for dangerous feeding and tool 2 for friendly feeding. Update
                // resolves the feeding only after both of these tools are inactive again.
                int toolIndex = feedDangerous ? 3 : 2;
                follower.followerAnimation.EnableTool(toolIndex, true);
            }

            return Status.Running;
        }

        public override Status Update()
        {
            if (target == null)
                return Status.Failure;

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.LookToPoint(target.centerTile.point);
                followerAnimation.Special1();
            }

            if (UpdateTimeUnits())
                return Status.Running;

            // Without an animation the outcome is decided as soon as time runs out. With one, the
            // action keeps returning Running until tool slots 2 and 3 are both inactive.
            if (!followerAnimation || (followerAnimation.tools[2].activeInHierarchy == false && followerAnimation.tools[3].activeInHierarchy == false))
            {
                // The animal's FeedAnimal call runs first. Food is spent only when it returns true
                // and foodCost is strictly below the follower's current food.
                if (target.FeedAnimal(follower, foodCost) && foodCost < follower.food)
                {
                    if (followerAnimation)
                        followerAnimation.Success();

                    follower.SpendResource(Resource.Food, foodCost);
                    return Status.Success;
                }

                return Status.Failure;
            }

            return Status.Running;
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
