/*
 * Plays an animal's attack on another animal whose death is applied at once in Begin. Update then
 * only waits out the remaining time units before succeeding.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class AnimalKillAnimal : AnimalAction {
		/// <summary>
		/// Public and serialized as a reference. It is nulled by OnClear and before serialization
		/// when it no longer tests true.
		/// </summary>
		[ProtoMember(1)]
		public Animal target;

		public AnimalKillAnimal Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Animal target = null) {
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			SetTimeUnits(timeUnitsAvailable);
			return this;
		}

		public override void OnClear () {
			target = null;
		}

		[ProtoBeforeSerialization]
		void OnSerialize() {
			// A target whose bool conversion reports false is replaced with a plain null, so the
			// serializer stores no reference to it.
			if (!target) target = null;
		}

		protected override Status Begin () {
			if (!target) return Status.Failure;

			animal.animation.Attack();
			// The target dies on the first step, before any time passes; the time units only hold
			// the attacker in place afterwards.
			target.Die();
			return Status.Running;
		}
		public override Status Update() {
			if (target == null) return Status.Failure;

			// The action stays Running as long as UpdateTimeUnits reports true.
			if (UpdateTimeUnits()) return Status.Running;

			return Status.Success;
		}

		public override object GetTargetObject () {
			return target;
		}

		public override ITarget GetTarget() {
			return target;
		}
	}
}
