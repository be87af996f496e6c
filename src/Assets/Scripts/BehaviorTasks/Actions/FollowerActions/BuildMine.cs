/*
 * A follower action that builds a mine on an ore deposit over time. Begin revalidates the ore and
 * shortens the duration by construction expertise. It then spawns a construction site on the ore's
 * center tile and spreads the metal cost over the remaining units. Update pays and decorates on
 * each tick and asks the map to create the mine once time runs out. End credits construction
 * expertise and destroys the site if one still exists.
 */
using System;
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;


namespace Skynet.Actions
{
    [ProtoContract]
    public class BuildMine : FollowerAction
    {
        [ProtoMember(1)]
        public Ore target;

        /// <summary>
        /// Saved together with costPerUpdate, so an unfinished build can be restored after loading.
        /// </summary>
        [ProtoMember(2)]
        private ConstructionSite site;

        [ProtoMember(3)]
        private float costPerUpdate = 0;

        [ProtoMember(4)]
        public float metalCost;

        [ProtoMember(5)]
        public OreType oreType = OreType.NoOre;

        public override FollowerActionType Type
        {
            get { return FollowerActionType.BuildMine; }
        }

        public static Predicate<Ore> isValidTarget = new Predicate<Ore>(IsValidTarget);

        public BuildMine() { }

        public override void OnClear()
        {
            this.target = null;
            this.site = null;
        }

        /// <summary>
        /// An ore is valid when it exists, has no mine, any mine record on it is unclaimed, and its
        /// chunk count is strictly above the minimum; with a minimum of 5, it needs 6 chunks.
        /// </summary>
        public static bool IsValidTarget(Ore target)
        {
            return target != null && !target.hasMine && (target.mine == null || !target.mine.isClaimed) && target.chunks > Values.follower.minOreChunksToMine;
        }

        public static float GetMetalCost(Follower follower)
        {
            return Values.follower.mineMetalCost;
        }

        /// <summary>
        /// Returns the same instance for chaining; time units are not set here.
        /// </summary>
        public BuildMine Set(bool skipIfFailure = false, Ore target = null, float metalCost = 0, OreType oreType = OreType.NoOre)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.metalCost = metalCost;
            this.oreType = oreType;
            return this;
        }

        /// <summary>
        /// Restores the site visuals after loading, using the TimeUnits still left; does nothing
        /// when no site exists.
        /// </summary>
        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);
            if (site)
            {
                site.OnDeserialized();
                site.AddDefaultDecorationTiles(follower.island);
                site.Decorate(TimeUnits);
            }
        }

        protected override Status Begin()
        {
            // The full validity check runs again at start, because the ore may have been mined or
            // claimed since the action was queued.
            if (IsValidTarget(target) == false)
                return Status.Failure;

            // Applies the same expertise scaling as the farm build: (100 − level × bonus) / 100 of
            // the time, truncated to int.
            SetTimeUnits((int)(TimeUnits * ((100 - follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus) / 100)));
            site = PrefabHelper.Spawn<ConstructionSite>(follower.map.constructionSitePrefab, follower.map.constructionSiteFolder);
            site.Initialize(target.centerTile, ConstructionSite.Type.Mine);
            site.AddDefaultDecorationTiles(follower.island);
            site.Decorate(TimeUnits);
            // Divides the metal cost by the already shortened duration, so each running update
            // pays an equal share.
            costPerUpdate = metalCost / TimeUnits;
            return Status.Running;
        }

        /// <summary>
        /// Site cleanup lives here rather than in Update; the check skips destruction when no site
        /// exists.
        /// </summary>
        protected override void End()
        {
            follower.homeCity.cProps.expertise.OnConstructionComplete(1);
            if (site)
            {
                UnityEngine.Object.Destroy(site.gameObject);
                site = null;
            }
        }

        public override Status Update()
        {
            var animation = follower.followerAnimation;
            if (animation)
            {
                animation.LookToPoint(target.centerTile.point);
                animation.Build();
            }

            // While time remains, each tick pays its share of metal and advances the site
            // decoration.
            if (UpdateTimeUnits())
            {
                follower.SpendResource(Resource.Metal, costPerUpdate);
                site.StepDecoration();
                return Status.Running;
            }

            var map = this.follower.map;
            // Only the mine is created here; the expertise credit and site removal happen in End.
            map.CreateMine(target);

            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
