/*
 * A follower action in which one follower eats another. Begin rejects a missing target and adjusts
 * needs: sustenance is satisfied, fellowship is lowered, and safety is lowered for the whole home
 * city. Update waits out the time units, then turns the target's hunger ratio into relief for the
 * eater, kills the target and posts a bulletin. Food beyond the eater's hunger is stored as food.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class EatFollower : FollowerAction
    {
        [ProtoMember(1)]
        public Follower target;

        public override FollowerActionType Type
        {
            get { return FollowerActionType.EatFollower; }
        }

        public EatFollower()
        {
        }

        public override void OnClear()
        {
            target = null;
        }

        public EatFollower Set(bool skipIfFailure = false, Follower target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            return this;
        }

        /// <summary>
        /// A destroyed target tests false, so it is saved as a real null.
        /// </summary>
        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (!target) target = null;
        }

        protected override Status Begin()
        {
            if(!target)
                return Status.Failure;

            // The need changes apply when eating starts, even if the target is gone by the end.
            follower.needs.ActionDone(Need.Sustenance);
            follower.needs.NegativeAction(Need.Fellowship);
            follower.homeCity.needs.NegativeActionForAll(Need.Safety);

            return Status.Running;
        }

        public override Status Update()
        {
            var animation = follower.followerAnimation;
            if (animation)
            {
                animation.Work();
            }

            if (UpdateTimeUnits())
                return Status.Running;

            // If the target was destroyed while time ran down, the action still succeeds but
            // nothing is eaten.
            if(target)
            {
                FollowerValues values = Values.follower;

                // The meal is cannibalFood × (target hunger + 0.01) / hungerMax × 2; for example,
                // 10 × (49.99 + 0.01) / 100 × 2 = 10. An eater hungrier than that loses
                // cannibalFood × ratio × 3 hunger.
                if (values.cannibalFood * ((target.hunger + 0.01f) / (target.hungerMax) * 2) < follower.hunger)
                {
                    follower.hunger -= values.cannibalFood * (((target.hunger + 0.01f) / (target.hungerMax) * 3));
                }
                else
                {
                    // Otherwise hunger drops to zero and the rest is stored as food; an eater with
                    // hunger 4 facing a meal of 10 stores 6.
                    float actualCannibalFood = values.cannibalFood * ((target.hunger + 0.01f) / (target.hungerMax) * 2) - follower.hunger;
                    follower.hunger = 0;
                    follower.AddResource(Resource.Food, actualCannibalFood, true);
                }

                // Killed only after its hunger has been read for the meal.
                target.Kill(CauseOfDeath.Cannibalized);

                // The bulletin names the eater and the target's full name in its current city.
                BulletinBoard.instance.AddMessage(new BulletinMessage(
                    BulletinMessage.MessageCategory.Follower,
                    KeyString.FromParams(
                        KeyString.Key("BULLETIN_MSG_CANNIBAL_TITLE"))
                    ,
                    KeyString.FromParams(
                        KeyString.Text(follower.CurrentName),
                        KeyString.Key("BULLETIN_MSG_CANNIBAL_TEXT"),
                        KeyString.Text(target.GetFullNameCurrentCity()),
                        KeyString.Text("."))
                    ,
                    BulletinBoard.instance.followerSprite,
                    BulletinBoard.instance.followerSpriteSize,
                    follower.SelectAndSnapTo,
                    GlobalSFXStore.StoreUI.notificationNegative
                    ));
            }

            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
