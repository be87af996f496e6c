using UnityEngine;
using System;
using System.Collections;                     // Support for the IEnumerator interface
using System.Collections.Generic;             // Support for generics
using ProtoBuf;
using Skynet.Actions;

namespace Skynet
{
    /// <summary>
    /// Describes an action an animal is going to do.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(AnimalHuntAnimal))]
    [ProtoInclude(11, typeof(AnimalHuntFollower))]
    [ProtoInclude(12, typeof(AnimalKillAnimal))]
    [ProtoInclude(13, typeof(AnimalKillFollower))]
    [ProtoInclude(14, typeof(AnimalRest))]
    [ProtoInclude(15, typeof(EatVegetation))]
    [ProtoInclude(16, typeof(GeneralAnimalDecide))]
    [ProtoInclude(17, typeof(InterruptMatePartner))]
    [ProtoInclude(18, typeof(Mate))]
    public abstract class AnimalAction : Action
    {
        /// <summary>
        /// Gets the animal that is executing the action.
        /// </summary>
        protected Animal animal;

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);
            // base runs first so order, agent and release are restored. Here the cast is not
            // caught, so a walkable that is not an Animal throws.
            animal = (Animal)agent.Walkable;
        }

        /// <summary>
        /// Init the action for this animal, set hasBegun to be true
        /// </summary>
        public override Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Store animal
            try{
                // A failed cast is only logged. animal keeps its previous value (null after Clear)
                // and Init still continues.
                animal = (Animal)agent.Walkable;
            }catch(Exception ex){
                Debug.LogError(String.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type Animal", this.GetType(), ex.Message, agent.gameObject), agent.gameObject);
            }
            // Begin
            return base.Init(lastStatus, order, agent);
        }

        /// <summary>
        /// Clears the animal so it can be reused later.
        /// </summary>
        public override void Clear()
        {
            // The subclass field is reset before base.Clear, which then calls OnClear.
            animal = null;
            base.Clear();
        }
    }
}
