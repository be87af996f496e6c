/*
 * Hands this animal's mating time to a partner by calling InterruptToMate on it, and succeeds on
 * the first Update.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class InterruptMatePartner : AnimalAction {
		[ProtoMember(1)]
		Animal partner;

		public InterruptMatePartner Set(bool skipIfFailure = false, int timeUnitsOfMating = 0, Animal partner = null) {
			this.skipIfFailure = skipIfFailure;
			this.partner = partner;
			SetTimeUnits(timeUnitsOfMating);
			return this;
		}
		
		public override void OnClear () {
			partner = null;
		}

		protected override Status Begin () {
			if (partner == null) return Status.Failure;
			
			return Status.Running;
		}
		public override Status Update() {
			if (partner == null) return Status.Failure;

			// The whole remaining TimeUnits is passed to the partner unspent; this action consumes
			// none of it.
			partner.InterruptToMate(animal, TimeUnits);

			return Status.Success;
		}

		public override ITarget GetTarget() {
			return partner;
		}
	}
}
