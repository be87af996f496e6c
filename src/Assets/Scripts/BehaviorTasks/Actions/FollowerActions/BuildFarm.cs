/*
 * A follower action that turns a fertile tile and its close neighbors into a farm over a number of
 * time units. The static checks screen candidate tiles. Set fills in the target, neighbor list and
 * metal cost. Begin shortens the duration by the home city's construction expertise, spawns a
 * construction site and splits the metal cost over the remaining units. Each Update then pays that
 * share and advances the site decoration; when time runs out it creates the farm, hands it to the
 * home city and removes the site.
 */
using System;
using System.Collections.Generic;
using BehaviorTasks;
using ProtoBuf;
using Skynet.Actions;
using UnityEngine;

namespace Skynet.Actions
{
    [ProtoContract]
    public class BuildFarm : FollowerAction
    {
        [ProtoMember(1)]
        public Tile target;

        /// <summary>
        /// Serialized as a reference, so tiles shared with other saved objects come back as the
        /// same instances after loading.
        /// </summary>
        [ProtoMember(2, AsReference = true)]
        public List<Tile> neighborTiles;

        [ProtoMember(5)]
        public float metalCost;

        /// <summary>
        /// The site and the per-update cost are saved, so a build interrupted by a save resumes
        /// with its site and pays the same amount per tick.
        /// </summary>
        [ProtoMember(3)]
        private ConstructionSite site;

        [ProtoMember(4)]
        private float costPerUpdate;

        public override FollowerActionType Type
        {
            get { return FollowerActionType.BuildFarm; }
        }

        /// <summary>
        /// Cached delegate, so callers can pass the check without allocating a new predicate each
        /// time.
        /// </summary>
        public static Predicate<Tile> isValidTargetWithExtras = new Predicate<Tile>(IsValidTargetWithNeighbors);

        public BuildFarm()
        {
        }

        /// <summary>
        /// Drops object references only; metalCost and costPerUpdate keep their values.
        /// </summary>
        public override void OnClear()
        {
            target = null;
            neighborTiles = null;
            site = null;
        }

        /// <summary>
        /// The target must pass IsValidTile, and each close neighbor must pass it too while being
        /// unclaimed; one failing neighbor rejects the whole target.
        /// </summary>
        public static bool IsValidTargetWithNeighbors(Tile target)
        {
            if (IsValidTile(target) == false)
                return false;

            // The neighbor list is borrowed from a pool and handed back when the using block ends,
            // so each check allocates no list.
            using (var lease = Smooth.Pools.ListPool<Tile>.Instance.BorrowDisposable())
            {
                var neighbors = lease.value;
                target.island.GetCloseNeighbors(neighbors, target.x, target.y);
                for (int i = 0; i < neighbors.Count; i++)
                {
                    if (!IsValidTile(neighbors[i])
                        || neighbors[i].isClaimed) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A tile qualifies only when it exists, is buildable, has at least the map's minimum farm
        /// energy, holds no ore and is not volcanic.
        /// </summary>
        public static bool IsValidTile(Tile target)
        {
            return target != null
                && TileHelpers.IsBuildable(target)
                && target.Energy >= Values.map.farmBuildMinEnergyAmount
                && !target.HasOre()
                && target.type != Tile.Type.Volcanic;
        }

        /// <summary>
        /// Applies only IsValidTile to each tile and does not look at the claimed flag; an empty
        /// list passes.
        /// </summary>
        public static bool IsTileListValidForBegin(List<Tile> p_extraTiles)
        {
            for (int i = 0; i < p_extraTiles.Count; i++)
            {
                if (!IsValidTile(p_extraTiles[i]))
                    return false;
            }
            return true;
        }

        public static float GetMetalCost(Follower follower)
        {
            return Values.follower.farmMetalCost;
        }

        /// <summary>
        /// Returns the same instance so the call can be chained where the action is created.
        /// </summary>
        public BuildFarm Set(
            bool skipIfFailure = false,
            Tile target = null,
            List<Tile> neighborTiles = null,
            float metalCost = 0)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.neighborTiles = neighborTiles;
            this.metalCost = metalCost;
            return this;
        }

        /// <summary>
        /// After loading, a saved site is set up again and redecorated for the TimeUnits left; with
        /// no site, nothing is rebuilt.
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
            // At this point only the energy threshold is rechecked; the neighbor tiles are not
            // validated again.
            var fertility = (target.Energy >= Values.map.farmBuildMinEnergyAmount);
            if (!fertility)
                return Status.Failure;

            // Scales the duration by (100 − expertise level × bonus) / 100 and truncates it to an
            // int, so higher construction expertise shortens the build.
            SetTimeUnits((int)(TimeUnits * ((100 - follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus) / 100)));
            site = PrefabHelper.Spawn<ConstructionSite>(follower.map.constructionSitePrefab, follower.map.constructionSiteFolder);
            site.Initialize(target, ConstructionSite.Type.Farm);
            site.AddDefaultDecorationTiles(follower.island);
            site.Decorate(TimeUnits);
            // Computed after the duration is shortened, so the cost is spread over the actual
            // build length; for example, 20 metal over 40 units is 0.5 per running update.
            costPerUpdate = metalCost / TimeUnits;

            // Sustenance and abundance count as served as soon as the build starts, not when it
            // completes.
            follower.needs.ActionDone(Need.Sustenance);
            follower.needs.ActionDone(Need.Abundance);

            return Status.Running;
        }

        public override Status Update()
        {
            var animation = follower.followerAnimation;
            if (animation)
            {
                animation.LookToPoint(target.point);
                animation.Build();
            }

            // While time remains, each tick pays costPerUpdate and advances the site decoration
            // one step.
            if (UpdateTimeUnits())
            {
                follower.SpendResource(Resource.Metal, costPerUpdate);
                site.StepDecoration();
                return Status.Running;
            }

            var map = follower.map;
            // Completion path: the farm is built from the target and the neighbor tiles chosen in
            // Set, then the city's construction expertise is credited.
            var farm = map.CreateFarm(target, neighborTiles);
            follower.homeCity.AddFarm(farm);
            follower.homeCity.cProps.expertise.OnConstructionComplete(1);

            // The site is destroyed and its reference cleared, so a later load does not try to
            // restore it.
            UnityEngine.Object.Destroy(site.gameObject);
            site = null;
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
