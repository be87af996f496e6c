/*
 * Runs a follower mining ore from a mine. Set records the ore and its type. The required time and
 * stamina are scaled by the overgrowth on the ore's tile. Begin credits needs according to the ore
 * type. Each Update works the mine and, when the work succeeds, adds metal, gems, gold or
 * obsidian, boosted by the city's Mining expertise. The action fails if the mine is raized or
 * overgrowth blocks work.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Skynet.Actions
{
    [ProtoContract]
    public class Mine : FollowerAction
    {
        [ProtoMember(1)]
        public global::Mine target;

        [ProtoMember(2)]
        public OreType oreType;

        /// <summary>
        /// The ore reference is serialized alongside oreType. TimeUnitsRequired and
        /// TotalStaminaModification read the ore's tile, so ore must be set before either is used.
        /// </summary>
        [ProtoMember(4)]
        public Ore ore;

        public override FollowerActionType Type { get { return FollowerActionType.Mine; } }

        public override int TimeUnitsRequired
        {
            get
            {
                //check depending on the tile overgrowth if the follower needs more work time
                return Mathf.RoundToInt(base.TimeUnitsRequired * GetTimeCostByOvergrowth(ore.centerTile.overgrowth));
            }
        }

        public override float TotalStaminaModification
        {
            get
            {
                //check depending on the tile overgrowth if the follower needs more work time
                return base.TotalStaminaModification * GetTimeCostByOvergrowth(ore.centerTile.overgrowth);
            }
        }

        public override void OnClear()
        {
            target = null;
            ore = null;
        }
        /// <summary>
        /// A mine is valid when it exists and has not been raized.
        /// </summary>
        public static bool IsValidTarget(global::Mine target)
        {
            bool success = false;
            if (target != null)
            {
                if (!target.isRaized)
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Starting also requires a reserved work time of at most 1, at least minOreChunksToMine
        /// chunks of ore, and a tile whose overgrowth allows work.
        /// </summary>
        public static bool IsValidStartTarget(global::Mine target)
        {
            bool success = false;
            if (target != null)
            {
                if (IsValidTarget(target))
                {
                    if (target.reservedWorkTime <= 1)
                    {
                        if (target.ore.chunks >= Values.follower.minOreChunksToMine)
                        {
                            if (target.CanBeWorkedByOvergrowth)
                            {
                                success = true;
                            }
                        }
                    }
                }
            }

            return success;
        }

        public static Predicate<global::Mine> isValidTarget = IsValidTarget;
        public static Predicate<global::Mine> isValidStartTarget = IsValidStartTarget;


        public Mine Set(bool skipIfFailure = false, global::Mine target = null, Ore ore = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.oreType = (ore != null) ? ore.oreType : OreType.NoOre;
            this.ore = ore;
            return this;
        }

        protected override Status Begin()
        {
            // When only an ore was given, the mine is taken from the ore itself.
            if (target == null && ore != null)
                target = ore.mine;

            if (!IsValidTarget(target) || target.isRaized)
                return Status.Failure;

            follower.needs.ActionDone(Need.Abundance, 1f);

            // Abundance is always credited. Metal also credits Safety, while every other ore type,
            // NoOre included, credits Esteem.
            if (oreType == OreType.Metal)
                follower.needs.ActionDone(Need.Safety, 1f);
            else
                follower.needs.ActionDone(Need.Esteem, 1f);

            return Status.Running;
        }

        public override Status Update()
        {
            if (target.isRaized || !target.CanBeWorkedByOvergrowth)
                return Status.Failure;

            FollowerAnimation followerAnimation = follower.followerAnimation;
            if (followerAnimation)
                followerAnimation.Work();

            // Time is consumed before Work is tried, so a tick in which the work fails still uses
            // up a time unit.
            bool hasWorkTimeLeft = UpdateTimeUnits();
            bool work = target.Work();

            //gather resource if work was successful
            if (work)
            {
                // NoOre has no case here, so it gains nothing. Gems, gold and obsidian are
                // truncated to whole numbers. Example: a gem gain of 0.5 plus a bonus of 0.25 at
                // level 1 gives 0.75, which truncates to 0 gems.
                switch (oreType)
                {
                    case OreType.Metal:
                        float addMetal = Values.follower.metalGainPerTimeUnit + Values.follower.metalGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining);
                        follower.AddResource(Resource.Metal, addMetal);
                        break;

                    case OreType.Gem:
                        int addGems = (int)(Values.follower.gemGainPerTimeUnit + Values.follower.gemGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining));
                        follower.AddResource(Resource.Gems, addGems);
                        break;

                    case OreType.Gold:
                        int addGold = (int)(Values.follower.goldGainPerTimeUnit + Values.follower.goldGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining));
                        follower.AddResource(Resource.Gold, addGold);
                        break;

                    case OreType.Obsidian:
                        int addObsidian = (int)(Values.follower.obsidianGainPerTimeUnit + Values.follower.obsidianGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining));
                        follower.AddResource(Resource.Obsidian, addObsidian);
                        break;
                }
            }

            // The action ends with Success either when time runs out or when Work returns false.
            // Only both together keep it running.
            if (hasWorkTimeLeft && work)
                return Status.Running;
            else
                return Status.Success;
        }

        /// <summary>
        /// Slight and moderate overgrowth use the map's multipliers, extreme overgrowth returns
        /// float.MaxValue, and any other level returns 1.
        /// </summary>
        public static float GetTimeCostByOvergrowth(Tile.Overgrowth growth)
        {
            switch (growth)
            {
                case Tile.Overgrowth.Slight:
                    return Values.map.slightOvergrowthWorkTimeMultiplier;

                case Tile.Overgrowth.Moderate:
                    return Values.map.moderateOvergrowthWorkTimeMultiplier;

                case Tile.Overgrowth.Extreme:
                    return float.MaxValue;

                default:
                    return 1f;
            }

        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
