/*
 * Runs a follower through the agent order queue with a stamina budget. Each queued order's
 * StaminaCost is reserved, and a new order is accepted only when current stamina minus that
 * reserve covers it. Walking charges stamina through ModifyCurrentStamina, clamped to the 0 to
 * MaxStamina range. An empty queue gets a Rest and Decide order built in place, and each new order
 * switches the follower's models.
 */
using UnityEngine;
using System;
using System.Linq;
using ProtoBuf;
using Skynet.Actions;

namespace Skynet
{
	[ProtoContract(AsReferenceDefault = true)]
	public class FollowerAgent : Agent
	{
		Follower follower;
		FollowerModels models;

		public FollowerAgent()
		{
		}

		// Stamina //
		[ProtoMember(1)]
		public float CurrentStamina { get; private set; }
		public float MaxStamina { get { return Values.follower.maxStamina; } }
		public float StaminaAvailable { get { return CurrentStamina - StaminaReserved; } }
		/// <summary>
		/// Summed over queued orders only, so the running order reserves nothing. Example: stamina
		/// 10 with queued costs 3 and 4 leaves 3 available.
		/// </summary>
		public float StaminaReserved	// Stamina that is reserved (for queued orders)
		{
			get
			{
				return orderQueue.Count == 0 ? 0f : orderQueue.Select(o => ((FollowerOrder)o).StaminaCost).Sum();
			}
		}

		public void SetCurrentStamina(float value)
		{
			CurrentStamina = Mathf.Clamp(value, 0f, MaxStamina);
		}

		public void ModifyCurrentStamina(float value)
		{
			SetCurrentStamina(CurrentStamina + value);
		}

		public override IActionPerformer ActionPerformer
		{
			get { return null; }
		}
		public override IWalkable Walkable
		{
			get { return follower; }
		}

		protected void Awake()
		{
			follower = GetComponent<Follower>();
			models = GetComponent<FollowerModels>();
		}

		/// <summary>
		/// Seeds an empty queue with an order that enters the hut, rests, decides and exits the
		/// hut, then starts it.
		/// </summary>
		public override void Init()
		{
			if (follower != null && orderQueue.Count == 0)
			{
				var order = FollowerOrder.Create().SetAndClear(Task.Rest, null, null, FollowerModel.None, FollowerOrder.Reason.Tired);
				order.AddAction(Action.Create<SwitchHut>().Set(false, SwitchHut.Mode.Enter));
				order.AddAction(Action.Create<Rest>().Set(follower, false));
				order.AddAction(Action.Create<FollowerDecide>());
				order.AddAction(Action.Create<SwitchHut>().Set(true, SwitchHut.Mode.Exit));

				AddOrder(order);
				NextOrder();
			}
		}

		// Orders are always passed on to the stamina-checking overload below
		public override void AddOrder(Order order)
		{
			AddOrder((FollowerOrder)order);
		}

		/// <summary>
		/// A rejected order is not queued and its claim is not taken; the base-typed override
		/// discards this result.
		/// </summary>
		public bool AddOrder(FollowerOrder order)
		{
			var followerOrder = (FollowerOrder)order;
			if (StaminaAvailable >= followerOrder.StaminaCost)
			{
				base.AddOrder(order);
				return true;
			}
			return false;
		}

		// Like AddOrder, but without checking stamina.
		public void AddOrderNoStaminaCost(FollowerOrder order)
		{
			base.AddOrder(order);
		}

		/// <summary>
		/// Refills stamina and assigns a Rest and Decide order straight to currentOrder, bypassing
		/// the queue and the stamina check, so NextOrder carries on with it.
		/// </summary>
		protected override void OnQueueEmpty()
		{
			if (follower != null)
			{
				Debug.LogWarningFormat(this, "{0}: OrderQueue empty - running Rest & Decide action", GetType());
				follower.SetStamina(follower.MaxStamina);
				currentOrder = FollowerOrder.Create().SetAndClear(Task.Rest, null, null, FollowerModel.None, FollowerOrder.Reason.Default);
				currentOrder.AddAction(Action.Create<Rest>().Set(follower, false));
				currentOrder.AddAction(Action.Create<FollowerDecide>());
			}
			else
				Debug.LogWarningFormat(this, "{0}: OrderQueue empty - NOT running Decide action", GetType());
		}

		/// <summary>
		/// Model switch errors are logged, not thrown, so NextOrder still starts the order's
		/// actions.
		/// </summary>
		protected override void OnNewOrderSet()
		{
			try
			{
				if (models)
					models.Switch(((FollowerOrder)currentOrder).model, false);
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("{0}: OnNewOrderSet error. {1}", this,  e.Message);
			}
		}

		public void MarkCurrentActionTargetAsThreat()
		{
			var action = CurrentAction;
			if (action != null)
			{
				var target = action.GetTarget();
				// Tiles are passed over; any other target implementing IDangerous is flagged.
				if (target != null && !(target is Tile))
				{
					var dangerousTarget = target as IDangerous;
					if (dangerousTarget != null)
						dangerousTarget.SetAsThreat();
				}
			}
		}
	}
}
