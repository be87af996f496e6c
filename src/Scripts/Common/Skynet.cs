/*
 * Groups claimable objects and builds pooled orders that bundle actions with a claim.
 * MultiClaimable forwards its claimed flag to each child it holds, so one claim can mark several
 * targets. Order and FollowerOrder are borrowed through Create and returned through Destroy, which
 * first destroys each action; the pool's reset delegate wipes type, claim and actions. After
 * protobuf deserialization, OnDeserialized hands the owning agent to each action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ProtoBuf;
using Smooth.Pools;
using Skynet;

/// <summary>
/// IgnoreListHandling stops protobuf-net from treating this IEnumerable as a plain list, so both
/// members are written. AsReferenceDefault keeps shared instances shared.
/// </summary>
[ProtoContract(AsReferenceDefault = true, IgnoreListHandling = true)]
public class MultiClaimable : IClaimable, IEnumerable
{
	[ProtoMember(1, AsReference = true)]
	List<IClaimable> claimables;
	
	[ProtoMember(2)]
	bool _isClaimed;
	
	public MultiClaimable ()
	{
		claimables = Memory.New<List<IClaimable>>();
	}

	public MultiClaimable (int capacity)
	{
		claimables = Memory.NewList<IClaimable>(capacity);
	}

	public bool isClaimed
	{
		get
		{
			return _isClaimed;
		}
		// Setting the flag pushes it to every current child. Children added later keep their own
		// flag until it is set again.
		set
		{
			_isClaimed = value;

			for (int i = 0, count = claimables.Count; i < count; i++)
			{
				claimables[i].isClaimed = value;
			}
		}
	}
	
	public MultiClaimable Add (IClaimable claimable)
	{
		claimables.Add(claimable);
		return this;
	}

	public MultiClaimable Add<T> (ICollection<T> collection)
		where T : IClaimable
	{
		claimables.Reserve(collection.Count);

		foreach (T item in collection)
		{
			Add(item);
		}
		return this;
	}
	
	/// <summary>
	/// Resets only the group's own flag; children that were claimed through it keep theirs.
	/// </summary>
	public void Clear ()
	{
		claimables.Clear();

		_isClaimed = false;
	}

	public IEnumerator GetEnumerator ()
	{
		return claimables.GetEnumerator();
	}
}

namespace Skynet
{
	/// <summary>
	/// Subtype tag 10 lets FollowerOrder fields travel through a reference typed as Order.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(10, typeof(FollowerOrder))]
	public class Order
	{
		[ProtoMember(4, AsReference = true)]
		public List<Action> actions = Memory.New<List<Action>>();
		[ProtoMember(2)]
		public IClaimable claim;
		[ProtoMember(5)]
		public Task actionType;

		public static Order Create ()
		{
			return pool.Borrow();
		}
		
		public virtual void Destroy ()
		{
			for (int i = 0, count = actions.Count; i < count; i++)
			{
				actions[i].Destroy();
			}

			pool.Release(this);
		}

		/// <summary>
		/// Static, so all Orders share one pool. The reset delegate returns an order to Unassigned
		/// with no claim and no actions.
		/// </summary>
		static Pool<Order> pool = new Pool<Order>(Memory.New<Order>, order => order.SetAndClear(Task.Unassigned, null));

		[ProtoBeforeSerialization]
		void OnSerialize ()
		{
			if (claim == null)
			{
				claim = null;
			}
		}

		/// <summary>
		/// A failing action is logged and skipped, so the remaining actions still receive the
		/// agent.
		/// </summary>
		public void OnDeserialized (Agent agent)
		{
			foreach (Action action in actions)
			{
				try
				{
					action.OnDeserialized(this, agent);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}
		
		public Order SetAndClear (Task actionType = Task.Unassigned, IClaimable claim = null)
		{
			this.actionType = actionType;
			this.claim = claim;
			actions.Clear();

			return this;
		}

		public Order AddAction (Action action)
		{
			actions.Add(action);
			return this;
		}
		
		public override string ToString ()
		{
			return string.Format("Order {{ actionType: {0}, actions: {1} }}", actionType, actions.Count);
		}
	}

	[ProtoContract]
	public class FollowerOrder : Order
	{
		public enum Reason
		{
			Default,
			SafetyCrave,
			OffspringCrave,
			FoodCrave,
			FoodStarve,
			SurplusCrave,
			EsteemCrave,
			SocialCrave,
			Tired,
			Commandment,
			Antigod,
			Survival,
			Count
		}
		
		[ProtoMember(1, AsReference = true)]
		public List<CommandmentFoundation> affectedBy;
		[ProtoMember(2)]
		public FollowerModel model;
		[ProtoMember(3)]
		public Reason reason;

		/// <summary>
		/// Counts only actions whose immediate base type is FollowerAction, plus walks of exact
		/// type WalkToTarget, then negates the sum. For example, an action total of -3 plus a
		/// 4-tile walk at -0.5 per tile gives -(-3 + -2) = 5.
		/// </summary>
		public float StaminaCost
		{
			get
			{
				// Action Stamina Cost
				float actionModification = actions.Where(a => a.GetType().BaseType == typeof(FollowerAction)).Cast<FollowerAction>().Sum(a => a.TotalStaminaModification);

				// Walking stamina cost
				float walkingModification = actions.Where(a => a.GetType() == typeof(Actions.WalkToTarget)).Cast<Actions.WalkToTarget>().Sum(a => a.PathLength * Values.follower.staminaModificationPerWalkedTile);

				return -(actionModification + walkingModification);
			}
		}

		/// <summary>
		/// Hides Order.Create, so the borrow comes from the FollowerOrder pool rather than the base
		/// one.
		/// </summary>
		public static new FollowerOrder Create ()
		{
			return pool.Borrow();
		}

		/// <summary>
		/// Must release into the FollowerOrder pool; the base Destroy would hand the object to the
		/// Order pool.
		/// </summary>
		public override void Destroy ()
		{
			for (int i = 0, count = actions.Count; i < count; i++)
			{
				actions[i].Destroy();
			}

			pool.Release(this);
		}

		public new FollowerOrder AddAction (Action action)
		{
			base.AddAction(action);
			return this;
		}
		
		public FollowerOrder SetAndClear (Task actionType = Task.Unassigned, IClaimable claim = null, List<CommandmentFoundation> affectedBy = null, FollowerModel model = FollowerModel.None, Reason reason = Reason.Default)
		{
			this.model = model;
			this.affectedBy = affectedBy;
			this.reason = reason;

			// A non-empty affectedBy overrides any passed reason. For example, reason FoodCrave
			// with one commandment stores Commandment.
			if (affectedBy != null && affectedBy.Count > 0)
			{
				this.reason = Reason.Commandment;
			}

			base.SetAndClear(actionType, claim);

			return this;
		}

		static Pool<FollowerOrder> pool = new Pool<FollowerOrder>(Memory.New<FollowerOrder>, order => order.SetAndClear(Task.Unassigned, null, null, FollowerModel.None, Reason.Default));
	}
}
