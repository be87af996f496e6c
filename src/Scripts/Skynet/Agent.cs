/*
 * Runs an agent's work as a queue of orders, each a list of actions carried out one at a time,
 * driven by TimeUnitUpdate. NextOrder dequeues an order, and NextAction initializes its actions in
 * turn, passing each the status of the one before, until one reports Running. An order whose
 * actions all finish or fail during that pass is destroyed and the next one tried. While an action
 * runs, OrderUpdate updates it and advances when it stops, and a finished order makes
 * TimeUnitUpdate start the next. An order's claim is marked when queued and released when the
 * order ends or is cancelled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProtoBuf;
using ProtoWrap;

namespace Skynet
{
	/// <summary>
	/// Tags 100 to 102 let protobuf-net save and restore each subclass through an Agent reference;
	/// they must stay stable for saved data to load.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(100, typeof(AnimalAgent))]
	[ProtoInclude(101, typeof(FollowerAgent))]
	[ProtoInclude(102, typeof(SimpleFollowerAgent))]
	public abstract class Agent : GameTimeSystem, ITimeUnitUpdate
	{
		[ProtoMember(1)]
		protected ProtoWrap.Queue<Order> orderQueue = Memory.New<ProtoWrap.Queue<Order>>();
		[ProtoMember(2)]
		protected Order currentOrder;
		/// <summary>
		/// Index of the running action in currentOrder.actions; -1 means none has started or the
		/// actions ran out.
		/// </summary>
		[ProtoMember(3)]
		protected int actionIndex;
		/// <summary>
		/// NextAction passes this to the next action's Init; NextOrder resets it to Success for
		/// each new order.
		/// </summary>
		[ProtoMember(4)]
		Action.Status lastStatus;

		public int orderCount
		{
			get { return orderQueue.Count; }
		}
		public Action CurrentAction
		{
			get
			{
				// Yields null when no action is active instead of an index error.
				return (actionIndex > -1 && actionIndex < currentOrder.actions.Count) ? currentOrder.actions[actionIndex] : null;
			}
		}
		public abstract IActionPerformer ActionPerformer { get; }
		public abstract IWalkable Walkable { get; }

		/// <summary>
		/// The claim is marked while the order is still only queued.
		/// </summary>
		public virtual void AddOrder(Order order)
		{
			orderQueue.Enqueue(order);
			if (order.claim != null)
				TakeClaim(order.claim);
		}

		/// <summary>
		/// Returns the order at the head of the queue, the one NextOrder takes next.
		/// </summary>
		public Order PeekLastOrder()
		{
			return orderQueue.Peek();
		}

		public virtual void Init()
		{
		}

		public void OnDeserialized()
		{
			if (currentOrder != null)
				currentOrder.OnDeserialized(this);
			foreach (var order in orderQueue)
			{
				order.OnDeserialized(this);
			}
		}

		/// <summary>
		/// Releases claims and winds everything down: the current action is deinitialized, and
		/// every other action of the current order and of each queued order is skipped. Each Skip
		/// is wrapped so one throwing action is logged without stopping the rest.
		/// </summary>
		public void CancelAllOrders()
		{
			// Current order
			if (currentOrder != null)
			{
				if (currentOrder.claim != null)
					ReturnClaim(currentOrder.claim);

				// Current action: Deinit
				var currentAction = CurrentAction;
				if (currentAction != null)
					currentAction.Deinit();

				// All other actions: Skip and destroy
				foreach (var action in currentOrder.actions)
				{
					if (action == currentAction)
						continue;
					try
					{
						action.Skip();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				currentOrder.Destroy();
				currentOrder = null;
				actionIndex = -1;
			}

			// Others
			while (orderQueue.Count > 0)
			{
				var order = orderQueue.Dequeue();
				if (order.claim != null)
					ReturnClaim(order.claim);
				foreach (var action in order.actions)
				{
					try
					{
						action.Skip();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				order.Destroy();
			}
		}

		/// <summary>
		/// A new order starts when there is none or when the current one has just finished.
		/// </summary>
		public void TimeUnitUpdate()
		{
			if (currentOrder == null || OrderUpdate())
				NextOrder();
		}

		void TakeClaim(IClaimable claim)
		{
			claim.isClaimed = true;
		}

		void ReturnClaim(IClaimable claim)
		{
			if (claim == null)
				return;
			claim.isClaimed = false;
		}

		/// <summary>
		/// Returns false when the queue is empty and OnQueueEmpty supplied no order, and true once
		/// an action is running.
		/// </summary>
		public virtual bool NextOrder()
		{
			if (currentOrder != null && currentOrder.claim != null)
				ReturnClaim(currentOrder.claim);

			var retry = false;
			// Use a loop here because if the an order fails, we want to try the next order
			do
			{
				if (currentOrder != null)
				{
					ReturnClaim(currentOrder.claim);
					currentOrder.Destroy();
					currentOrder = null;
				}
				// OnQueueEmpty may assign currentOrder itself, as FollowerAgent does, and the loop
				// then continues with that order.
				if (orderQueue.Count == 0)
					OnQueueEmpty();
				else
					currentOrder = orderQueue.Dequeue();

				lastStatus = Action.Status.Success;
				if (currentOrder == null)
					return false;

				OnNewOrderSet();
				// Starting from -1 makes NextAction begin at the first action without
				// deinitializing anything.
				actionIndex = -1;
				retry = !NextAction();
			} while (retry);

			return true;
		}

		protected virtual void OnQueueEmpty()
		{
			Debug.LogWarningFormat(this, "OrderQueue empty ({0})", GetType());
		}

		protected virtual void OnNewOrderSet()
		{
		}

		// returns true if it found an action
		bool NextAction()
		{
			if (currentOrder == null)
			{
				Debug.LogError("No order", gameObject);
				return false;
			}

			var actions = currentOrder.actions;
			if (actions.Count == 0)
			{
				Debug.LogErrorFormat(gameObject, "{0} has no actions", currentOrder.ToString());
				return false;
			}

			var retry = false;
			do
			{
				if (actionIndex > -1)
				{
					var curAction = actions[actionIndex];
					try
					{
						curAction.Deinit();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				if (++actionIndex >= actions.Count)
				{
					actionIndex = -1;
					return false;
				}

				var newAction = actions[actionIndex];
				try
				{
					lastStatus = newAction.Init(lastStatus, currentOrder, this);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					lastStatus = Action.Status.Failure;
				}

				retry = lastStatus != Action.Status.Running;
			} while (retry);

			return true;
		}

		// returns true when finished
		bool OrderUpdate()
		{
			if (currentOrder == null)
			{
				Debug.LogError("No order", gameObject);
				return true;
			}

			var actions = currentOrder.actions;
			if (actions.Count == 0)
			{
				Debug.LogErrorFormat(gameObject, "{0} has no actions", currentOrder.ToString());
				return true;
			}

			// NextOrder keeps an order only after NextAction left a running action at actionIndex,
			// so the index is in range here.
			var currentAction = actions[actionIndex];

			try
			{
				lastStatus = currentAction.Update();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				lastStatus = Action.Status.Failure;
			}

			return lastStatus != Action.Status.Running && !NextAction();
		}

		public string GetCurrentActionString()
		{
			if (currentOrder != null && actionIndex >= 0 && actionIndex < currentOrder.actions.Count &&
				currentOrder.actions[actionIndex] != null)
			{
				return currentOrder.actions[actionIndex].ToString();
			}
			return string.Empty;
		}

		public string GetCurrentOrderString()
		{
			return currentOrder != null ? currentOrder.actionType.ToString() : Task.DoNothing.ToString();
		}

		public Task GetCurrentTask()
		{
			return currentOrder != null ? currentOrder.actionType : Task.Unassigned;
		}

		public string GetCurrentOrderReasonString()
		{
			var isFollowerOrder = currentOrder != null && currentOrder.GetType() == typeof(FollowerOrder);
			return isFollowerOrder ? ((FollowerOrder)currentOrder).reason.ToString() : FollowerOrder.Reason.Default.ToString();
		}

		public Task GetLastMainActionType()
		{
			if (orderQueue.Count == 0)
				return Task.Unassigned;
			return orderQueue.ToArray()[orderQueue.Count - 1].actionType;
		}

		/// <summary>
		/// Every order is cast to FollowerOrder to print its model. The action at actionIndex is
		/// marked with an asterisk and the others with a dash.
		/// </summary>
		public void GetAgentInfoString(StringBuilder b, string linePrefix)
		{
			if (currentOrder != null)
			{
				b.AppendFormat("{0}Current order: {1}\n", linePrefix, ((FollowerOrder)currentOrder).model);

				var actions = currentOrder.actions;
				var count = actions.Count;
				for (var i = 0; i < count; i++)
				{
					var action = actions[i];
					b.AppendFormat("{0}{0}{1} {2}\n", linePrefix, i == actionIndex ? "*" : "-", action.ToString());
				}
			}

			// Show queue
			b.AppendFormat("{0}Order queue:\n", linePrefix);
			foreach (var order in orderQueue)
			{
				b.AppendFormat("{0}Order: {1}\n", linePrefix, ((FollowerOrder)order).model);
				foreach (var action in order.actions)
				{
					b.AppendFormat("{0}{0}- {1}\n", linePrefix, action.ToString());
				}
			}
		}
	}
}
