/*
 * Makes an animal kill a follower at once. Begin turns the animal toward the follower, picks the
 * cause of death from the animal's type and kills the follower. Update then finishes on its first
 * call.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class AnimalKillFollower : AnimalAction {
		[ProtoMember(1)]
		Follower target;
				
		public AnimalKillFollower Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Follower followerTarget = null) {
			this.skipIfFailure = skipIfFailure;
			this.target = followerTarget;
			SetTimeUnits(timeUnitsAvailable);
			return this;
		}

		public override void OnClear () {
			target = null;
		}

		protected override Status Begin () {
			if (target == null) return Status.Failure;

			animal.animation.Attack();
			// The animal turns toward the follower's center tile so the attack faces its victim.
			animal.animation.LookToPoint(target.centerTile.point);
			CauseOfDeath CoD = CauseOfDeath.Unassigned;
			// Lion, hyena and hippo have their own causes of death; any other type leaves
			// Unassigned.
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
			target.Kill(CoD);
			return Status.Running;
		}
		public override Status Update() {
			if (target == null) return Status.Failure;

			// Update succeeds on its first call whatever TimeUnits holds, spending at most one
			// unit, so the time budget never prolongs this action.
			if (TimeUnits > 0) ModifyTimeUnits(-1);
			animal.animation.Stop();
			return Status.Success;
		}

		public override ITarget GetTarget() {
			return target;
		}
	}
}
