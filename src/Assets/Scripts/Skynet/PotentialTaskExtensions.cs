/*
 * Overwrites the receiver's task, priority, veto and commandment priority with another
 * PotentialTask's values. requiresTargets, affectedBy and the reason tallies are left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Skynet
{
    public static class PotentialTaskExtensions
    {
        public static void CopyValuesFromOther(this PotentialTask source, PotentialTask other)
        {
            source.priority = other.priority;
            source.task = other.task;
            source.veto = other.veto;
            source.priorityByCommandment = other.priorityByCommandment;
            // A new dictionary means later target changes on either task do not show up in the
            // other.
            Dictionary<Word, float> newDict = new Dictionary<Word, float>(other.targetPriorities);
            source.targetPriorities = newDict;
        }
    }
}
