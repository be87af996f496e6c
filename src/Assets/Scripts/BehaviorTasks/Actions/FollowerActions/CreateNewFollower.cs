/*
 * An action that brings a new follower into a city, doing all of its work in Begin. Begin spawns
 * the follower and a hut, takes the starting food from a parent when one is given, and initializes
 * the follower. It then registers the follower with the city and the map and posts a bulletin. Set
 * supplies the home city, home tile, parent and age that Begin reads.
 */
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class CreateNewFollower : Action
    {
        /// <summary>
        /// Serialized, so a pending birth keeps its city, tile, parent and age across a save.
        /// </summary>
        [ProtoMember(1)] private City newHomeCity;
        [ProtoMember(2)] private Tile newHomeTile;
        [ProtoMember(3)] private int newFollowerAge;
        [ProtoMember(4)] private Follower parentFollower;

        /// <summary>
        /// The target argument is not stored; the duration comes from timeUnitsAvailable through
        /// SetTimeUnits.
        /// </summary>
        public CreateNewFollower Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Tile target = null, Tile homeTile = null, City homeCity = null, Follower parent = null, int age = 0)
        {
            this.skipIfFailure = skipIfFailure;
            this.SetTimeUnits(timeUnitsAvailable);
            this.newHomeTile = homeTile;
            this.newHomeCity = homeCity;
            this.parentFollower = parent;
            this.newFollowerAge = age;

            return this;
        }

        public override void OnClear()
        {
            this.newHomeCity = null;
            this.newHomeTile = null;
            this.parentFollower = null;
        }

        protected override Status Begin()
        {
            var homeTile = this.newHomeTile;

            // The city's birth event fires before anything is spawned.
            newHomeCity.BirthEvent();

            var map = Map.current;
            var cmdManager = map.cmdManager;

            // The follower is parented under the city's transform; the hut is placed at the home
            // tile's point with no rotation, under the same transform.
            var follower = PrefabHelper.Spawn<Follower>(map.followerPrefab, newHomeCity.transform);
            var hut = PrefabHelper.Spawn<Hut>(map.followerHutPrefab, homeTile.point, Quaternion.identity, newHomeCity.transform);

            // Doctrine decoration is applied only when the city has a defined doctrine.
            if (newHomeCity.cProps.doctrine.specificValues.doctrineType != DoctrineType.Undefined)
                hut.ActivateDecorByDoctrineType(newHomeCity.cProps.doctrine.specificValues.doctrineType);

            // Without a parent, the default birth food is used. With a parent, half of (parent
            // food + 0.01) is taken from the parent; for example, a parent with 9.99 food gives
            // 5.0 and keeps 4.99.
            float startingFood = Values.follower.foodBirthStart;
            if (parentFollower != null)
            {
                startingFood = (parentFollower.food + 0.01f) * 0.50f;
                parentFollower.SpendResource(Resource.Food, startingFood);
            }

            // The birth counter is pre-incremented, so the first follower born in a city gets 1.
            // The follower's own current hunger is passed back in unchanged.
            follower.Initialize(
                newHomeCity,
                homeTile,
                hut,
                map,
                cmdManager,
                newHomeCity.feedbackControls,
                startingFood,
                follower.hunger,
                Values.follower.hungerMax,
                ++newHomeCity.numberOfBirthedFollowers,
                newFollowerAge
            );

            // A newborn starts at 70 percent of its maximum stamina.
            follower.SetStamina(follower.MaxStamina * 0.7f);

            newHomeCity.fillerHuts.ActivateFillerHutGroupByParentTile(homeTile, true);

            // The follower is added to both the city and the map's follower list before the hut is
            // initialized.
            newHomeCity.AddFollower(follower);
            map.followers.Add(follower);
            hut.Init();

            // A birth counts as a safety action for every member of the home city.
            newHomeCity.needs.ActionDoneForAll(Need.Safety);

            // The message text is built from the follower's name, a localized key, the city name
            // and a period; SelectAndSnapTo is passed as the callback for the message.
            BulletinBoard.instance.AddMessage(new BulletinMessage(
                BulletinMessage.MessageCategory.Follower,
                KeyString.FromParams(
                    KeyString.Key("BULLETIN_MSG_NEWFOLLOWER_TITLE"))
                ,
                KeyString.FromParams(
                    KeyString.Text(follower.CurrentName),
                    KeyString.Key("BULLETIN_MSG_NEWFOLLOWER_TEXT"),
                    KeyString.Text(newHomeCity.CityName),
                    KeyString.Text("."))
                ,
                BulletinBoard.instance.followerSprite,
                BulletinBoard.instance.followerSpriteSize,
                follower.SelectAndSnapTo,
                GlobalSFXStore.StoreUI.notificationNeutral
                ));

            // Returns Running even though all work is done here; finishing is left to the time
            // units set in Set.
            return Status.Running;
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}
