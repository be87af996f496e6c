/*
 * Plays the rest animation and holds the animal idle for a set number of time units before
 * succeeding.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract(AsReferenceDefault=true)]
	public class AnimalRest : AnimalAction {
		public AnimalRest Set(bool skipIfFailure = false, int timeUnitsOfRest = 0) {
			this.skipIfFailure = skipIfFailure;
			SetTimeUnits(timeUnitsOfRest);
			return this;
		}

		public override void OnClear () {
		}

		protected override Status Begin () {
			animal.animation.Rest();
			return Status.Running;
		}
		public override Status Update() {
			// With 3 units, three calls count down and report Running, and the fourth call returns
			// Success. Unlike the eating actions, the zero-reaching call does not finish the rest.
			if (TimeUnits > 0) {
				ModifyTimeUnits(-1);
				return Status.Running;
			}
			return Status.Success;
		}

		public override ITarget GetTarget() {
			return null;
		}
	}
}
