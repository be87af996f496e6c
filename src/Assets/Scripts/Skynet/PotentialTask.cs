using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skynet
{
    /// <summary>
    /// This is what will decides a followers actions.
    /// Additionally it can hold targets, which are words and associated priorities
    /// Each follower has an array that and each entry represent tasks and priorities
    /// and it is sorted by priority.
    /// 
    /// E.g. this the actions array for a hungry Pioneer
    /// Forage      6+1   attributes and pioneer autonomy
    /// Reproduce   0   
    /// Move        0   
    /// MineMetal   0   
    /// Build       0   
    /// Destroy     0   
    /// Trade       0   
    /// CreateWar   0      
    /// 
    /// It then finds out which action has the highest priority, in this case
    /// Forage. After this it takes the action and tries to execute it, in this
    /// case foraging. It looks for the closest food sources and moves the worker
    /// to the closest food source. When it reaches the food source with the forage
    /// action, it grabs the food until it is full.
    /// While buildings etc are very static, some are not (e.g. Wolf).
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{task} ({priority}, {veto})")]
    public class PotentialTask
    {
        public Task task;
        /// <summary>
        /// Set once in the TaskQueue initializers; Clear leaves it alone and CopyValuesFromOther
        /// does not copy it.
        /// </summary>
        public bool requiresTargets;
        /// <summary>
        /// The total priority of this potential task
        /// </summary>
        public float priority;
        /// <summary>
        /// The priority of the commandments alone
        /// </summary>
        public float priorityByCommandment;
        /// <summary>
        /// Which targets (e.g. 'Fox') and how much priority for each
        /// </summary>
        public Dictionary<Word, float> targetPriorities = new Dictionary<Word, float>();
        /// <summary>
        /// Keeps a reference of all Commandment foundations that affected this potential task
        /// </summary>
        public HashSet<CommandmentFoundation> affectedBy = Memory.New<HashSet<CommandmentFoundation>>();
        /// <summary>
        /// Summed weights per reason for the current planning pass; Clear empties both.
        /// </summary>
        private Dictionary<ReasonForWar, float> reasonsForWar = new Dictionary<ReasonForWar, float>();
        private Dictionary<FollowerOrder.Reason, float> reasons = new Dictionary<FollowerOrder.Reason, float>();

        /// <summary>
        /// Returns true if one of the targets has a priority above zero for this task
        /// </summary>
        /// <returns></returns>
        public bool AnyTargetPriorityAboveZero
        {
            get
            {
                // Zero and negative weights do not count, so a target only ever pushed downwards
                // leaves this false.
                foreach (var target in targetPriorities)
                {
                    if (target.Value > 0f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool veto;

        /// <summary>
        /// Resets everything a planning pass accumulates but keeps task and requiresTargets, so the
        /// instance is reused.
        /// </summary>
        public void Clear()
        {
            targetPriorities.Clear();
            affectedBy.Clear();
            priority = 0f;
            priorityByCommandment = 0f;
            veto = false;
            reasonsForWar.Clear();
            reasons.Clear();
        }

        public void AddReasonForWar(ReasonForWar reason, float priority)
        {
            // Repeated reasons accumulate; negative weights can push a reason below zero.
            if (reasonsForWar.ContainsKey(reason))
            {
                reasonsForWar[reason] += priority;
            }
            else
            {
                reasonsForWar.Add(reason, priority);
            }
        }

        public ReasonForWar GetHighestReasonForWar()
        {
            // With no recorded reasons the default is Hate.
            if (reasonsForWar.Count == 0) return ReasonForWar.Hate;
            // Count is the "none yet" sentinel. A reason wins only with a sum above zero and above
            // the current best, so ties keep the lower enum value, and if every sum is zero or
            // negative, Count itself is returned.
            var highest = ReasonForWar.Count;
            for (int i = 0; i < (int)ReasonForWar.Count; i++)
            {
                if (reasonsForWar.ContainsKey((ReasonForWar)i))
                {
                    if (reasonsForWar[(ReasonForWar)i] > (reasonsForWar.ContainsKey(highest) ? reasonsForWar[highest] : 0f))
                    {
                        highest = (ReasonForWar)i;
                    }
                }
            }
            return highest;
        }

        /// <summary>
        /// Total priority takes the signed delta, the reason tally its absolute value, so a -3
        /// commandment still adds 3 to the Commandment reason.
        /// </summary>
        public void AddPriority(float delta, FollowerOrder.Reason reason)
        {
            priority += delta;
            if (reason == FollowerOrder.Reason.Commandment)
            {
                priorityByCommandment += delta;
            }
            AddReason(reason, Mathf.Abs(delta));
        }

        public void AddPriority(float delta, CommandmentFoundation foundation)
        {
            AddPriority(delta, FollowerOrder.Reason.Commandment);
            // affectedBy is a set, so a foundation is recorded once however often it applies.
            affectedBy.Add(foundation);
        }

        /// <summary>
        /// Adds to an existing target's weight or starts it at delta.
        /// </summary>
        public void AddTargetPriority(Word target, float delta, CommandmentFoundation foundation)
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
            affectedBy.Add(foundation);
        }

        /// <summary>
        /// Same as above but records no foundation.
        /// </summary>
        public void AddTargetPriority(Word target, float delta)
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
        }

        public float GetTargetPriority(Word target)
        {
            if (targetPriorities.ContainsKey(target))
            {
                return targetPriorities[target];
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Each discovered friendly animal gets the same 0.1 weight, so none ranks above another.
        /// </summary>
        public void AddSmallPrioToFriendlyAnimals()
        {
            WordDiscovery discovery = WordDiscovery.instance;
            foreach (var animal in WordHelper.FriendlyAnimals)
            {
                if (discovery.IsWordDiscovered(animal))
                {
                    AddTargetPriority(animal, 0.1f);
                }
            }
        }

        public void AddSmallPrioToDangerousAnimals()
        {
            WordDiscovery discovery = WordDiscovery.instance;
            foreach (var animal in WordHelper.DangerousAnimals)
            {
                if (discovery.IsWordDiscovered(animal))
                {
                    AddTargetPriority(animal, 0.1f);
                }
            }
        }

        public void AddSmallPrioToAllAnimals()
        {
            AddSmallPrioToFriendlyAnimals();
            AddSmallPrioToDangerousAnimals();
        }

        public void AddSmallPrioToAllFollowerAges()
        {
            WordDiscovery discovery = WordDiscovery.instance;
            foreach (var followerAge in WordHelper.FollowerAges)
            {
                if (discovery.IsWordDiscovered(followerAge))
                {
                    AddTargetPriority(followerAge, 0.1f);
                }
            }
        }

        public void AddSmallPrioToStandardBiomes()
        {
            WordDiscovery discovery = WordDiscovery.instance;
            foreach (var biome in WordHelper.StandardBiomes)
            {
                if (discovery.IsWordDiscovered(biome))
                {
                    AddTargetPriority(biome, 0.1f);
                }
            }
        }

        private void AddReason(FollowerOrder.Reason reason, float priority)
        {
            if (reasons.ContainsKey(reason))
            {
                reasons[reason] += priority;
            }
            else
            {
                reasons.Add(reason, priority);
            }
        }

        public FollowerOrder.Reason GetHighestReason()
        {
            // Same rules as GetHighestReasonForWar: Default when empty, Count when no sum is
            // positive.
            if (reasons.Count == 0) return FollowerOrder.Reason.Default;
            var highest = FollowerOrder.Reason.Count;
            for (int i = 0; i < (int)FollowerOrder.Reason.Count; i++)
            {
                if (reasons.ContainsKey((FollowerOrder.Reason)i))
                {
                    if (reasons[(FollowerOrder.Reason)i] > (reasons.ContainsKey(highest) ? reasons[highest] : 0f))
                    {
                        highest = (FollowerOrder.Reason)i;
                    }
                }
            }
            return highest;
        }
    }
}
