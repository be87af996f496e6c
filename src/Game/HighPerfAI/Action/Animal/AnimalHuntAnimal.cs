/*
 * Drives one animal's attack on another animal, then an optional eating phase. Begin starts the
 * attack animation. Update spends the attack time units one per call, then lets the target choose
 * to fight back. The eating countdown only runs if the target did not defend.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class AnimalHuntAnimal : AnimalAction {
		[ProtoMember(1)]
		Animal attackTarget;
		[ProtoMember(2)]
		int timeUnitsToEat;

		public AnimalHuntAnimal Set(
			bool skipIfFailure = false, 
			int timeUnitsSpentAttacking = 0, 
			int timeUnitsSpentEating = 0, 
			Animal attackTarget = null
		) {
			this.skipIfFailure = skipIfFailure;
			this.attackTarget = attackTarget;
			this.timeUnitsToEat = timeUnitsSpentEating;
			SetTimeUnits(timeUnitsSpentAttacking);
			return this;
		}

		public override void OnClear () {
			attackTarget = null;
		}
		protected override Status Begin () {
			if (attackTarget == null) return Status.Failure;

			animal.animation.Attack();
			return Status.Running;
		}
		public override Status Update() {
			if (attackTarget == null) return Status.Failure;

			// With timeUnitsSpentAttacking 2, the first call counts 2→1 and stays Running. The
			// second counts 1→0 and resolves the fight. With 0 the fight is skipped entirely and
			// only the eating countdown runs.
			if (TimeUnits > 0) {
				ModifyTimeUnits(-1);
				if (TimeUnits > 0) return Status.Running;

				// A true result means the target defends: the hunt ends with Success, without a
				// kill or a meal.
				var defend = attackTarget.FightOrFlight(animal);

				if (!defend) {
					attackTarget.Die();
					animal.animation.Eat();
					animal.food = Values.AnimalTypeValues(animal.animalType).foodMax;
					return Status.Running;
				}

				animal.animation.Stop();
				return Status.Success;
			}

			// With timeUnitsToEat 2, calls leave 1 and 0 and report Running, and the third call
			// reaches -1 and ends.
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
