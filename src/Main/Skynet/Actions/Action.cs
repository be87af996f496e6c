using UnityEngine;
using System;
using System.ComponentModel;

using System.Runtime.Serialization;
using System.Reflection;
using Smooth.Pools;
using ProtoBuf;

namespace Skynet
{
	// Base class for all actions
    [ProtoContract]
    [ProtoInclude(10, typeof(AnimalAction))]
    [ProtoInclude(11, typeof(FollowerAction))]
    [ProtoInclude(12, typeof(GeneralFollowerAction))]
    [ProtoInclude(13, typeof(PerformerAction))]
    [ProtoInclude(14, typeof(SimpleFollowerAction))]
    [ProtoInclude(15, typeof(WalkableAction))]
    [ProtoInclude(16, typeof(Actions.CreateNewFollower))]
    [ProtoInclude(17, typeof(Actions.DestroySelf))]
    [ProtoInclude(18, typeof(Actions.DestroyTarget))]
    [ProtoInclude(19, typeof(Actions.ResetSemaphore))]
    [ProtoInclude(20, typeof(Actions.SignalSemaphore))]
    [ProtoInclude(21, typeof(Actions.WaitForever))]
    public abstract class Action
    {
        // Usefull enum to communicate with agents
        public enum Status
        {
            Success,
            Failure,
            Running
        }

        // If true, the action will be skiped if the previous status is a failure,
        // true by default
        [ProtoMember(1)]
        public bool skipIfFailure;

        // Action has begun
        [ProtoMember(3)]
        protected bool hasBegun;
        
        /// <summary>
        /// Protobuf member numbers 1, 3 and 5 and the ProtoInclude tags make up the save format.
        /// Renumbering or reusing one makes existing saves unreadable.
        /// </summary>
        [ProtoMember(5)]
        [DefaultValue(1f)]
        private int timeUnits;

        // Order containing the action
        protected Order order;

        // Agent assigned to this action
        protected Agent agent;

        public int TimeUnits{
            get{return timeUnits;}
        }

        
        /// <summary>
        /// There is one pool per concrete action type, and the pool resets its actions with Clear.
        /// </summary>
        private static class PoolHolder<T> where T:Action, new(){
            public static Pool<T> pool = new Pool<T>(Memory.New<T>, (T action)=>{action.Clear();});
            public static void Release(Action action){
                pool.Release((T)action);
            }
            /// <summary>
            /// The release delegate is cached statically, so Create and OnDeserialized hand out the
            /// same instance without allocating.
            /// </summary>
            public static System.Action<Action> release = Release;
        }
        /// <summary>
        /// This is null for actions not obtained through Create. Destroy then only clears them.
        /// </summary>
        private System.Action<Action> release;

        /// <summary>
        /// Use this to create actions properly.  This will ensure that the action is released back to the
        /// pool when destroyed.
        /// </summary>
        public static T Create<T>() where T:Action, new(){
            // Binding release to T's pool lets Destroy return the action to the pool it came from.
            T action = PoolHolder<T>.pool.Borrow();
            action.release = PoolHolder<T>.release;
            return action;
        }
        
        /// <summary>
        /// Clears the action so it can be used in the pool.
        /// </summary>
        public virtual void Clear()
        {
            order = null;
            agent = null;
            OnClear();
        }

        /// <summary>
        /// Clears any subclass-specific fields so it can be reused later.
        /// </summary>
        public abstract void OnClear();

        public abstract ITarget GetTarget();

        /// <summary>
        /// Used to reset necessary fields not set through the normal Init() function.
        /// </summary>
        public virtual void OnDeserialized(Order order, Agent agent)
        {
            this.order = order;
            this.agent = agent;
            // Loaded actions did not come from Create, so the release delegate is found by
            // reflection on PoolHolder of the runtime type. That type needs a public parameterless
            // constructor, or MakeGenericType throws.
            release = (System.Action<Action>)(typeof(PoolHolder<>).MakeGenericType(GetType()).GetField("release", BindingFlags.Static|BindingFlags.Public).GetValue(null));
        }

        /// <summary>
        /// Destroys this action.  Calls Release();
        /// </summary>
        public void Destroy(){
            if(release != null){
                release(this);
            }else{
                Clear();
            }
        }
        
        /// <summary>
        /// Init the action for this agent, set hasBegun to true, it's your responsbility to call it back
        /// </summary>
        /// <param name='lastStatus'>
        /// The status of the previous actions in the order if some
        /// </param>
        /// <param name='order'>
        /// The order containing thre action
        /// </param>
        /// <param name='agent'>
        /// The agent containing the order
        /// </param>
        public virtual Action.Status Init(Action.Status lastStatus, Order order, Agent agent)
        {
            // Skip if necessary
            if(skipIfFailure && lastStatus == Status.Failure)
            {
                // A skipped action never stores order or agent and never sets hasBegun, so Deinit
                // will not call End for it. Returning Failure also skips any following
                // skipIfFailure actions.
                Skip();
                return Status.Failure;
            }

            // Store informations
            this.order = order;
            this.agent = agent;
            // hasBegun set here is what makes Deinit call End.
            hasBegun = true;

            // Begin
            return Begin();
        }


        /// <summary>
        /// Deinitialize the action, call only if the action has begun
        /// </summary>
        public void Deinit()
        {
            // Usefull for some cases, for example if we need to cancel all the remaining actions 
            if(hasBegun)
            {
                // End
                End();
            }

            // End
            hasBegun = false;
        }

        /// <summary>
        /// Begin the action
        /// </summary>
        protected virtual Status Begin()
        {
            return Status.Running;
        }

        /// <summary>
        /// Skip the action (couldn't be executed)
        /// </summary>
        public void Skip()
        {
            OnSkipped();
        }

        protected virtual void OnSkipped(){}

        /// <summary>
        /// End the action when finishing, you can call
        /// it back if forcing the termination of the action
        /// before it was terminated
        /// </summary>
        protected virtual void End()
        {
        }

        /// <summary>
        /// Update the action, you need to call it back when running
        /// </summary>
        public virtual Action.Status Update()
        {
            // By default an action succeeds on its first update.
            return Status.Success;
        }

        protected virtual bool UpdateTimeUnits(){
            // Decrements stop at zero. The result is true while units remain, e.g. 3 becomes 2 and
            // returns true, 1 becomes 0 and returns false.
            if(timeUnits > 0){
                ModifyTimeUnits(-1);
            }
            return timeUnits > 0;
        }

        public void ModifyTimeUnits(int value){
            // Clamped, so a large negative change ends at zero rather than below.
            this.timeUnits = Mathf.Max(0, timeUnits + value);
        }

        public void SetTimeUnits(int value){
            timeUnits = Mathf.Max(0, value);
        }

        public virtual object GetTargetObject(){
            return null;
        }

        public override string ToString()
        {
            // The target is appended when there is one, e.g. "WalkToTarget - " followed by the
            // target's text.
            object o = GetTargetObject();
            if(o != null){
                return GetType().Name+" - "+o.ToString();
            }else{
                return GetType().Name;
            }
        }
    }
}
