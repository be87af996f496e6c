using UnityEngine;

namespace Skynet
{
    /// <summary>
    /// Sets veto flags on a follower's TaskQueue from city, map and storage state; priorities are
    /// left untouched.
    /// </summary>
    internal static class OwnWill
    {
        /// <summary>
        /// Decides, which actions should be vetoed based on the current state of the city
        /// </summary>
        /// <param name="tasks"></param>
        /// <param name="follower"></param>
        public static void VetoActions(TaskQueue tasks, Follower follower)
        {
            var followerValues = Values.follower;
            // Worst-case hunger for the whole home city: the per-follower maximum times follower
            // count, e.g. 3 per turn with 4 followers gives 12.
            var hungerPerTurn = followerValues.hungerPerTurn.max * follower.homeCity.followers.Count * 1f;

            // Veto farm related tasks if there is enough food available

            // full town farmwork
            var availableFarmwork = follower.homeCity.GetAvailableFarmwork();
            // A new farm is vetoed once the farmwork still available already covers that
            // worst-case hunger.
            tasks.buildFarm.veto = availableFarmwork * followerValues.foodGainPerTimeUnit >= hungerPerTurn;

            // Veto mine related tasks if all tiles are busy mining
            tasks.buildMetalMine.veto = follower.map.GetTotalMineWork(OreType.Metal) >= followerValues.miningWorkTimeVetoLimit;
            tasks.buildGemMine.veto = follower.map.GetTotalMineWork(OreType.Gem) >= followerValues.miningWorkTimeVetoLimit;
            tasks.buildGoldMine.veto = follower.map.GetTotalMineWork(OreType.Gold) >= followerValues.miningWorkTimeVetoLimit;
            tasks.buildObsidianMine.veto = follower.map.GetTotalMineWork(OreType.Obsidian) >= followerValues.miningWorkTimeVetoLimit;

            // Veto moving if we are waiting for a new village.
            var areWeWaitingForVillager = follower.map.upcomingCities > 0;
            // Both kinds of movement are blocked while the map has cities pending.
            tasks.move.veto = areWeWaitingForVillager; // haha. "Would you like to move left or right?" "I'd like to STAY!"
            tasks.moveIsland.veto = tasks.move.veto;

            // Applied after moveIsland copied the flag, so repeating a move blocks only ordinary
            // movement, not island moves.
            tasks.move.veto |= follower.agent.GetLastMainActionType() == Task.Move;

            // Farming is vetoed if food is maxed out
            var foodStored = follower.food == Values.storage.foodMax;
            tasks.farm.veto = foodStored;
            tasks.fishAtSea.veto = foodStored;
            tasks.huntFriendly.veto = foodStored;
            tasks.huntDangerous.veto = foodStored;

            // Sea related tasks are vetoed if the home city has no harbor
            bool homeCityLacksHarbor = !follower.homeCity.HasHarbor;
            tasks.fishAtSea.veto = homeCityLacksHarbor;
            tasks.destroyFish.veto = homeCityLacksHarbor;
            tasks.feedFish.veto = homeCityLacksHarbor;

            // Fishing stays vetoed when one run would yield more than storage can still take, e.g.
            // 8 food per run with 5 space left.
            if (!tasks.fishAtSea.veto)
            {
                float fishFoodPerTurn = Skynet.Actions.FishAtSea.GetFoodPerUpdateByFollowerSkill(follower) * followerValues.FollowerActionTimeUnits(FollowerActionType.FishAtSea);
                float foodRequired = Values.storage.foodMax - follower.food;
                if (fishFoodPerTurn > foodRequired)
                    tasks.fishAtSea.veto = true;
            }
            // If metal storage is maxed out, veto metal mining
            tasks.mineMetal.veto = follower.homeCity.cProps.storage.totalMetal == Values.storage.metalMax * follower.homeCity.followers.Count;

            // If the follower has max amount of children or not enough food then veto reproduction
            bool maxChildrenReached = follower.children.Count == followerValues.childrenMax;
            // Reproduction needs both spare child capacity and at least foodRequiredBirth food.
            tasks.reproduce.veto = maxChildrenReached || follower.food < followerValues.foodRequiredBirth;

            // Only distribute if there are more than one follower
            tasks.distribute.veto = follower.homeCity.followers.Count <= 1;

            // If gem storage is maxed out, veto mining
            if (follower.homeCity.cProps.storage.totalGems >= Values.storage.gemsMax * follower.homeCity.followers.Count)
            {
                // The cap scales with city size: with gemsMax 10 and 3 followers, mining stops at
                // 30 gems.
                tasks.mineGem.veto = true;
            }
            else
            {
                tasks.mineGem.veto = false;
            }

            // If gold storage is maxed out, veto mining
            if (follower.homeCity.cProps.storage.totalGold >= Values.storage.goldMax * follower.homeCity.followers.Count)
            {
                tasks.mineGold.veto = true;
            }
            else
            {
                tasks.mineGold.veto = false;
            }

            // If obsidian storage is maxed out, veto mining
            if (follower.homeCity.cProps.storage.totalObsidian >= Values.storage.obsidianMax * follower.homeCity.followers.Count)
            {
                tasks.mineObsidian.veto = true;
            }
            else
            {
                tasks.mineObsidian.veto = false;
            }

            // Only distribute if there are more than one follower in a city
            if (follower.homeCity.followers.Count > 1)
            {
                tasks.distribute.veto = false;
            }
            else
            {
                tasks.distribute.veto = true;
            }
        }

        /// <summary>
        /// Only a flag; VetoActions does not check it, so callers decide whether to run it.
        /// </summary>
        public static bool Enabled = true;
    }
}
