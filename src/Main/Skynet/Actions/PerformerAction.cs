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
    [ProtoInclude(10, typeof(Actions.Die))]
    public abstract class PerformerAction : Action
    {
        /// <summary>
        /// Gets the performer that is performing the action.
        /// </summary>
        protected IActionPerformer performer;

        public override void OnDeserialized(Order order, Agent agent)
        {
            performer = (IActionPerformer)agent.Walkable;

            base.OnDeserialized(order, agent);
        }

        /// <summary>
        /// The performer comes from agent.ActionPerformer with no cast, so nothing here can fail a
        /// type check.
        /// </summary>
        public override Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Store performer
            performer = agent.ActionPerformer;

            
            // Begin
            return base.Init(lastStatus, order, agent);
        }

        // Return true if update done
        protected override bool UpdateTimeUnits()
        {
            if (TimeUnits > 0)
            {
                ModifyTimeUnits(-1);
            }

            bool hasTimeUnits = (TimeUnits > 0);
            return base.UpdateTimeUnits() && hasTimeUnits;
        }

        /// <summary>
        /// Clears the performer so it can be reused later.
        /// </summary>
        public override void Clear()
        {
            // Cleared before base.Clear, so the pooled action holds no performer.
            performer = null;
            base.Clear();
        }

        protected bool PerformerIsFollower
        {
            // Exact type comparison: a subclass of Follower gives false, and a null performer
            // throws.
            get { return performer.GetType() == typeof(Follower); }
        }

        protected bool PerformerIsSimpleFollower
        {
            // Also an exact match, so only SimpleFollower itself counts.
            get { return performer.GetType() == typeof(SimpleFollower); }
        }
    }
}
