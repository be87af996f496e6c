/*
 * Runs a predator's attack on a follower. Begin checks that the follower can be attacked and tells
 * it that it is being hunted. Update counts down the attack time and then kills the follower or
 * fails, followed by an eating countdown. Whether the hunt succeeds is fixed by the caller through
 * Set, before the attack begins, not decided here.
 */
using System;
using System.Linq;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class AnimalHuntFollower : AnimalAction {
		[ProtoMember(1)]
		Follower attackTarget;
		[ProtoMember(2)]
		int timeUnitsToEat;
		[ProtoMember(3)]
		bool successfulHunt;
		/// <summary>
		/// When set, the follower must still be among the habitat's intruding followers when the
		/// attack begins.
		/// </summary>
		[ProtoMember(4)]
		bool onlyInHabitat;

		public AnimalHuntFollower Set(
			bool skipIfFailure = false,
			int timeUnitsSpentAttacking = 0,
			int timeUnitsSpentEating = 0,
			Follower attackTarget = null,
			bool successfulHunt = true,
			bool onlyInHabitat = false,
			Semaphore attackSemaphore = null
		) {
			this.skipIfFailure = skipIfFailure;
			this.attackTarget = attackTarget;
			this.successfulHunt = successfulHunt;
			this.onlyInHabitat = onlyInHabitat;
			this.timeUnitsToEat = timeUnitsSpentEating;

			SetTimeUnits(timeUnitsSpentAttacking);
			return this;
		}

		public override void OnClear () {
			attackTarget = null;
		}

		protected override Status Begin () {
			// A follower at sea cannot be hunted, so the action fails before any animation starts.
			if (attackTarget == null || attackTarget.IsAtSea) return Status.Failure;

			if (onlyInHabitat) {
				if (!animal.habitat.IntrudingFollowers().Contains(attackTarget)) {
					return Status.Failure;
				}
			}

			animal.animation.Attack();
			// The second argument is the inverse of successfulHunt, so the follower learns up
			// front whether it will survive this hunt.
			attackTarget.StartHuntedBehavior(animal, !successfulHunt);
			return Status.Running;
		}
		public override Status Update() {
			if (attackTarget == null) return Status.Failure;

			// The attack time is spent one unit per call, and the outcome is applied on the call
			// that reaches zero.
			if (TimeUnits > 0) {
				ModifyTimeUnits(-1);
				if (TimeUnits > 0) return Status.Running;

				if (successfulHunt) {
					// Only lion, hyena and hippo map to a specific cause; any other animal type
					// kills with Unassigned.
					CauseOfDeath CoD = CauseOfDeath.Unassigned;
					switch (animal.animalType) {
						case AnimalType.Lion:
							CoD = CauseOfDeath.KilledByLion;
							break;
						case AnimalType.Hyena:
							CoD = CauseOfDeath.KilledByHyena;
							break;
						case AnimalType.Hippo:
							CoD = CauseOfDeath.KilledByHippo;
							break;
					}
					attackTarget.Kill(CoD);
					animal.animation.Eat();
					animal.food = Values.AnimalTypeValues(animal.animalType).foodMax;
					return Status.Running;
				}

				// On an unsuccessful hunt the action fails at the end of the attack and the eating
				// countdown never runs.
				return Status.Failure;
			}

			// Each later call spends one eating unit. The action stays Running while the
			// decremented count is still zero or above.
			if ((timeUnitsToEat -= 1) >= 0) {
				return Status.Running;
			}

			animal.animation.Stop();
			return Status.Success;
		}

		public override ITarget GetTarget() {
			return attackTarget;
		}
	}
}
