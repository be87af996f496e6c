/*
 * Turns the map's commandments into weighted preferences on a follower's TaskQueue, so that the AI
 * tasks a commandment calls for rise and the tasks it opposes fall. AddPriorities walks the
 * commandment list and filters it by the home city's feelings. It hands each remaining commandment
 * to Interpret, which takes the city's reading of it and dispatches on its verb to one handler per
 * verb; each handler then switches on the target word to pick the tasks to adjust.
 * ForbidNegativeCommandments runs a separate pass that nets prohibitions against the commands that
 * contradict them, then pushes each surviving prohibition through the same negative handlers at
 * infinite weight. GetItemPriority and GetWordApplicablePriority score concrete targets against a
 * word-to-priority dictionary passed in by the caller.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Skynet.Actions;
using Smooth.Pools;
using UnityEngine;

#endregion

namespace Skynet
{
    /// <summary>
    /// Holds no state of its own beyond one constant. Every method reads the follower and its map
    /// and writes into the TaskQueue it is given, so one queue gathers the contributions of every
    /// commandment processed for that follower.
    /// </summary>
    internal static class CommandmentInterpreter
    {
        /// <summary>
        /// Scale for secondary or supporting tasks, so they rank below the task a commandment most
        /// directly asks for. With priority 10, a mine-building task gets 6 while the matching
        /// mining task gets 10. Negative uses keep the same ratio, for example -6 as a general move
        /// penalty beside -10 on the named target.
        /// </summary>
        private const float LowerPrioMultiplier = 0.6f;

        /// <summary>
        /// Adds commandment-driven priorities for one follower. Commandments marked for removal are
        /// skipped. Disliked or unpopular ones are skipped only when the city does not believe in
        /// the player, so a believing city still acts on commandments it dislikes. Everything else
        /// goes to Interpret with a weight taken from Values.follower.commandmentPrio.
        /// </summary>
        public static void AddPriorities(TaskQueue actions, Follower follower)
        {
            // The list is read from the follower's own map, so every follower on one map sees the
            // same commandments in the same order. The order matters for the tutorial weighting
            // below.
            List<Commandment> commandments = follower.map.cmdManager.commandments;
            for (int i = 0; i < commandments.Count; i++)
            {
                Commandment commandment = commandments[i];
                if (commandment.IsMarkedForRemoval)
                {
                    continue;
                }

                // The liked state comes from the home city's faith, so followers of different
                // cities can treat the same commandment differently.
                CityFaith.CommandmentLikeState likedness =
                    follower.homeCity.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(commandment);
                if ((likedness == CityFaith.CommandmentLikeState.Disliked ||
                     likedness == CityFaith.CommandmentLikeState.Unpopular) &&
                    !follower.homeCity.cProps.faith.BelievesInPlayer)
                {
                    continue;
                }

                // In the tutorial the weight grows with list position. With a base prio of 5, the
                // commandment at index 0 gets 5 and the one at index 2 gets 15. The index i also
                // counts skipped entries, so a skipped entry still shifts the multiplier of every
                // entry after it. Outside the tutorial every commandment gets the same base
                // weight.
                float priority = Options.Tutorial
                    ? Values.follower.commandmentPrio * (i + 1)
                    : Values.follower.commandmentPrio;
                Interpret(actions, follower, commandment, priority);
            }
        }

        /// <summary>
        /// Applies one commandment to the follower. The city-specific foundation supplies a
        /// condition, a verb and a target word. If the follower does not satisfy the condition,
        /// nothing is added. Otherwise the verb picks one of ten handlers, and each receives the
        /// same priority.
        /// </summary>
        private static void Interpret(TaskQueue actions, Follower follower, Commandment commandment, float priority)
        {
            // GetFoundationByCity lets one commandment carry a different condition, verb or target
            // per city. Everything after this line works on what this follower's home city reads.
            CommandmentFoundation foundation = commandment.GetFoundationByCity(follower.homeCity);
            if (!follower.IsApplicable(foundation.condition))
            {
                return;
            }

            // Each positive verb has a negative twin. The twin's handler mostly applies the
            // opposite sign to the same tasks, and often also lifts a contrasting task.
            switch (foundation.action)
            {
                case Verb.Produce:
                    Produce(actions, follower, foundation, priority);
                    break;
                case Verb.NotProduce:
                    NotProduce(actions, follower, foundation, priority);
                    break;
                case Verb.Consume:
                    Consume(actions, follower, foundation, priority);
                    break;
                case Verb.NotConsume:
                    NotConsume(actions, follower, foundation, priority);
                    break;
                case Verb.Migrate:
                    Migrate(actions, follower, foundation, priority);
                    break;
                case Verb.NotMigrate:
                    NotMigrate(actions, follower, foundation, priority);
                    break;
                case Verb.Destroy:
                    Destroy(actions, follower, foundation, priority);
                    break;
                case Verb.NotDestroy:
                    NotDestroy(actions, follower, foundation, priority);
                    break;
                case Verb.Distribute:
                    Distribute(actions, follower, foundation, priority);
                    break;
                case Verb.NotDistribute:
                    NotDistribute(actions, follower, foundation, priority);
                    break;
                default:
                    // An unknown verb only logs an error, with the follower as the context object.
                    // This commandment adds nothing, and the caller's loop goes on with the rest.
                    Debug.LogErrorFormat(follower, "Unimplemented verb: {0}", foundation.action);
                    break;
            }
        }

        /// <summary>
        /// Applies a prohibition at full strength. A foundation is built for the verb and target
        /// with Word.Unassigned as its first argument, and the priority is positive infinity. As a
        /// result, every negative contribution the handler makes is negative infinity, and every
        /// LowerPrioMultiplier product stays infinite. Only the five negative verbs are handled; a
        /// positive verb is logged and ignored. Its one caller, ForbidNegativeCommandments, passes
        /// only entries that survived its netting.
        /// </summary>
        private static void DeprioritizeNegativeActionTarget(TaskQueue actions, Follower follower, Verb action,
            Word target)
        {
            CommandmentFoundation foundation = new CommandmentFoundation(Word.Unassigned, action, target);
            float priority = float.PositiveInfinity;
            switch (foundation.action)
            {
                case Verb.NotProduce:
                    NotProduce(actions, follower, foundation, priority);
                    break;
                case Verb.NotConsume:
                    NotConsume(actions, follower, foundation, priority);
                    break;
                case Verb.NotMigrate:
                    NotMigrate(actions, follower, foundation, priority);
                    break;
                case Verb.NotDestroy:
                    NotDestroy(actions, follower, foundation, priority);
                    break;
                case Verb.NotDistribute:
                    NotDistribute(actions, follower, foundation, priority);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "VetoActionTarget: Unimplemented verb {0}", foundation.action);
                    break;
            }
        }

        /// <summary>
        /// Handles the Produce verb: for each target word it raises the task that creates or
        /// encourages more of that thing. Raising branches pass the foundation with a positive
        /// value. The few negative side effects pass FollowerOrder.Reason.Commandment instead, a
        /// pattern the other handlers share. Words without a branch are logged as errors and add
        /// nothing.
        /// </summary>
        private static void Produce(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Savannah:
                case Word.Jungle:
                    // AddPriority raises terraforming as a whole, and AddTargetPriority weights
                    // the named biome. Both calls are made, so the follower is pushed toward
                    // terraforming and toward that particular biome.
                    actions.terraform.AddPriority(priority, foundation);
                    actions.terraform.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Antelope:
                case Word.Ostrich:
                    actions.feedFriendly.AddPriority(priority, foundation);
                    actions.feedFriendly.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Lion:
                case Word.Hyena:
                case Word.Hippo:
                    actions.feedDangerous.AddPriority(priority, foundation);
                    actions.feedDangerous.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Young:
                case Word.Birth:
                    actions.reproduce.AddPriority(priority, foundation);
                    break;
                case Word.Death:
                    // Death raises killing followers and spreads a small priority over all
                    // follower ages, rather than weighting one named target.
                    actions.killFollower.AddPriority(priority, foundation);
                    actions.killFollower.AddSmallPrioToAllFollowerAges();
                    break;
                case Word.Happy:
                    DoHappy(actions, follower, foundation, priority);
                    break;
                case Word.Unhappy:
                    DoUnhappy(actions, follower, foundation, priority);
                    break;
                // Hunger is produced by fasting: fast rises by the full weight and eat falls by
                // the same amount, for example +10 and -10. Overfed below is the mirror image.
                case Word.Hungry:
                    actions.fast.AddPriority(priority, foundation);
                    actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Overfed:
                    actions.eat.AddPriority(priority, foundation);
                    actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                // Resource words raise building the mine at 60 percent and working it at full
                // weight, so with priority 10 the pair gets 6 and 10. Obsidian and Volcanic share
                // the obsidian pair.
                case Word.Metals:
                    actions.buildMetalMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.mineMetal.AddPriority(priority, foundation);
                    break;
                case Word.Gems:
                    actions.buildGemMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.mineGem.AddPriority(priority, foundation);
                    break;
                case Word.Gold:
                    actions.buildGoldMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.mineGold.AddPriority(priority, foundation);
                    break;
                case Word.Obsidian:
                case Word.Volcanic:
                    actions.buildObsidianMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.mineObsidian.AddPriority(priority, foundation);
                    break;
                // For Old and MiddleAged, the follower is pushed to idle only while younger than
                // the given age. A follower aged 30 with retirementAge 50 gets doNothing raised
                // under Old; one aged 50 or more gets nothing here.
                case Word.Old:
                    if (follower.age < follower.retirementAge)
                    {
                        actions.doNothing.AddPriority(priority, foundation);
                    }
                    break;
                case Word.MiddleAged:
                    if (follower.age < follower.adulthoodAge)
                    {
                        actions.doNothing.AddPriority(priority, foundation);
                    }
                    break;
                // War raises both the general wish to start a war and Religion as a reason for
                // war, each by the same weight.
                case Word.War:
                    actions.createWar.AddPriority(priority, foundation);
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, priority);
                    break;
                case Word.Alliance:
                    actions.createAlliance.AddPriority(priority, foundation);
                    break;
                case Word.Farm:
                    actions.buildFarm.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.farm.AddPriority(priority, foundation);
                    break;
                case Word.Trade:
                    actions.trade.AddPriority(priority, foundation);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(priority, foundation);
                    break;
                // Fish, Ocean and Coast all map to feeding fish, with no target weight.
                case Word.Fish:
                case Word.Ocean:
                case Word.Coast:
                    actions.feedFish.AddPriority(priority, foundation);
                    break;
                case Word.Berries:
                    actions.pickBerries.AddPriority(priority, foundation);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles NotProduce, mostly by negating what Produce raises. For biome and animal words
        /// only the named target is lowered, not the task as a whole, so terraforming or feeding
        /// toward other targets is untouched. Happy and Unhappy swap: not producing happiness runs
        /// DoUnhappy with a positive weight. Hungry and Overfed swap the eat and fast signs.
        /// Several words also raise a counter-task: alliances for War, war for Alliance, and
        /// destroying trade for Trade.
        /// </summary>
        private static void NotProduce(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Savannah:
                case Word.Jungle:
                    // This AddTargetPriority overload takes no foundation, in line with negative
                    // contributions not being tied to a foundation.
                    actions.terraform.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Antelope:
                case Word.Ostrich:
                    actions.feedFriendly.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Lion:
                case Word.Hyena:
                case Word.Hippo:
                    actions.feedDangerous.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Young:
                case Word.Birth:
                    actions.reproduce.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Death:
                    actions.killFollower.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Happy:
                    DoUnhappy(actions, follower, foundation, priority);
                    break;
                case Word.Unhappy:
                    DoHappy(actions, follower, foundation, priority);
                    break;
                case Word.Hungry:
                    actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.eat.AddPriority(priority, foundation);
                    break;
                case Word.Overfed:
                    actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.fast.AddPriority(priority, foundation);
                    break;
                case Word.Metals:
                    // The mine-building penalty is scaled by LowerPrioMultiplier as in Produce:
                    // for 10, mining falls by 10 and building the mine by 6.
                    actions.mineMetal.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.buildMetalMine.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Gems:
                    actions.mineGem.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.buildGemMine.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Gold:
                    actions.mineGold.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.buildGoldMine.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Obsidian:
                case Word.Volcanic:
                    // For obsidian, both mining and mine building fall by the full weight.
                    actions.mineObsidian.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.buildObsidianMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                // For a follower under retirement age, not producing old age means staying busy.
                // Idling drops by the full weight, and every task in allTasks rises by 60 percent
                // of it. The small target priorities that follow spread weight over the standard
                // targets of the hunting, feeding, scaring, killing, eating and terraforming
                // tasks, since this branch names no target for them.
                case Word.Old:
                    if (follower.age < follower.retirementAge)
                    {
                        actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        // The loop lifts every task, including ones unrelated to the commandment,
                        // so the effect is more activity of any kind rather than one chosen task.
                        foreach (PotentialTask task in actions.allTasks)
                        {
                            task.AddPriority(priority * LowerPrioMultiplier, foundation);
                        }
                        actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.huntDangerous.AddSmallPrioToDangerousAnimals();
                        actions.destroyAnimals.AddSmallPrioToFriendlyAnimals();
                        actions.feedFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.feedDangerous.AddSmallPrioToDangerousAnimals();
                        actions.scareOffAnimals.AddSmallPrioToAllAnimals();
                        actions.killFollower.AddSmallPrioToAllFollowerAges();
                        actions.eatFollower.AddSmallPrioToAllFollowerAges();
                        actions.terraform.AddSmallPrioToStandardBiomes();
                    }
                    break;
                // The same busy-making block as Old, gated on being younger than adulthood age
                // instead of retirement age.
                case Word.MiddleAged:
                    if (follower.age < follower.adulthoodAge)
                    {
                        actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        foreach (PotentialTask task in actions.allTasks)
                        {
                            task.AddPriority(priority * LowerPrioMultiplier, foundation);
                        }
                        actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.huntDangerous.AddSmallPrioToDangerousAnimals();
                        actions.destroyAnimals.AddSmallPrioToFriendlyAnimals();
                        actions.feedFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.feedDangerous.AddSmallPrioToDangerousAnimals();
                        actions.scareOffAnimals.AddSmallPrioToAllAnimals();
                        actions.killFollower.AddSmallPrioToAllFollowerAges();
                        actions.eatFollower.AddSmallPrioToAllFollowerAges();
                        actions.terraform.AddSmallPrioToStandardBiomes();
                    }
                    break;
                // Against war: war and its Religion reason each fall by the full weight, and
                // alliances rise by 60 percent, for example -10, -10 and +6.
                case Word.War:
                    actions.createWar.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, -priority);
                    actions.createAlliance.AddPriority(priority * LowerPrioMultiplier, foundation);
                    break;
                // The mirror case raises war at 60 percent but gives Religion the full weight as a
                // reason for war.
                case Word.Alliance:
                    actions.createAlliance.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createWar.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, priority);
                    break;
                case Word.Trade:
                    actions.trade.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.destroyTrade.AddPriority(priority, foundation);
                    break;
                case Word.Farm:
                    actions.buildFarm.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                    actions.farm.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Fish:
                case Word.Ocean:
                case Word.Coast:
                    actions.feedFish.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Berries:
                    actions.pickBerries.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles Consume. Biome words and follower-state words such as Old or Hungry steer the
        /// eat-follower task toward that target, and animal words steer hunting. Metals ties to
        /// hunting and to building expertise. Gems, gold and obsidian raise monument building only
        /// when the current project still costs that resource. War, Alliance, Trade, Socialise and
        /// Fish each map straight onto one task, and Farm and Berries raise eating.
        /// </summary>
        private static void Consume(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Savannah:
                case Word.Jungle:
                    // Biome words aim eating followers at that biome's target, weighted the same
                    // as the task-wide raise.
                    actions.eatFollower.AddPriority(priority, foundation);
                    actions.eatFollower.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Antelope:
                case Word.Ostrich:
                    actions.huntFriendly.AddPriority(priority, foundation);
                    actions.huntFriendly.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Lion:
                case Word.Hyena:
                case Word.Hippo:
                    actions.huntDangerous.AddPriority(priority, foundation);
                    actions.huntDangerous.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Overfed:
                case Word.Hungry:
                case Word.Happy:
                case Word.Unhappy:
                case Word.Young:
                case Word.Old:
                case Word.Birth:
                case Word.Death:
                case Word.Ocean:
                case Word.Coast:
                case Word.Volcanic:
                case Word.MiddleAged:
                    actions.eatFollower.AddPriority(priority, foundation);
                    actions.eatFollower.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Metals:
                    // Hunting is raised only when GetMetalCost, given the home city's metals per
                    // follower, returns more than zero. Building expertise is raised either way.
                    bool metalNeeded = FollowerHunt.GetMetalCost(
                        follower, follower.homeCity.cProps.storage.GetMetalsPerFollower()) > 0;
                    if (metalNeeded)
                    {
                        actions.huntFriendly.AddPriority(priority, foundation);
                        actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                        // Dangerous animals get 60 percent of the weight given to friendly ones,
                        // for example 6 against 10.
                        actions.huntDangerous.AddPriority(priority * LowerPrioMultiplier, foundation);
                        actions.huntDangerous.AddSmallPrioToDangerousAnimals();
                    }
                    actions.buildExpertise.AddPriority(priority, foundation);
                    break;
                case Word.Gems:
                    // With no monument building project, or one that needs none of this resource,
                    // this word adds nothing. Gold and Obsidian below follow the same test.
                    if (follower.homeCity.cProps.monument.buildingProject != null)
                    {
                        bool gemNeeded = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gems) > 0;
                        if (gemNeeded)
                        {
                            actions.buildMonument.AddPriority(priority, foundation);
                        }
                    }
                    break;
                case Word.Gold:
                    if (follower.homeCity.cProps.monument.buildingProject != null)
                    {
                        bool goldNeeded = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gold) > 0;
                        if (goldNeeded)
                        {
                            actions.buildMonument.AddPriority(priority, foundation);
                        }
                    }
                    break;
                case Word.Obsidian:
                    if (follower.homeCity.cProps.monument.buildingProject != null)
                    {
                        bool obsidianNeeded = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Obsidian) > 0;
                        if (obsidianNeeded)
                        {
                            actions.buildMonument.AddPriority(priority, foundation);
                        }
                    }
                    break;
                case Word.War:
                    actions.createWar.AddPriority(priority, foundation);
                    break;
                case Word.Alliance:
                    actions.createAlliance.AddPriority(priority, foundation);
                    break;
                case Word.Trade:
                    actions.trade.AddPriority(priority, foundation);
                    break;
                case Word.Farm:
                case Word.Berries:
                    actions.eat.AddPriority(priority, foundation);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(priority, foundation);
                    break;
                case Word.Fish:
                    actions.fishAtSea.AddPriority(priority, foundation);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles NotConsume. For biome, follower-state and animal words it lowers only the named
        /// target of the eat-follower or hunting task; for the rest it lowers whole tasks. The
        /// Metals and monument-resource branches repeat Consume's checks, so each penalty lands
        /// only where Consume would have raised the same task. War and Alliance lift the opposite
        /// diplomatic task at 60 percent, and Farm and Berries swap eating for fasting.
        /// </summary>
        private static void NotConsume(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Overfed:
                case Word.Hungry:
                case Word.Happy:
                case Word.Unhappy:
                case Word.Young:
                case Word.Old:
                case Word.Birth:
                case Word.Death:
                case Word.Savannah:
                case Word.Jungle:
                case Word.Ocean:
                case Word.Coast:
                case Word.Volcanic:
                case Word.MiddleAged:
                    // Biome and follower-state words share one branch that lowers only the
                    // matching eat-follower target, leaving the task's overall priority unchanged.
                    actions.eatFollower.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Antelope:
                case Word.Ostrich:
                    actions.huntFriendly.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Lion:
                case Word.Hyena:
                case Word.Hippo:
                    actions.huntDangerous.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Metals:
                    bool metalNeeded = FollowerHunt.GetMetalCost(
                        follower, follower.homeCity.cProps.storage.GetMetalsPerFollower()) > 0;
                    if (metalNeeded)
                    {
                        actions.huntFriendly.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        actions.huntDangerous.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    }
                    // Building expertise is lowered whether or not metal is needed, matching
                    // Consume, which raises it unconditionally.
                    actions.buildExpertise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Gems:
                    if (follower.homeCity.cProps.monument.buildingProject != null)
                    {
                        bool gemNeeded = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gems) > 0;
                        if (gemNeeded)
                        {
                            actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        }
                    }
                    break;
                case Word.Gold:
                    if (follower.homeCity.cProps.monument.buildingProject != null)
                    {
                        bool goldNeeded = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Gold) > 0;
                        if (goldNeeded)
                        {
                            actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        }
                    }
                    break;
                case Word.Obsidian:
                    if (follower.homeCity.cProps.monument.buildingProject != null)
                    {
                        bool obsidianNeeded = follower.homeCity.cProps.monument.buildingProject.GetCostByResource(Resource.Obsidian) > 0;
                        if (obsidianNeeded)
                        {
                            actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        }
                    }
                    break;
                case Word.War:
                    actions.createWar.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createAlliance.AddPriority(priority * LowerPrioMultiplier, foundation);
                    break;
                case Word.Alliance:
                    actions.createAlliance.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createWar.AddPriority(priority * LowerPrioMultiplier, foundation);
                    break;
                case Word.Trade:
                    actions.trade.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Farm:
                case Word.Berries:
                    actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.fast.AddPriority(priority, foundation);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Fish:
                    actions.fishAtSea.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles Destroy. Follower-state and biome words raise killing followers, any of the five
        /// animals raises destroying animals, and mines, farms, fish, berries, wars, alliances and
        /// trade each raise their own destroy task. Some branches also lower the task that builds
        /// what is being destroyed, such as trade or alliances. Socialise has no destroy task and
        /// only lowers socialising.
        /// </summary>
        private static void Destroy(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Overfed:
                case Word.Hungry:
                case Word.Happy:
                case Word.Unhappy:
                case Word.Young:
                case Word.Old:
                case Word.Birth:
                case Word.Death:
                case Word.Savannah:
                case Word.Jungle:
                case Word.Ocean:
                case Word.Coast:
                case Word.Volcanic:
                case Word.MiddleAged:
                    // The whole task and the matching target both rise by the same weight, for
                    // example 10 and 10.
                    actions.killFollower.AddPriority(priority, foundation);
                    actions.killFollower.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Antelope:
                case Word.Lion:
                case Word.Ostrich:
                case Word.Hyena:
                case Word.Hippo:
                    actions.destroyAnimals.AddPriority(priority, foundation);
                    actions.destroyAnimals.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Metals:
                    actions.destroyMetalMine.AddPriority(priority, foundation);
                    break;
                case Word.Gems:
                    actions.destroyGemMine.AddPriority(priority, foundation);
                    break;
                case Word.Gold:
                    actions.destroyGoldMine.AddPriority(priority, foundation);
                    break;
                case Word.Obsidian:
                    actions.destroyObsidianMine.AddPriority(priority, foundation);
                    break;
                case Word.War:
                    actions.destroyWar.AddPriority(priority, foundation);
                    // Ending war also lowers Religion as a reason to start a war, by the full
                    // weight.
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, -priority);
                    break;
                case Word.Alliance:
                    actions.destroyAlliance.AddPriority(priority, foundation);
                    actions.createAlliance.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Farm:
                    actions.destroyFarm.AddPriority(priority, foundation);
                    break;
                case Word.Trade:
                    actions.destroyTrade.AddPriority(priority, foundation);
                    actions.trade.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Fish:
                    actions.destroyFish.AddPriority(priority, foundation);
                    break;
                case Word.Berries:
                    actions.destroyBerries.AddPriority(priority, foundation);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles NotDestroy by lowering the destroy tasks that Destroy raises. For follower and
        /// animal words, only the named target is lowered and the task-wide value is kept; these
        /// calls still pass the foundation. War lowers ending wars and raises Religion as a reason
        /// for war. Alliance lowers breaking alliances and starting wars. Socialise instead raises
        /// socialising at 60 percent.
        /// </summary>
        private static void NotDestroy(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Overfed:
                case Word.Hungry:
                case Word.Happy:
                case Word.Unhappy:
                case Word.Young:
                case Word.Old:
                case Word.Birth:
                case Word.Death:
                case Word.Savannah:
                case Word.Jungle:
                case Word.Ocean:
                case Word.Coast:
                case Word.Volcanic:
                case Word.MiddleAged:
                    actions.killFollower.AddTargetPriority(foundation.target, -priority, foundation);
                    break;
                case Word.Antelope:
                case Word.Lion:
                case Word.Ostrich:
                case Word.Hyena:
                case Word.Hippo:
                    actions.destroyAnimals.AddTargetPriority(foundation.target, -priority, foundation);
                    break;
                case Word.Metals:
                    actions.destroyMetalMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Gems:
                    actions.destroyGemMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Gold:
                    actions.destroyGoldMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Obsidian:
                    actions.destroyObsidianMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.War:
                    actions.destroyWar.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    // Keeping wars alive adds Religion as a reason for war at the full weight.
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, priority);
                    break;
                case Word.Alliance:
                    actions.destroyAlliance.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createWar.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Trade:
                    actions.destroyTrade.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Farm:
                    actions.destroyFarm.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(priority * LowerPrioMultiplier, foundation);
                    break;
                case Word.Fish:
                    // Fish and Berries pass the foundation with a negative weight, where most
                    // other penalties in this method use FollowerOrder.Reason.Commandment.
                    actions.destroyFish.AddPriority(-priority, foundation);
                    break;
                case Word.Berries:
                    actions.destroyBerries.AddPriority(-priority, foundation);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles Migrate. Ocean raises moving the island. Every other word, with no error case,
        /// raises moving in general and weights that word as the move target.
        /// </summary>
        private static void Migrate(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                // Ocean has its own island-moving task and gets no target weight.
                case Word.Ocean:
                    actions.moveIsland.AddPriority(priority, foundation);
                    break;
                default:
                    actions.move.AddPriority(priority, foundation);
                    actions.move.AddTargetPriority(foundation.target, priority, foundation);
                    break;
            }
        }

        /// <summary>
        /// Handles NotMigrate. For any word but Ocean, moving overall falls by 60 percent and the
        /// named target by the full weight, so with priority 10 the move task gets -6 and that
        /// word's target -10.
        /// </summary>
        private static void NotMigrate(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Ocean:
                    actions.moveIsland.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                default:
                    actions.move.AddPriority(-priority * LowerPrioMultiplier,
                        FollowerOrder.Reason.Commandment);
                    actions.move.AddTargetPriority(foundation.target, -priority, foundation);
                    break;
            }
        }

        /// <summary>
        /// Handles Distribute, which largely follows Produce: biomes raise terraforming and
        /// follower-state words mirror Produce, while animals raise scaring them off. It differs
        /// where spreading a thing means moving it. The four resource words raise trade aimed at
        /// that resource, Berries raises planting, Volcanic raises obsidian mining, and Farm raises
        /// building farms at full weight.
        /// </summary>
        private static void Distribute(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Savannah:
                case Word.Jungle:
                    actions.terraform.AddPriority(priority, foundation);
                    actions.terraform.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Antelope:
                case Word.Lion:
                case Word.Ostrich:
                case Word.Hyena:
                case Word.Hippo:
                    actions.scareOffAnimals.AddPriority(priority, foundation);
                    actions.scareOffAnimals.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Young:
                case Word.Birth:
                    actions.reproduce.AddPriority(priority, foundation);
                    break;
                case Word.Death:
                    actions.killFollower.AddPriority(priority, foundation);
                    break;
                case Word.Happy:
                    DoHappy(actions, follower, foundation, priority);
                    break;
                case Word.Unhappy:
                    DoUnhappy(actions, follower, foundation, priority);
                    break;
                case Word.Hungry:
                    actions.fast.AddPriority(priority, foundation);
                    actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Overfed:
                    actions.eat.AddPriority(priority, foundation);
                    actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Metals:
                case Word.Gems:
                case Word.Gold:
                case Word.Obsidian:
                    // Distributing a resource means trading it: trade rises as a whole and toward
                    // that resource as its target.
                    actions.trade.AddPriority(priority, foundation);
                    actions.trade.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                // Here the age tests pick out followers already in the group. Old needs an age
                // strictly above retirementAge, and MiddleAged strictly between adulthoodAge and
                // retirementAge. With adulthood 18 and retirement 50, an age of 30 idles under
                // MiddleAged, 60 idles under Old, and exactly 50 idles under neither.
                case Word.Old:
                    if (follower.age > follower.retirementAge)
                    {
                        actions.doNothing.AddPriority(priority, foundation);
                    }
                    break;
                case Word.MiddleAged:
                    if (follower.age > follower.adulthoodAge && follower.age < follower.retirementAge)
                    {
                        actions.doNothing.AddPriority(priority, foundation);
                    }
                    break;
                case Word.War:
                    actions.createWar.AddPriority(priority, foundation);
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, priority);
                    break;
                case Word.Alliance:
                    actions.createAlliance.AddPriority(priority, foundation);
                    break;
                case Word.Trade:
                    actions.trade.AddPriority(priority, foundation);
                    break;
                case Word.Farm:
                    actions.buildFarm.AddPriority(priority, foundation);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(priority, foundation);
                    break;
                case Word.Fish:
                case Word.Ocean:
                case Word.Coast:
                    actions.feedFish.AddPriority(priority, foundation);
                    break;
                case Word.Volcanic:
                    actions.buildObsidianMine.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.mineObsidian.AddPriority(priority, foundation);
                    break;
                case Word.Berries:
                    actions.plantBerries.AddPriority(priority, foundation);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Handles NotDistribute. Biome and animal words lower the task overall at 60 percent and
        /// the named target at full weight. The four resource words raise dontTradeProperty for
        /// that resource rather than lowering trade. Old and MiddleAged reuse NotProduce's
        /// busy-making block with the same younger-than gates. Most other words lower the task
        /// Distribute raises, with Volcanic lowering both obsidian mining and mine building at full
        /// weight.
        /// </summary>
        private static void NotDistribute(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            switch (foundation.target)
            {
                case Word.Desert:
                case Word.Savannah:
                case Word.Jungle:
                    actions.terraform.AddPriority(-priority * LowerPrioMultiplier, FollowerOrder.Reason.Commandment);
                    actions.terraform.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Antelope:
                case Word.Lion:
                case Word.Ostrich:
                case Word.Hyena:
                case Word.Hippo:
                    actions.scareOffAnimals.AddPriority(-priority * LowerPrioMultiplier,
                        FollowerOrder.Reason.Commandment);
                    actions.scareOffAnimals.AddTargetPriority(foundation.target, -priority);
                    break;
                case Word.Young:
                case Word.Birth:
                    actions.reproduce.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Death:
                    actions.killFollower.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Happy:
                    DoUnhappy(actions, follower, foundation, priority);
                    break;
                case Word.Unhappy:
                    DoHappy(actions, follower, foundation, priority);
                    break;
                case Word.Hungry:
                    actions.fast.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.eat.AddPriority(priority, foundation);
                    break;
                case Word.Overfed:
                    actions.eat.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.fast.AddPriority(priority, foundation);
                    break;
                case Word.Metals:
                case Word.Gems:
                case Word.Gold:
                case Word.Obsidian:
                    // Withholding a resource raises a task against trading property, weighted
                    // toward that resource.
                    actions.dontTradeProperty.AddPriority(priority, foundation);
                    actions.dontTradeProperty.AddTargetPriority(foundation.target, priority, foundation);
                    break;
                case Word.Old:
                    if (follower.age < follower.retirementAge)
                    {
                        actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        foreach (PotentialTask task in actions.allTasks)
                        {
                            task.AddPriority(priority * LowerPrioMultiplier, foundation);
                        }
                        actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.huntDangerous.AddSmallPrioToDangerousAnimals();
                        actions.destroyAnimals.AddSmallPrioToFriendlyAnimals();
                        actions.feedFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.feedDangerous.AddSmallPrioToDangerousAnimals();
                        actions.scareOffAnimals.AddSmallPrioToAllAnimals();
                        actions.killFollower.AddSmallPrioToAllFollowerAges();
                        actions.eatFollower.AddSmallPrioToAllFollowerAges();
                        actions.terraform.AddSmallPrioToStandardBiomes();
                    }
                    break;
                case Word.MiddleAged:
                    if (follower.age < follower.adulthoodAge)
                    {
                        actions.doNothing.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        foreach (PotentialTask task in actions.allTasks)
                        {
                            task.AddPriority(priority * LowerPrioMultiplier, foundation);
                        }
                        actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.huntDangerous.AddSmallPrioToDangerousAnimals();
                        actions.destroyAnimals.AddSmallPrioToFriendlyAnimals();
                        actions.feedFriendly.AddSmallPrioToFriendlyAnimals();
                        actions.feedDangerous.AddSmallPrioToDangerousAnimals();
                        actions.scareOffAnimals.AddSmallPrioToAllAnimals();
                        actions.killFollower.AddSmallPrioToAllFollowerAges();
                        actions.eatFollower.AddSmallPrioToAllFollowerAges();
                        actions.terraform.AddSmallPrioToStandardBiomes();
                    }
                    break;
                case Word.War:
                    actions.createWar.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, -priority);
                    actions.createAlliance.AddPriority(priority * LowerPrioMultiplier, foundation);
                    break;
                case Word.Alliance:
                    actions.createAlliance.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.createWar.AddPriority(priority * LowerPrioMultiplier, foundation);
                    actions.createWar.AddReasonForWar(ReasonForWar.Religion, priority);
                    break;
                case Word.Trade:
                    actions.trade.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.destroyTrade.AddPriority(priority, foundation);
                    break;
                case Word.Farm:
                    actions.buildFarm.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Socialise:
                    actions.socialise.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Fish:
                case Word.Ocean:
                case Word.Coast:
                    actions.feedFish.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Volcanic:
                    actions.mineObsidian.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    actions.buildObsidianMine.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                case Word.Berries:
                    actions.plantBerries.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                    break;
                default:
                    Debug.LogErrorFormat(follower, "Unimplemented word: {0}", foundation.target);
                    break;
            }
        }

        /// <summary>
        /// Rewards the follower's met needs: for each need whose craving is met, the tasks tied to
        /// it rise. Each met need adds its own set, so a task listed under two met needs gets
        /// AddPriority twice; buildFarm under Abundance and Sustenance is one example. Esteem adds
        /// nothing, and needs outside the switch are ignored. Callers pass a positive weight
        /// whether they reached it through Happy or through the negation of Unhappy.
        /// </summary>
        private static void DoHappy(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            foreach (NeedValues value in follower.needs.values)
            {
                // Only needs whose craving is met count here; DoUnhappy uses the reverse test.
                if (!value.CravingMet)
                {
                    continue;
                }
                switch (value.need)
                {
                    case Need.Abundance:
                        actions.buildGemMine.AddPriority(priority, foundation);
                        actions.buildGoldMine.AddPriority(priority, foundation);
                        actions.buildMetalMine.AddPriority(priority, foundation);
                        actions.buildObsidianMine.AddPriority(priority, foundation);
                        actions.farm.AddPriority(priority, foundation);
                        actions.buildFarm.AddPriority(priority * LowerPrioMultiplier, foundation);
                        break;
                    case Need.Esteem:
                        break;
                    case Need.Fellowship:
                        actions.createAlliance.AddPriority(priority, foundation);
                        actions.socialise.AddPriority(priority, foundation);
                        break;
                    case Need.Offspring:
                        actions.reproduce.AddPriority(priority, foundation);
                        break;
                    case Need.Safety:
                        actions.reproduce.AddPriority(priority, foundation);
                        actions.mineMetal.AddPriority(priority, foundation);
                        break;
                    case Need.Sustenance:
                        actions.buildFarm.AddPriority(priority * LowerPrioMultiplier, foundation);
                        actions.farm.AddPriority(priority, foundation);
                        actions.fishAtSea.AddPriority(priority * LowerPrioMultiplier, foundation);
                        actions.huntFriendly.AddPriority(priority, foundation);
                        actions.huntFriendly.AddSmallPrioToFriendlyAnimals();
                        break;
                }
            }
        }

        /// <summary>
        /// Counterpart of DoHappy over unmet needs: for each need whose craving is not met,
        /// destructive tasks tied to it rise. Examples are destroying mines and fish for Abundance,
        /// or killing and eating followers for Fellowship and Safety. As in DoHappy, a task listed
        /// under several unmet needs is raised once per need.
        /// </summary>
        private static void DoUnhappy(TaskQueue actions, Follower follower, CommandmentFoundation foundation,
            float priority)
        {
            foreach (NeedValues value in follower.needs.values)
            {
                if (value.CravingMet)
                {
                    continue;
                }
                switch (value.need)
                {
                    case Need.Abundance:
                        actions.destroyGemMine.AddPriority(priority, foundation);
                        actions.destroyGoldMine.AddPriority(priority, foundation);
                        actions.destroyMetalMine.AddPriority(priority, foundation);
                        actions.destroyObsidianMine.AddPriority(priority, foundation);
                        actions.destroyFarm.AddPriority(priority * LowerPrioMultiplier, foundation);
                        actions.destroyFish.AddPriority(priority, foundation);
                        break;
                    case Need.Esteem:
                        // Unmet Esteem lowers monument building by the full weight rather than
                        // raising a destroy task.
                        actions.buildMonument.AddPriority(-priority, FollowerOrder.Reason.Commandment);
                        break;
                    case Need.Fellowship:
                        actions.destroyAlliance.AddPriority(priority, foundation);
                        actions.killFollower.AddPriority(priority, foundation);
                        actions.killFollower.AddSmallPrioToAllFollowerAges();
                        actions.eatFollower.AddPriority(priority, foundation);
                        actions.eatFollower.AddSmallPrioToAllFollowerAges();
                        break;
                    case Need.Offspring:
                        actions.killFollower.AddPriority(priority, foundation);
                        // Unmet Offspring weights killing toward the Birth target instead of
                        // spreading it over all ages.
                        actions.killFollower.AddTargetPriority(Word.Birth, priority, foundation);
                        break;
                    case Need.Safety:
                        actions.killFollower.AddPriority(priority, foundation);
                        actions.killFollower.AddSmallPrioToAllFollowerAges();
                        actions.eatFollower.AddPriority(priority, foundation);
                        actions.eatFollower.AddSmallPrioToAllFollowerAges();
                        break;
                    case Need.Sustenance:
                        actions.destroyFarm.AddPriority(priority * LowerPrioMultiplier, foundation);
                        actions.destroyFish.AddPriority(priority, foundation);
                        actions.destroyAnimals.AddPriority(priority, foundation);
                        actions.destroyAnimals.AddSmallPrioToAllAnimals();
                        break;
                }
            }
        }

        /// <summary>
        /// Scores one item against a word-to-priority dictionary by summing the values of every
        /// word the item matches; an empty dictionary or no match gives 0. Biome words test the
        /// type of the item's center tile. An animal word matches an item of that animal class, or
        /// an item whose center tile lies in one of the map's habitats for that animal. For
        /// priorities {Savannah: 5, Lion: 3}, an item on a savannah tile inside a lion habitat
        /// scores 8.
        /// </summary>
        public static float GetItemPriority(Follower follower, ITarget item,
            Dictionary<Word, float> priorities)
        {
            float priorityBonus = 0;
            foreach (KeyValuePair<Word, float> priority in priorities)
            {
                switch (priority.Key)
                {
                    // Jungle matches only the DryJungle tile type.
                    case Word.Jungle:
                        if (item.centerTile.type == Tile.Type.DryJungle)
                        {
                            priorityBonus += priority.Value;
                        }
                        break;
                    case Word.Desert:
                        if (item.centerTile.type == Tile.Type.Desert)
                        {
                            priorityBonus += priority.Value;
                        }
                        break;
                    // These words are accepted but add nothing; each occurrence logs a warning
                    // under the name GetTilePriority(). Words outside every case log an error and
                    // also add nothing.
                    case Word.Food:
                    case Word.Metals:
                    case Word.Overfed:
                    case Word.Hungry:
                    case Word.Happy:
                    case Word.Unhappy:
                    case Word.Young:
                    case Word.Old:
                    case Word.Birth:
                    case Word.Wealth:
                    case Word.Fish:
                    case Word.Ocean:
                    case Word.MiddleAged:
                        Debug.LogWarningFormat(follower, "GetTilePriority(): {0} does nothing", priority.Key);
                        break;
                    case Word.Antelope:
                        if (item is Antelope)
                        {
                            priorityBonus += priority.Value;
                        }
                        else
                        {
                            // An item that is not itself an antelope counts if its center tile
                            // belongs to any antelope habitat. The break stops at the first
                            // matching habitat, so overlapping habitats add the value only once.
                            Tile tile = item.centerTile;
                            foreach (Habitat habitat in follower.map.antelopeHabitats)
                            {
                                if (habitat.Tiles.Contains(tile))
                                {
                                    priorityBonus += priority.Value;
                                    break;
                                }
                            }
                        }
                        break;
                    case Word.Lion:
                        if (item is Lion)
                        {
                            priorityBonus += priority.Value;
                        }
                        else
                        {
                            // The same habitat test against the map's lion habitats, adding the
                            // value at most once.
                            Tile tile = item.centerTile;
                            foreach (Habitat habitat in follower.map.lionHabitats)
                            {
                                if (habitat.Tiles.Contains(tile))
                                {
                                    priorityBonus += priority.Value;
                                    break;
                                }
                            }
                        }
                        break;
                    case Word.Hyena:
                        if (item is Hyena)
                        {
                            priorityBonus += priority.Value;
                        }
                        else
                        {
                            Tile tile = item.centerTile;
                            foreach (Habitat habitat in follower.map.hyenaHabitats)
                            {
                                if (habitat.Tiles.Contains(tile))
                                {
                                    priorityBonus += priority.Value;
                                    break;
                                }
                            }
                        }
                        break;
                    case Word.Hippo:
                        if (item is Hippo)
                        {
                            priorityBonus += priority.Value;
                        }
                        else
                        {
                            Tile tile = item.centerTile;
                            foreach (Habitat habitat in follower.map.hippoHabitats)
                            {
                                if (habitat.Tiles.Contains(tile))
                                {
                                    priorityBonus += priority.Value;
                                    break;
                                }
                            }
                        }
                        break;
                    case Word.Savannah:
                        if (item.centerTile.type == Tile.Type.Savannah)
                        {
                            priorityBonus += priority.Value;
                        }
                        break;
                    case Word.Ostrich:
                        if (item is Ostrich)
                        {
                            priorityBonus += priority.Value;
                        }
                        else
                        {
                            // The same habitat test for ostriches; the hyena and hippo branches
                            // above work alike.
                            Tile tile = item.centerTile;
                            foreach (Habitat habitat in follower.map.ostrichHabitats)
                            {
                                if (habitat.Tiles.Contains(tile))
                                {
                                    priorityBonus += priority.Value;
                                    break;
                                }
                            }
                        }
                        break;
                    default:
                        Debug.LogErrorFormat(follower, "Unimplemented word: {0}", priority.Key);
                        break;
                }
            }
            return priorityBonus;
        }

        /// <summary>
        /// Scores any IWordApplicable item by summing the values of the words it reports as
        /// applicable. For {War: 4, Trade: 2}, an item applicable to both scores 6 and one
        /// applicable to neither scores 0. Unlike GetItemPriority, every word is left to the item
        /// and none is logged.
        /// </summary>
        public static float GetWordApplicablePriority(Follower follower, IWordApplicable item,
            Dictionary<Word, float> priorities)
        {
            float priorityBonus = 0;
            foreach (var priority in priorities)
            {
                if (item.IsApplicable(priority.Key))
                {
                    priorityBonus += priority.Value;
                }
            }
            return priorityBonus;
        }

        /// <summary>
        /// Turns commandments that forbid something into hard bans for the follower. The work runs
        /// only when the home city's faith is at or above love; otherwise the pooled dictionaries
        /// are borrowed and released unused. Applicable commandments are counted by verb and
        /// target, and prohibitions are netted against the commands that contradict them. Every
        /// prohibition left with a positive count is passed to DeprioritizeNegativeActionTarget at
        /// infinite weight, unless it is listed in CommandmentManager.instance.ignoredForbids.
        /// </summary>
        public static void ForbidNegativeCommandments(TaskQueue actions, Follower follower)
        {
            List<Commandment> commandments = follower.map.cmdManager.commandments;
            // Returning here, before anything is borrowed, keeps every borrow matched by a
            // release.
            if (commandments.Count == 0)
            {
                return;
            }
            // Both dictionaries come from a shared pool and are released at the end on every path
            // past this point, so no reference to them may outlive this call.
            Dictionary<ActionTarget, int> actionTargetsActivation = DictionaryPool<ActionTarget, int>.Instance.Borrow();
            Dictionary<ActionTarget, int> actionTargetsToForbid = DictionaryPool<ActionTarget, int>.Instance.Borrow();
            if (follower.homeCity.cProps.faith.IsFaithAtOrAboveLove)
            {
                // Unlike AddPriorities, this pass skips neither commandments marked for removal
                // nor those the city dislikes; only the follower's condition filters them.
                foreach (Commandment commandment in commandments)
                {
                    CommandmentFoundation foundation = commandment.GetFoundationByCity(follower.homeCity);
                    if (!follower.IsApplicable(foundation.condition))
                    {
                        continue;
                    }
                    // Commandments with the same verb and target, as read for this city, share one
                    // entry, so two identical prohibitions count 2.
                    ActionTarget actionTarget = new ActionTarget(foundation.action, foundation.target);
                    if (actionTargetsActivation.ContainsKey(actionTarget))
                    {
                        ++actionTargetsActivation[actionTarget];
                    }
                    else
                    {
                        actionTargetsActivation.Add(actionTarget, 1);
                    }
                }

                // Netting: a negative verb adds its count to its own entry, and a positive verb
                // subtracts its count from the entry for its contradiction verb on the same
                // target. Take two NotConsume Lion commandments and one positive commandment whose
                // contradiction verb on Lion is NotConsume: the NotConsume Lion entry ends at 2 -
                // 1 = 1, so it is banned. One of each would end at 0 and not be banned.
                foreach (var pair in actionTargetsActivation)
                {
                    bool negativeCommandment = WordHelper.VerbIsNegative(pair.Key.action);
                    if (negativeCommandment)
                    {
                        if (!actionTargetsToForbid.ContainsKey(pair.Key))
                        {
                            actionTargetsToForbid.Add(pair.Key, pair.Value);
                        }
                        else
                        {
                            actionTargetsToForbid[pair.Key] += pair.Value;
                        }
                    }
                    else
                    {
                        ActionTarget forbiddenActionTarget = FlipVerbOfActionTarget(pair.Key);

                        if (!actionTargetsToForbid.ContainsKey(forbiddenActionTarget))
                        {
                            actionTargetsToForbid.Add(forbiddenActionTarget, -pair.Value);
                        }
                        else
                        {
                            actionTargetsToForbid[forbiddenActionTarget] -= pair.Value;
                        }
                    }
                }

                // The ignored list comes from the static CommandmentManager instance, not from the
                // manager on the follower's map.
                List<ActionTarget> ignoredForbids = CommandmentManager.instance.ignoredForbids;
                List<ActionTarget> notForbiddenCommandments = ListPool<ActionTarget>.Instance.Borrow();
                foreach (var pair in actionTargetsToForbid)
                {
                    // Entries at zero or below are not banned, because the commands contradicting
                    // them are at least as numerous. A positive entry is also dropped when it is
                    // on the ignored list. Each key is visited once, so it enters the list at most
                    // once.
                    if (pair.Value <= 0 && !notForbiddenCommandments.Contains(pair.Key))
                    {
                        notForbiddenCommandments.Add(pair.Key);
                    }
                    else
                    {
                        if (ignoredForbids.Contains(pair.Key))
                        {
                            notForbiddenCommandments.Add(pair.Key);
                        }
                    }
                }
                // Removal happens in a separate loop because a Dictionary cannot be changed while
                // it is being enumerated; removing inside the loop above would throw
                // InvalidOperationException.
                foreach (var actionTarget in notForbiddenCommandments)
                {
                    if (actionTargetsToForbid.ContainsKey(actionTarget))
                    {
                        actionTargetsToForbid.Remove(actionTarget);
                    }
                }
                // The pooled list is returned as soon as the removals are done, before the
                // remaining bans are applied.
                ListPool<ActionTarget>.Instance.Release(notForbiddenCommandments);
                // Every entry left here has a positive count, and only a negative-verb commandment
                // adds to its own key. So each verb passed on is negative, which is all the called
                // method handles.
                foreach (var pair in actionTargetsToForbid)
                {
                    Verb action = pair.Key.action;
                    Word target = pair.Key.target;
                    DeprioritizeNegativeActionTarget(actions, follower, action, target);
                }
            }
            DictionaryPool<ActionTarget, int>.Instance.Release(actionTargetsActivation);
            DictionaryPool<ActionTarget, int>.Instance.Release(actionTargetsToForbid);
        }

        /// <summary>
        /// Keeps the target and swaps the verb for its contradiction from WordHelper, giving the
        /// entry that a positive command counts against.
        /// </summary>
        private static ActionTarget FlipVerbOfActionTarget(ActionTarget actionTarget)
        {
            return new ActionTarget(WordHelper.GetContradictionVerb(actionTarget.action), actionTarget.target);
        }

        /// <summary>
        /// True only for Savannah, Jungle and Desert; Ocean, Coast and Volcanic are not treated as
        /// biome words here.
        /// </summary>
        public static bool IsBiomeWord(Word word)
        {
            return word == Word.Savannah || word == Word.Jungle || word == Word.Desert;
        }
    }
}
