using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Skynet
{
    /// Used by skynet simulator to make measurement of actions consistent. Measured in game time units.
    /// Can be used by actions to make the amount of time taken by an action consistent with otherw that skynet
    /// assumes for performing the same action.
    public static class TimeUnitCosts
    {
        private const int PATH_COST_PER_POINT = 1;

        public static int GetCostForPath(ICollection<Point> path)
        {
            // One time unit per path point, e.g. a 5-point path costs 5.
            return path.Count; //not using const rate to allow for paths that factor in terrain
        }

        public static int GetCostForDistance(int distance)
        {
            // Distance maps one-to-one to time units.
            return distance; //no difference right now because the game doesn't symbolically track distance in a thorough manner.
        }
    }
}
