/*
 * Runs a follower hunting an animal for food. Begin credits Sustenance and Abundance and switches
 * the follower into Hunter mode. Once the time units run out, Update checks that the city's food
 * is still under its cap and spends the metal. It then resolves the fight: a win yields food and
 * kills the animal, while a loss to a non-herbivore lowers Safety for the whole city.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class FollowerHunt : FollowerAction
    {
        [ProtoMember(1)]
        public Animal target;

        [ProtoMember(2)]
        public float metalCost;

        public override FollowerActionType Type { get { return FollowerActionType.FollowerHunt; } }

        public override void OnClear()
        {
            target = null;
        }

        /// <summary>
        /// This uses the same tiered cost as fishing at sea: the cost is chosen from the metal
        /// level, then clamped between huntMetalCost and the metal available.
        /// </summary>
        public static float GetMetalCost(Follower follower, float metalAvailable)
        {
            float addMetalCost = 0f;
            if (metalAvailable >= follower.metalsAbundanceLevel)
                addMetalCost = Values.follower.huntMetalCostAbundance;
            else if (metalAvailable >= follower.metalsSatisfiedLevel)
                addMetalCost = Values.follower.huntMetalCostSatisfied;

            addMetalCost = Mathf.Clamp(addMetalCost, Values.follower.huntMetalCost, metalAvailable);

            return addMetalCost;
        }

        public static bool IsHuntingAllowed(Follower follower, AnimalType animalType)
        {
            CityStorage storage = follower.homeCity.cProps.storage;
            float huntingFood = Values.follower.GetFoodForHuntingAnimal(animalType);
            // Example: with foodMax 10 and 3 followers the cap is 30. City food of 25 plus an
            // animal worth 5 gives 30, which is not below 30, so hunting is refused.
            return huntingFood + storage.GetTotalFood() < Values.storage.foodMax * follower.homeCity.followers.Count;
        }

        public FollowerHunt Set(bool skipIfFailure = false, Animal target = null, float metalCost = 0f)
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
            if (target == false)
                return Status.Failure;

            follower.needs.ActionDone(Need.Sustenance, 1f);
            follower.needs.ActionDone(Need.Abundance, 1f);

            follower.currentHuntMode = Follower.HuntMode.Hunter;

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
            {
                followerAnimation.LookToPoint(target.centerTile.point);
                followerAnimation.Work();
            }

            return Status.Running;
        }

        public override Status Update()
        {
            if (target == null)
                return Status.Failure;

            if (UpdateTimeUnits())
                return Status.Running;

            FollowerAnimation followerAnimation = follower.followerAnimation;

            // The food cap is checked only after the time has run out, so a hunt can fail at the
            // very end. When it does, no metal is spent.
            if (!IsHuntingAllowed(follower, target.animalType))
            {
                return Status.Failure;
            }

            follower.SpendResource(Resource.Metal, metalCost);

            // A FightOrFlight result of false counts as the hunter winning.
            bool success = !target.FightOrFlight(follower);
            if (success)
            {
                if (followerAnimation)
                    followerAnimation.Success();

                follower.AddResource(Resource.Food, Values.follower.GetFoodForHuntingAnimal(target.animalType));
                target.Die();
                Follower.OnAnyHuntSucceeded(follower, target);
            }
            else if (!AnimalValues.IsHerbivore(target.animalType))
            {
                follower.homeCity.needs.NegativeActionForAll(Need.Safety, 1f);
            }


            if (followerAnimation)
            {
                followerAnimation.DisableAllTools();
                followerAnimation.EnableTool(1, true);
                followerAnimation.Stop();
            }

            // Success is returned whether or not the fight was won, once the food cap check has
            // passed.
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
