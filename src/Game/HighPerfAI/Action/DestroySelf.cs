/*
 * Destroys the agent's own game object in Begin. Update then always reports Running, so the action
 * never completes on its own.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract]
	public class DestroySelf : Action {
		public DestroySelf() {}
		public DestroySelf Set(bool skipIfFailure = false) {
			this.skipIfFailure = skipIfFailure;
			return this;
		}

		protected override Status Begin () {
			// UnityEngine.Object.Destroy takes effect at the end of the current frame, not
			// immediately.
			UnityEngine.Object.Destroy(agent.gameObject);
			
			return Status.Running;
		}

		public override Status Update() {
			return Status.Running;
		}

		/// <summary>
		/// The target object reported here is the agent itself, not a separate target.
		/// </summary>
		public override object GetTargetObject () {
			return agent;
		}

		public override void OnClear () {
		}

		public override ITarget GetTarget() {
			return null;
		}
	}
}
