using UnityEngine;
using System;
using System.Collections;                     // Support for the IEnumerator interface
using System.Collections.Generic;             // Support for generics
using ProtoBuf;
using Skynet.Actions;

namespace Skynet
{
    /// <summary>
    /// Describes an action a follower is going to do (e.g. gathering stone.)
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(BuildCity))]
    [ProtoInclude(11, typeof(BuildFarm))]
    [ProtoInclude(12, typeof(BuildMine))]
    [ProtoInclude(13, typeof(DestroyFish))]
    [ProtoInclude(14, typeof(DestroyFishInSchool))]
    [ProtoInclude(15, typeof(EatFollower))]
    [ProtoInclude(16, typeof(Actions.Farm))]
    [ProtoInclude(17, typeof(FeedAnimal))]
    [ProtoInclude(18, typeof(FeedFish))]
    [ProtoInclude(19, typeof(FishAtSea))]
    [ProtoInclude(20, typeof(FollowerDecide))]
    [ProtoInclude(21, typeof(FollowerHunt))]
    [ProtoInclude(22, typeof(FollowerKillAnimal))]
    [ProtoInclude(23, typeof(GatherWater))]
    [ProtoInclude(24, typeof(KillFollower))]
    [ProtoInclude(25, typeof(Actions.Mine))]
    [ProtoInclude(26, typeof(Move))]
    [ProtoInclude(27, typeof(MoveChildren))]
    [ProtoInclude(28, typeof(Rest))]
    [ProtoInclude(29, typeof(Rite))]
    [ProtoInclude(30, typeof(SocialiseRite))]
	[ProtoInclude(31, typeof(SpawnSocialisePartner))]
    [ProtoInclude(32, typeof(SwitchHut))]
    [ProtoInclude(33, typeof(Terraform))]
    [ProtoInclude(35, typeof(ProgressBuildProject))]
    [ProtoInclude(36, typeof(ErectMonument))]
    [ProtoInclude(37, typeof(PickBerries))]
    [ProtoInclude(38, typeof(PlantBerries))]
    [ProtoInclude(39, typeof(DestroyBerries))]
    [ProtoInclude(40, typeof(ScareAnimal))]
    public abstract class FollowerAction : Action
    {
        /// <summary>
        /// Gets the follower that is executing the action.
        /// </summary>
        protected Follower follower;

        /// <summary>
        /// Type is the key for the per-type time and stamina values below.
        /// </summary>
        public abstract FollowerActionType Type { get; }

        /// <summary>
        /// The cast throws if the agent is not a FollowerAgent, and it returns null after Clear.
        /// </summary>
        public FollowerAgent FollowerAgent { get { return (FollowerAgent)this.agent; } }

        /// <summary>
        /// Gets the amount of time units the action takes (prior to initialization).
        /// </summary>
        public virtual int TimeUnitsRequired { get { return Values.follower.FollowerActionTimeUnits(Type); } }

        /// <summary>
        /// Gets the total modification to stamina this action will take.
        /// </summary>
        public virtual float TotalStaminaModification { get { return Values.follower.FollowerActionStaminaModification(Type); } }

        /// <summary>
        /// Gets the amount the follower's stamina is modified for each time unit performed.
        /// </summary>
        public float StaminaModificationPerTimeUnit { get { return TotalStaminaModification / TimeUnitsRequired; } }

        public override void OnDeserialized(Order order, Agent agent)
        {
            // Unlike the Init path, a walkable that is not a Follower throws here instead of being
            // logged.
            follower = (Follower)agent.Walkable;

            base.OnDeserialized(order, agent);
        }

        /// <summary>
        /// Init the action for this follower, set hasBegun to be true
        /// </summary>
        public override Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Store follower
            try{
                follower = (Follower)agent.Walkable;
            }catch(Exception ex){
                // After a failed cast, follower keeps its previous value (null after Clear) and
                // Init still runs.
                Debug.LogError(String.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type Follower", this.GetType(), ex.Message, agent.gameObject), agent.gameObject);
            }


            // Time units are reset to the type's requirement on every Init, before base.Init, so
            // even a skipped action gets them.
            SetTimeUnits(TimeUnitsRequired);

            // Begin
            return base.Init(lastStatus, order, agent);
        }

        // Return true if update done
        protected override bool UpdateTimeUnits()
        {
            if (TimeUnits > 0)
            {
                ModifyTimeUnits(-1);

                // Each unit applies total / required, so the full run applies the whole
                // modification, e.g. -10 over 5 units gives -2 per unit. With zero required units
                // the float division gives infinity or NaN rather than throwing.
                FollowerAgent.ModifyCurrentStamina(StaminaModificationPerTimeUnit);
            }

            // Stamina changes only while a unit is consumed. At zero, nothing more is applied.
            return TimeUnits > 0;
        }

        /// <summary>
        /// Clears the follower so it can be reused later.
        /// </summary>
        public override void Clear()
        {
            // The subclass field is reset before base.Clear runs OnClear.
            follower = null;
            base.Clear();
        }
     
    }
}
