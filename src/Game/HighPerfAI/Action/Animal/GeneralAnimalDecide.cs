/*
 * Plans an animal's next batch of orders and queues them on its agent. AddOrders loops until
 * actionCountPerDecide orders are added. On each pass it tries, in priority order, a territorial
 * attack, eating, mating, an idle strut, or a rest. Each order starts planning from where the
 * previous one ends, via locationOfLastAction. A final rest order carrying a new decide action is
 * always appended, so the animal plans again once its queue is worked through.
 */
using UnityEngine;
using System;
using System.Linq;
using ProtoBuf;
using Skynet;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class GeneralAnimalDecide : AnimalAction {
		public override void OnClear () {
		}

		protected override Status Begin () {
			var orders = AddOrders();
			// Success only if at least one order was planned; the closing rest-and-decide order
			// does not count.
			return orders > 0 ? Status.Success : Status.Failure;
		}

		int AddOrders () {
			var ordersRemaining = animal.aValues.actionCountPerDecide;
			int ordersAdded = 0;
			var locationOfLastAction = animal.centerTile;

			int mateOrders = 0;
			bool matingCheckFailedOnce = false;
			bool territoryCheckDone = false;
			int eatOrders = 0;
			int eatCheckFailed = 0;

			// LoopControl bounds the loop; once CheckControl returns true the loop stops, even if
			// fewer orders than requested were added.
			LoopControl.StartupControl(1000);
			while (ordersAdded < ordersRemaining) {
				if(LoopControl.CheckControl(string.Format("Animal - {0} Decide", animal.GetType()), null)) {
					break;
				}
				// The territory check runs at most once per decide. The first intruding animal
				// found takes priority, and followers are only checked when no unclaimed animal
				// intrudes.
				if (animal.aValues.aggressiveTerritorialBehavior && !territoryCheckDone) {
					var target = animal.habitat.IntrudingAnimals().Where(a => !a.isClaimed).FirstOrDefault();
					if (target != null) {
						BuildAnger();
						territoryCheckDone = true;
						// If anger is still too low, the pass restarts with territoryCheckDone
						// set, so the animal goes on to its other needs.
						if (!animal.IsAngryEnough) continue;
						agent.AddOrder(Order.Create().SetAndClear(Task.Unassigned, target)
							.AddAction(Action.Create<WalkToTarget>().Set(0, false, target, true, false, true))
							.AddAction(Action.Create<AnimalHuntAnimal>().Set(skipIfFailure: true, timeUnitsSpentAttacking: 2, attackTarget: target))
						);
						locationOfLastAction = target.centerTile;
						// Anger is reset after ordering an attack, so the next territorial attack
						// has to build anger again.
						animal.anger = 0;
						ordersAdded += 1;
						continue;
					}
					var follower = animal.habitat.IntrudingFollowers().Where(f => !f.isClaimed).FirstOrDefault();
					if (follower != null) {
						BuildAnger();
						territoryCheckDone = true;
						if (!animal.IsAngryEnough) continue;
						// The hunt's outcome is rolled here, comparing a random fight strength
						// against the follower's fight damage, and is passed to
						// AnimalHuntFollower.
						bool successfulHunt = animal.aValues.fightStrength.RandomValue() > follower.GetFightDamage();
						agent.AddOrder(Order.Create().SetAndClear(Task.Unassigned, follower)
							.AddAction(Action.Create<WalkToTarget>().Set(0, false, follower, true, false, true))
							.AddAction(Action.Create<AnimalHuntFollower>().Set(skipIfFailure: true, timeUnitsSpentAttacking: 2, attackTarget: follower, successfulHunt: successfulHunt, onlyInHabitat: true))
						);
						locationOfLastAction = follower.centerTile;
						animal.anger = 0;
						ordersAdded += 1;
						continue;
					}					
				}

				var hungry = animal.IsHungry;
				// Eating is given up after orderLimitEat eat orders or ten failed attempts, which
				// keeps a hungry animal with no reachable food from retrying forever.
				var omitEatOrder = eatOrders >= animal.aValues.orderLimitEat || eatCheckFailed >= 10;
				if (hungry && !omitEatOrder) {
					if (animal.AddEatOrder(locationOfLastAction, out locationOfLastAction)) {
						ordersAdded += 1;
						eatOrders += 1;
						continue;
					}
					eatCheckFailed += 1;
				}

				var randy = animal.IsRandy && animal.fertility < animal.aValues.fertilityPop;
				var omitMateOrder = mateOrders >= animal.aValues.orderLimitReproduction;
				// A single failed mate attempt stops mating for the rest of this decide.
				if (randy && !omitMateOrder && !matingCheckFailedOnce) {
					if (animal.AddMateOrder(locationOfLastAction, out locationOfLastAction)) {
						ordersAdded += 1;
						mateOrders += 1;
						continue;
					}
					matingCheckFailedOnce = true;
				}
				
				// idleWalkRestRatio is the chance of a strut over a rest; with 0.3, about three in
				// ten idle passes try to strut.
				bool doActionForIdle = UnityEngine.Random.Range(0f, 1f) < animal.aValues.idleWalkRestRatio;
				if (doActionForIdle) {
					var decideOrder = Order.Create()
						.SetAndClear(Task.Unassigned, null);
					if (animal.AddStrutActionToOrder(decideOrder, locationOfLastAction, out locationOfLastAction)) {
						agent.AddOrder(decideOrder);
						ordersAdded += 1;
						continue;
					}
					decideOrder.Destroy();
					// A failed strut falls through to the rest branch in the same pass, so every
					// idle pass still adds an order.
					doActionForIdle = false;
				}
				
				if (!doActionForIdle) {
					var order = Order.Create()
						.SetAndClear(Task.Rest, null);
					order.AddAction(Action.Create<AnimalRest>().Set(skipIfFailure: false, timeUnitsOfRest:animal.aValues.restTime.RandomValue()));
					agent.AddOrder(order);
					ordersAdded += 1;
				}
			}

			var rest = Order.Create()
				.SetAndClear(Task.Rest, null);
			rest.AddAction(Action.Create<AnimalRest>().Set(skipIfFailure: false, timeUnitsOfRest:animal.aValues.restTime.RandomValue()));
			// This trailing rest order carries the decide action that restarts planning after the
			// queued orders.
			animal.AddDecideActionToOrder(rest);
			agent.AddOrder(rest);

			return ordersAdded;
		}

		private void BuildAnger() {
			// With a threshold of zero or below anger is never raised; whether the animal then
			// counts as angry enough depends on IsAngryEnough.
			if (animal.aValues.territorialAngerBuildupThreshold > 0) {
				animal.anger++;
			}
		}

		public override ITarget GetTarget() {
			return null;
		}
	}
}
