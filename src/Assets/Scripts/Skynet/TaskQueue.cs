/*
 * Holds one PotentialTask per follower action as a public field, collects them by reflection into
 * allTasks, and turns resource and expertise goals into priority changes on those tasks. Clear
 * resets every task. After that, priorities, targets and vetoes accumulate on the same objects
 * (OwnWill.VetoActions sets vetoes through these fields) until GetSortedList returns the unvetoed
 * ones, highest priority first. AddResourcePriority spreads a broad goal over concrete tasks,
 * recursing from compound resources such as Production or Prosperity down to Food, Metal, Gems and
 * Wealth. Queue-wide target priorities and commandment foundations sit beside the per-task ones,
 * and GetCommandments merges the two.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Skynet
{
    public class TaskQueue
    {
        /// <summary>
        /// Filled by the constructor with the PotentialTask fields below. Clear resets the tasks in
        /// it but never changes which tasks it holds.
        /// </summary>
        public List<PotentialTask> allTasks;

        #region potential task definitions

        /// <summary>
        /// Every public PotentialTask field is picked up by the constructor's reflection, so
        /// declaring a new one here is enough for it to be cleared and sorted with the rest. Its
        /// task value is fixed here, and PotentialTask.Clear leaves it alone.
        /// </summary>
        public PotentialTask move = new PotentialTask()
        {
            task = Task.Move,
        };
        public PotentialTask farm = new PotentialTask()
        {
            task = Task.Farm,
        };
        public PotentialTask buildFarm = new PotentialTask()
        {
            task = Task.BuildFarm,
        };
        public PotentialTask destroyFarm = new PotentialTask()
        {
            task = Task.DestroyFarm,
        };
        public PotentialTask mineMetal = new PotentialTask()
        {
            task = Task.MineMetal,
        };
        public PotentialTask buildMetalMine = new PotentialTask()
        {
            task = Task.BuildMetalMine,
        };
        public PotentialTask destroyMetalMine = new PotentialTask()
        {
            task = Task.DestroyMetalMine,
        };
        public PotentialTask mineGem = new PotentialTask()
        {
            task = Task.MineGem,
        };
        public PotentialTask buildGemMine = new PotentialTask()
        {
            task = Task.BuildGemMine,
        };
        public PotentialTask destroyGemMine = new PotentialTask()
        {
            task = Task.DestroyGemMine,
        };
        public PotentialTask mineGold = new PotentialTask()
        {
            task = Task.MineGold,
        };
        public PotentialTask buildGoldMine = new PotentialTask()
        {
            task = Task.BuildGoldMine,
        };
        public PotentialTask destroyGoldMine = new PotentialTask()
        {
            task = Task.DestroyGoldMine,
        };
        public PotentialTask mineObsidian = new PotentialTask()
        {
            task = Task.MineObsidian,
        };
        public PotentialTask buildObsidianMine = new PotentialTask()
        {
            task = Task.BuildObsidianMine,
        };
        public PotentialTask destroyObsidianMine = new PotentialTask()
        {
            task = Task.DestroyObsidianMine,
        };
        public PotentialTask reproduce = new PotentialTask()
        {
            task = Task.Reproduce,
        };
        public PotentialTask distribute = new PotentialTask()
        {
            task = Task.Distribute,
        };
        public PotentialTask eat = new PotentialTask()
        {
            task = Task.Eat,
        };
        public PotentialTask fast = new PotentialTask()
        {
            task = Task.Fast,
        };
        public PotentialTask trade = new PotentialTask()
        {
            task = Task.Trade,
        };
        public PotentialTask destroyTrade = new PotentialTask()
        {
            task = Task.DestroyTrade,
        };
        public PotentialTask createAlliance = new PotentialTask()
        {
            task = Task.CreateAlliance,
        };
        public PotentialTask destroyAlliance = new PotentialTask()
        {
            task = Task.DestroyAlliance,
        };
        public PotentialTask createWar = new PotentialTask()
        {
            task = Task.CreateWar,
        };
        public PotentialTask destroyWar = new PotentialTask()
        {
            task = Task.DestroyWar,
        };
        public PotentialTask socialise = new PotentialTask()
        {
            task = Task.Socialise,
        };
        public PotentialTask fishAtSea = new PotentialTask()
        {
            task = Task.FishAtSea,
        };
        public PotentialTask destroyFish = new PotentialTask()
        {
            task = Task.DestroyFish,
        };
        public PotentialTask feedFish = new PotentialTask()
        {
            task = Task.FeedFish,
        };
        public PotentialTask moveIsland = new PotentialTask()
        {
            task = Task.MoveIsland,
        };
        public PotentialTask buildMonument = new PotentialTask()
        {
            task = Task.BuildMonument,
        };
        public PotentialTask buildExpertise = new PotentialTask()
        {
            task = Task.BuildExpertise,
        };
        public PotentialTask doNothing = new PotentialTask()
        {
            task = Task.DoNothing,
        };
        public PotentialTask pickBerries = new PotentialTask()
        {
            task = Task.PickBerries,
        };
        public PotentialTask plantBerries = new PotentialTask()
        {
            task = Task.PlantBerries,
        };
        public PotentialTask destroyBerries = new PotentialTask()
        {
            task = Task.DestroyBerries,
        };
        public PotentialTask terraform = new PotentialTask()
        {
            task = Task.Terraform,
        };

        /// <summary>
        /// These tasks start with requiresTargets set. PotentialTask.Clear resets neither this flag
        /// nor task, so both survive every Clear.
        /// </summary>
        public PotentialTask huntFriendly = new PotentialTask()
        {
            task = Task.HuntFriendly,
            requiresTargets = true,
        };
        public PotentialTask huntDangerous = new PotentialTask()
        {
            task = Task.HuntDangerous,
            requiresTargets = true,
        };
        public PotentialTask destroyAnimals = new PotentialTask()
        {
            task = Task.DestroyAnimals,
            requiresTargets = true,
        };
        public PotentialTask feedFriendly = new PotentialTask()
        {
            task = Task.FeedFriendly,
            requiresTargets = true,
        };
        public PotentialTask feedDangerous = new PotentialTask()
        {
            task = Task.FeedDangerous,
            requiresTargets = true,
        };
        public PotentialTask eatFollower = new PotentialTask()
        {
            task = Task.EatFollower,
            requiresTargets = true,
        };
        public PotentialTask killFollower = new PotentialTask()
        {
            task = Task.KillFollower,
            requiresTargets = true,
        };
        public PotentialTask dontTradeProperty = new PotentialTask()
        {
            task = Task.DontTradeProperty,
            requiresTargets = true,
        };
        public PotentialTask scareOffAnimals = new PotentialTask()
        {
            task = Task.ScareOffAnimals,
            requiresTargets = true,
        };
        #endregion

        /// <summary>
        /// Queue-wide data kept apart from each task's own targetPriorities and affectedBy. These
        /// fields are public but not of type PotentialTask, so the constructor does not put them in
        /// allTasks.
        /// </summary>
        public Dictionary<Word, float> targetPriorities = new Dictionary<Word, float>();
        public HashSet<CommandmentFoundation> affectedBy = new HashSet<CommandmentFoundation>();

        public TaskQueue()
        {
            // GetFields with no flags returns only public fields, so a private PotentialTask field
            // would be missed. Field initializers have already run by now, so every value read
            // here is a live instance.
            FieldInfo[] fields = this.GetType().GetFields();
            allTasks = new List<PotentialTask>(fields.Length);
            for (int i = 0, imax = fields.Length; i < imax; i++)
            {
                FieldInfo fieldInfo = fields[i];
                // Exact type match, so a field declared with a subclass of PotentialTask would not
                // be collected.
                if (fieldInfo.FieldType == typeof(PotentialTask))
                {
                    // The list holds the same objects as the fields, not copies, so changes made
                    // through a field such as move show up in allTasks and in GetSortedList.
                    allTasks.Add((PotentialTask)fieldInfo.GetValue(this));
                }
            }
        }

        /// <summary>
        /// Resets each task's priorities, targets, reasons and veto, then the queue-wide targets
        /// and foundations. allTasks keeps its members.
        /// </summary>
        public void Clear()
        {
            foreach (var task in allTasks)
            {
                task.Clear();
            }
            targetPriorities.Clear();
            affectedBy.Clear();
        }

        /// <summary>
        /// Adds delta to the queue-wide score for target, starting from zero for a new word, so
        /// calls with 0.5 and 1 leave 1.5. The foundation set keeps each foundation once, however
        /// often it is passed.
        /// </summary>
        public void AddTargetPriority(Word target, float delta, CommandmentFoundation foundaton)
        {
            float priority;

            if (targetPriorities.TryGetValue(target, out priority))
            {
                targetPriorities[target] = priority + delta;
            }
            else
            {
                targetPriorities.Add(target, delta);
            }
            affectedBy.Add(foundaton);
        }

        // I don't want to disable irrelevant tasks.
        // E.g. Harvest might not be relevant right now, but it will be later.
        // If I disable irrelevant tasks, the Commandement 'Foodstorage -2, Harvesting -5'
        // Will give the task 'harvest' -3.
        // With adding, the task will have 'maybe we need food in the future'.
        public void AddResourcePriority(PotentialResources resource, CityProperties cProps, float priority, FollowerOrder.Reason reason)
        {
            // Adds priority, tallied under reason, to the tasks that produce the resource.
            // Compound resources call this method again for simpler ones. The recursion cannot
            // loop: Expertise leads to Prosperity or Production, Production to Metal and Wealth,
            // Wealth and Prosperity to Gems and Food, and none of these lead back. cProps is read
            // only in the Expertise case. None and Faith change nothing.
            WordDiscovery discovery = WordDiscovery.instance;
            switch (resource)
            {
                case PotentialResources.None:
                    // do nothing
                    break;
                // Example with priority 10: pickBerries, farm and fishAtSea each get +10 and
                // buildFarm gets +7. huntFriendly also gets +10, but only when Ostrich or Antelope
                // is discovered.
                case PotentialResources.Food:
                    // Foraging
                    pickBerries.AddPriority(priority, reason);
                    // Farming
                    farm.AddPriority(priority, reason);
                    // Fishing
                    fishAtSea.AddPriority(priority, reason);
                    // Farm building
                    buildFarm.AddPriority(priority * 0.7f, reason);
                    // Hunting Animals - only hunt if ostrich or antelope is discovered
                    bool hasOstrich = discovery.IsWordDiscovered(Word.Ostrich);
                    bool hasAntelope = discovery.IsWordDiscovered(Word.Antelope);
                    // With both animals known, AddSmallPrioToFriendlyAnimals gives 0.1 to every
                    // discovered friendly animal. With only one known, just that word gets 0.1.
                    // The priority on huntFriendly itself is the same in each case.
                    if (hasOstrich || hasAntelope)
                    {
                        huntFriendly.AddPriority(priority, reason);
                        // all animals or only a specific one?
                        if (hasOstrich && hasAntelope)
                        {
                            huntFriendly.AddSmallPrioToFriendlyAnimals();
                        }
                        else if (hasOstrich)
                        {
                            huntFriendly.AddTargetPriority(Word.Ostrich, 0.1f);
                        }
                        else if (hasAntelope)
                        {
                            huntFriendly.AddTargetPriority(Word.Antelope, 0.1f);
                        }
                    }
                    break;
                case PotentialResources.Metal:
                    // Metal does nothing until Metals is discovered. When Production recurses
                    // here, the same check has already passed.
                    if (discovery.IsWordDiscovered(Word.Metals))
                    {
                        mineMetal.AddPriority(priority, reason);
                        // Metal mine building
                        buildMetalMine.AddPriority(priority * 0.7f, reason);
                    }
                    break;
                case PotentialResources.Gems:
                    if (discovery.IsWordDiscovered(Word.Gems))
                    {
                        mineGem.AddPriority(priority, reason);
                        // Gem mine building
                        buildGemMine.AddPriority(priority * 0.7f, reason);
                    }
                    break;
                // Wealth always raises trade and passes the full priority on to Gems once Gems is
                // discovered. Priority 10 gives trade +10, mineGem +10 and buildGemMine +7.
                case PotentialResources.Wealth:
                    // Trade related actions
                    trade.AddPriority(priority, reason);

                    // If they know gems, it counts for wealth
                    if (discovery.IsWordDiscovered(Word.Gems))
                    {
                        AddResourcePriority(PotentialResources.Gems, cProps, priority, reason);
                    }
                    break;
                // Prosperity runs the whole Food case, hunting targets included, and with Gems
                // discovered also the Gems case, both at full priority.
                case PotentialResources.Prosperity:
                    // Prosperity is determined by food
                    AddResourcePriority(PotentialResources.Food, cProps, priority, reason);

                    // If they know gems, they count for prosperity as well
                    if (discovery.IsWordDiscovered(Word.Gems))
                    {
                        AddResourcePriority(PotentialResources.Gems, cProps, priority, reason);
                    }
                    break;
                // Production with priority 10 and both Metals and Gems discovered gives mineMetal
                // +10 and buildMetalMine +7, then through Wealth trade +10, mineGem +10 and
                // buildGemMine +7.
                case PotentialResources.Production:
                    // Production is determined by metal
                    if (discovery.IsWordDiscovered(Word.Metals))
                    {
                        AddResourcePriority(PotentialResources.Metal, cProps, priority, reason);
                    }
                    // Production counts for wealth as well
                    AddResourcePriority(PotentialResources.Wealth, cProps, priority, reason);
                    break;
                case PotentialResources.Expertise:
                    // Determine what has lower values and focus on that
                    float expertiseWeight = Values.follower.expertiseWillEffect;
                    // At most one fallback runs. Low prosperity takes precedence over low
                    // production, and neither runs when both are at or above 10% of their maximum.
                    // Example with expertiseWillEffect 0.5, priority 10 and prosperity 5 of 100:
                    // Prosperity runs with 5, giving farm +5 and buildFarm +3.5.
                    if (cProps.storage.GetProsperity() < cProps.storage.prosperityMax * 0.1f)
                    {
                        AddResourcePriority(PotentialResources.Prosperity, cProps, priority * expertiseWeight, reason);
                    }
                    else if (cProps.storage.GetProduction() < cProps.storage.productionMax * 0.1f)
                    {
                        AddResourcePriority(PotentialResources.Production, cProps, priority * expertiseWeight, reason);
                    }
                    // Both acquired expertises get the unweighted priority because
                    // AddPrioritiesForExpertise applies expertiseWillEffect itself. This happens
                    // whether or not a fallback above ran.
                    AddPrioritiesForExpertise(cProps.expertise.firstAcquiredExpertise, priority, reason);
                    AddPrioritiesForExpertise(cProps.expertise.secondAcquiredExpertise, priority, reason);
                    break;
                case PotentialResources.Faith:
                    break;
            }
        }

        public void AddPrioritiesForExpertise(ExpertiseType expertise, float priority, FollowerOrder.Reason reason)
        {
            // Raises an expertise's main tasks by priority times expertiseWillEffect and its
            // secondary tasks by 70% of that, so weight 2 and priority 10 give +20 and +14. Most
            // branches also need the matching word discovered. ReasonForWar tallies on createWar
            // are kept apart from its priority.
            WordDiscovery discovery = WordDiscovery.instance;
            var expertiseWeight = Values.follower.expertiseWillEffect;
            var expertiseWeightLow = Values.follower.expertiseWillEffect * 0.7f;
            switch (expertise)
            {
                case ExpertiseType.None:
                    // no expertise, do nothing
                    break;
                case ExpertiseType.Mining:
                    if (discovery.IsWordDiscovered(Word.Metals))
                    {
                        // mining related tasks ++
                        mineMetal.AddPriority(priority * expertiseWeight, reason);
                        // build mine H+
                        buildMetalMine.AddPriority(priority * expertiseWeightLow, reason);
                    }
                    if (discovery.IsWordDiscovered(Word.Gems))
                    {
                        // build mine ++
                        buildGemMine.AddPriority(priority * expertiseWeight, reason);
                        // mine H+
                        mineGem.AddPriority(priority * expertiseWeightLow, reason);
                    }
                    // Mining only adds a Resources reason for war at half priority. createWar's
                    // priority is not raised here.
                    if (discovery.IsWordDiscovered(Word.War))
                    {
                        // Wage war to gain resources
                        createWar.AddReasonForWar(ReasonForWar.Resources, priority * 0.5f);
                    }
                    break;
                case ExpertiseType.Warfare:
                    // break any alliance to wage war
                    if (discovery.IsWordDiscovered(Word.Alliance))
                    {
                        destroyAlliance.AddPriority(priority * expertiseWeight, reason);
                    }

                    // The task priority is weighted, but the Ambition reason gets the unweighted
                    // priority.
                    if (discovery.IsWordDiscovered(Word.War))
                    {
                        createWar.AddPriority(priority * expertiseWeight, reason);
                        // Side note: This gives ambitious (killer) leaders a new option to wage war without previous gripes
                        createWar.AddReasonForWar(ReasonForWar.Ambition, priority);
                    }
                    break;
                // buildFarm is raised with no discovery check; the two mines need their words
                // discovered.
                case ExpertiseType.Construction:
                    // More houses
                    buildFarm.AddPriority(priority * expertiseWeight, reason);
                    // Improve resource production
                    if (discovery.IsWordDiscovered(Word.Gems))
                    {
                        buildGemMine.AddPriority(priority * expertiseWeight, reason);
                    }
                    if (discovery.IsWordDiscovered(Word.Metals))
                    {
                        buildMetalMine.AddPriority(priority * expertiseWeight, reason);
                    }
                    break;
                // Granary has no discovery checks: farm gets the full weight and buildFarm the
                // lower one.
                case ExpertiseType.Granary:
                    // food related tasks ++
                    farm.AddPriority(priority * expertiseWeight, reason);
                    // farm tasks H+
                    buildFarm.AddPriority(priority * expertiseWeightLow, reason);
                    break;
                case ExpertiseType.Diplomacy:
                    // if war, then focus on ending it
                    if (discovery.IsWordDiscovered(Word.War))
                    {
                        destroyWar.AddPriority(priority * expertiseWeight, reason);
                    }
                    // focus on alliances
                    if (discovery.IsWordDiscovered(Word.Alliance))
                    {
                        // The BorderControl tally below is lowered by the full priority.
                        // GetHighestReasonForWar only picks a reason whose total is above zero, so
                        // a reason pushed below zero is never chosen by its loop.
                        createAlliance.AddPriority(priority * expertiseWeight, reason);
                        // Diplomacy leaders prefer peace and never lead to wars based on territory
                        createWar.AddReasonForWar(ReasonForWar.BorderControl, -priority);
                    }
                    break;
                case ExpertiseType.Trading:
                    // focus on trade
                    if (discovery.IsWordDiscovered(Word.Trade))
                    {
                        trade.AddPriority(priority * expertiseWeight, reason);
                    }
                    // if war, then focus on ending it
                    if (discovery.IsWordDiscovered(Word.War))
                    {
                        destroyWar.AddPriority(priority * expertiseWeight, reason);
                        // Trading both raises ending war and tallies Resources as a reason for war
                        // at the full, unweighted priority.
                        createWar.AddReasonForWar(ReasonForWar.Resources, priority);
                    }
                    break;
            }
        }

        /// <summary>
        /// Works on a copy, so removing vetoed tasks and sorting never shrink or reorder allTasks.
        /// Highest priority comes first: 3, 7 and -1 come out as 7, 3, -1, with negative tasks
        /// kept. List.Sort is not stable, so tasks with equal priority can come out in any order.
        /// Pass false to keep vetoed tasks.
        /// </summary>
        public List<PotentialTask> GetSortedList(bool removeVetoed = true)
        {
            var list = new List<PotentialTask>(allTasks);
            if (removeVetoed)
            {
                list.RemoveAll(isVetoed);
            }
            list.Sort(prioSort);
            return list;
        }

        /// <summary>
        /// Returns all affecting commandments of a follower and a specific action
        /// </summary>
        /// <param name="action">The action to test priorities for</param>
        /// <returns></returns>
        public List<CommandmentFoundation> GetCommandments(PotentialTask action)
        {
            // Queue-wide foundations come first, then the task's own. A foundation present in both
            // sets appears twice.
            var list = new List<CommandmentFoundation>(affectedBy.Count + action.affectedBy.Count);
            list.AddRange(affectedBy);
            list.AddRange(action.affectedBy);
            return list;
        }

        static bool IsVetoed(PotentialTask action)
        {
            return action.veto;
        }

        static int PrioSort(PotentialTask a, PotentialTask b)
        {
            // The arguments are swapped so the sort runs in descending order. A NaN priority
            // compares lowest and ends up last.
            return b.priority.CompareTo(a.priority);
        }

        /// <summary>
        /// Each delegate is created once and reused by every GetSortedList call.
        /// </summary>
        static Predicate<PotentialTask> isVetoed = IsVetoed;
        static Comparison<PotentialTask> prioSort = PrioSort;

    }
}
