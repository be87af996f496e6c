/*
 * Drives an Animal through the agent order queue, seeding an empty queue at Init with a Rest order
 * that carries the animal's decide action.
 */
using UnityEngine;
using ProtoBuf;

namespace Skynet
{
	[ProtoContract(AsReferenceDefault = true)]
	public class AnimalAgent : Agent
	{
		Animal animal;

		public AnimalAgent()
		{
		}

		public override IActionPerformer ActionPerformer
		{
			get { return animal; }
		}
		public override IWalkable Walkable
		{
			get { return animal; }
		}

		/// <summary>
		/// Caches the Animal on the same GameObject; both performer and walkable come from it.
		/// </summary>
		void Awake()
		{
			animal = GetComponent<Animal>();
		}

		public override void Init()
		{
			if (animal != null && orderQueue.Count == 0)
			{
				var order = Order.Create().SetAndClear(Task.Rest, null);
				animal.AddDecideActionToOrder(order);
				AddOrder(order);
				NextOrder();
			}
		}

		protected override void OnQueueEmpty()
		{
			Debug.LogWarningFormat(this, "OrderQueue empty ({0} - {1})", GetType(), animal.GetType());
		}
	}
}
