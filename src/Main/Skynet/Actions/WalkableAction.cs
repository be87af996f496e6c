using UnityEngine;
using System;
using System.Collections;                     // Support for the IEnumerator interface
using System.Collections.Generic;             // Support for generics
using ProtoBuf;

namespace Skynet
{
    /// <summary>
    /// Describes an action a follower or simple follower is going to do (e.g. gathering stone.)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(Actions.FollowTarget))]
    [ProtoInclude(11, typeof(Actions.WalkToTarget))]
    [ProtoInclude(12, typeof(Actions.WaitForSemaphore))]
    [ProtoInclude(13, typeof(Actions.Wait))]
    public abstract class WalkableAction : Action
    {
        /// <summary>
        /// Gets the follower that is executing the action.
        /// </summary>
        protected IWalkable walkable;

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);
            // Set after base.OnDeserialized, with no cast, so any walkable is accepted.
            walkable = agent.Walkable;
        }

        /// <summary>
        /// Init the action for this agent, set hasBegun to be true
        /// </summary>
        public override Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Store walkable
            walkable = agent.Walkable;

            // Begin
            return base.Init(lastStatus, order, agent);
        }

        /// <summary>
        /// Clears the walkable so it can be reused later.
        /// </summary>
        public override void Clear()
        {
            // Cleared before base.Clear, so the pooled action holds no walkable.
            walkable = null;
            base.Clear();
        }

        protected bool WalkableIsFollower
        {
            // Exact type comparison: subclasses of Follower give false, and a null walkable
            // throws.
            get { return walkable.GetType() == typeof(Follower); }
        }

        protected bool WalkableIsSimpleFollower
        {
            // Also an exact match, so only SimpleFollower itself counts.
            get { return walkable.GetType() == typeof(SimpleFollower); }
        }
    }
}
