/*
 * Runs one animal's side of mating. Begin turns on the love-making effect and animation and opens
 * the Ecology information panel. Update spends the mating time while raising fertility. End turns
 * the effect off again.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class Mate : AnimalAction {
		[ProtoMember(1)]
		Animal partner;
		[ProtoMember(2)]
		bool forShow;

		public Mate Set(bool skipIfFailure = false, int timeUnits = 0, Animal partner = null, bool forShow = false) {
			this.skipIfFailure = skipIfFailure;
			this.partner = partner;
			this.forShow = forShow;
			SetTimeUnits(timeUnits);
			return this;
		}
		
		public override void OnClear () {
			partner = null;
		}

		protected override Status Begin () {
			if (partner == null) return Status.Failure;

			animal.EnableLoveMakingEffect(true);
			animal.animation.Mate();
			InformationPanel.instance.Open("Ecology", false);
			
			return Status.Running;
		}
		
		public override Status Update() {
			// A partner that dies mid-mating makes the action fail.
			if (partner == null || !partner.alive) return Status.Failure;

			if (TimeUnits > 0) {
				ModifyTimeUnits(-1);
				if (!forShow) {
					// Randiness drops each unit, clamped at zero.
					animal.randiness = UnityEngine.Mathf.Max(animal.randiness - animal.aValues.randinessDecreaseDuringMating, 0);
					// Each unit adds 1 plus the current boost, and the boost then shrinks by one.
					// With boost 2 over three units, fertility gains 3, 2 and 1, which is 6, and
					// the boost ends at 0.
					animal.fertility += 1 + animal.fertilityBoost;
					if (animal.fertilityBoost > 0) {
						animal.fertilityBoost -= 1;
					}
				}
				return Status.Running;
			}

			// Reaching fertilityPop plays the success animation instead of a plain stop.
			if (animal.fertility >= animal.aValues.fertilityPop) {
				animal.animation.Success();
			} else {
				animal.animation.Stop();
			}

			return Status.Success;
		}

		protected override void End() {
			animal.DisableLoveMakingEffect();
			base.End();
		}

		public override ITarget GetTarget() {
			return partner;
		}
	}
}
