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
    [ProtoInclude(10, typeof(Actions.DestroyFarm))]
    [ProtoInclude(11, typeof(Actions.DestroyMine))]
    [ProtoInclude(12, typeof(Actions.TravelAtSea))]
    public abstract class GeneralFollowerAction : Action
    {
        /// <summary>
        /// Gets the follower that is executing the action.
        /// </summary>
        protected IFollower follower;

        public override void OnDeserialized(Order order, Agent agent)
        {
            // Unlike Init, a walkable that does not implement IFollower throws here instead of
            // being logged.
            follower = (IFollower)agent.Walkable;

            base.OnDeserialized(order, agent);
        }

        /// <summary>
        /// Init the action for this follower, set hasBegun to be true
        /// </summary>
        public override Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Store follower
            try{
                // After a failed cast, follower keeps its previous value (null after Clear) and
                // Init still runs.
                follower = (IFollower)agent.Walkable;
            }catch(Exception ex){
                Debug.LogError(String.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type IFollower", this.GetType(), ex.Message, agent.gameObject), agent.gameObject);
            }
            
            // Begin
            return base.Init(lastStatus, order, agent);
        }

        /// <summary>
        /// Clears the follower so it can be reused later.
        /// </summary>
        public override void Clear()
        {
            // Cleared first, then base.Clear resets order and agent and calls OnClear.
            follower = null;
            base.Clear();
        }
    }
}
