/*
 * Plays out a performer's death over a number of time units. For a Follower performer, Begin kills
 * it with the stored cause. Each Update replays the death animation for a Follower or
 * SimpleFollower performer until the time units run out.
 */
using Skynet;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract]
	public class Die : PerformerAction {
		[ProtoMember(1)]
		CauseOfDeath causeOfDeath;
		
		public Die Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, CauseOfDeath causeOfDeath = CauseOfDeath.Unassigned) {
			this.skipIfFailure = skipIfFailure;
			this.causeOfDeath = causeOfDeath;
			SetTimeUnits(timeUnitsAvailable);
			return this;
		}

		public override void OnClear () {
		}

		protected override Status Begin () {
			// Only a Follower is killed here; a SimpleFollower performer only gets the animation
			// in Update.
			if (PerformerIsFollower) {
				var follower = (Follower) performer;
				follower.Kill(causeOfDeath);
			}

			return Status.Running;
		}
		
		public override Status Update() {
			if (PerformerIsFollower) {
				var follower = (Follower) performer;
				if (follower.followerAnimation) {
					follower.followerAnimation.Die();
				}
			}
			if (PerformerIsSimpleFollower) {
				var simpleFollower = (SimpleFollower) performer;
				if (simpleFollower.followerAnimation) {
					simpleFollower.followerAnimation.Die();
				}
			}

			// The action stays Running while UpdateTimeUnits reports time left, and the death
			// animation is triggered again on every such call.
			if (UpdateTimeUnits()) return Status.Running;

			return Status.Success;
		}

		public override ITarget GetTarget() {
			return null;
		}
	}
}
