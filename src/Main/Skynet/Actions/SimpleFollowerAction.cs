using UnityEngine;
using System;
using System.Collections;                     // Support for the IEnumerator interface
using System.Collections.Generic;             // Support for generics
using ProtoBuf;
using Skynet.Actions;

namespace Skynet
{
    /// <summary>
    /// Describes an action a simple follower is going to do.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(Diplomat))]
    [ProtoInclude(11, typeof(Distribute))]
    [ProtoInclude(12, typeof(Priest))]
    [ProtoInclude(13, typeof(Trader))]
    [ProtoInclude(14, typeof(TradeRouteCompleted))]
    [ProtoInclude(15, typeof(Warrior))]
    public abstract class SimpleFollowerAction : Action
    {
        /// <summary>
        /// Gets the follower that is executing the action.
        /// </summary>
        protected SimpleFollower simpleFollower;

        public override void OnDeserialized(Order order, Agent agent)
        {
            // Unlike Init, a walkable that is not a SimpleFollower throws here instead of being
            // logged.
            simpleFollower = (SimpleFollower)agent.Walkable;

            base.OnDeserialized(order, agent);
        }

        /// <summary>
        /// Init the action for this follower, set hasBegun to be true
        /// </summary>
        public override Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Store follower
            try{
                simpleFollower = (SimpleFollower)agent.Walkable;
            }catch(Exception ex){
                // After a failed cast, simpleFollower keeps its previous value (null after Clear)
                // and Init still runs.
                Debug.LogError(String.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type SimpleFollower", this.GetType(), ex.Message, agent.gameObject), agent.gameObject);
            }
            
            // Begin
            return base.Init(lastStatus, order, agent);
        }

        /// <summary>
        /// Clears the follower so it can be reused later.
        /// </summary>
        public override void Clear()
        {
            // Cleared before base.Clear resets order and agent and calls OnClear.
            simpleFollower = null;
            base.Clear();
        }
    }
}
