/*
 * Destroys the game object of a walkable target in Begin and succeeds at once. A missing target
 * still counts as Success.
 */
using System;
using Skynet;
using Object = UnityEngine.Object;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract]
	public class DestroyTarget : Action {
		[ProtoMember(1)]
		IWalkable target;

		public DestroyTarget() {}

		public DestroyTarget Set(IWalkable target = null, bool skipIfFailure = false) {
			this.target = target;
			this.skipIfFailure = skipIfFailure;
			return this;
		}

		[ProtoBeforeSerialization]
		void OnSerialize() {
			if (target == null) target = null;
		}
		
		protected override Status Begin () {
			if (target != null) {
				Object.Destroy(target.gameObject);
			}

			return Status.Success;
		}

		public override object GetTargetObject () {
			return target;
		}

		public override void OnClear () {
			target = null;
		}

		public override ITarget GetTarget() {
			return target;
		}
	}
}
