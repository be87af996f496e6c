/*
 * Restores a follower's stamina at home, scaled by the follower's stamina efficiency. Begin hides
 * the word balloon and places the follower on the home hut's center tile. Each Update then adds
 * one time unit's worth of stamina until the efficiency-scaled cap is reached.
 */
using UnityEngine;

namespace Skynet.Actions
{
	[ProtoBuf.ProtoContract(AsReferenceDefault = true)]
	public class Rest : FollowerAction
	{
		public Rest()
		{
		}

		public override FollowerActionType Type
		{
			get { return FollowerActionType.Rest; }
		}

		public override float TotalStaminaModification
		{
			get { return base.TotalStaminaModification * Values.follower.FollowerStaminaEfficiency(follower); }
		}

		public override int TimeUnitsRequired
		{
			// Dividing by the efficiency stretches the rest, so a base of 10 time units at
			// efficiency 0.5 becomes 20.
			get { return Mathf.RoundToInt( base.TimeUnitsRequired / Values.follower.FollowerStaminaEfficiency(follower) ); }
		}

		public override void OnClear()
		{
		}

		public Rest Set(Follower follower, bool skipIfFailure = false)
		{
			this.follower = follower;
			this.skipIfFailure = skipIfFailure;
			return this;
		}

		protected override Action.Status Begin()
		{
			follower.wordBalloon.HideWord();
			follower.centerTile = follower.homeHut.centerTile;

			return base.Begin();
		}

		public override Action.Status Update()
		{
			// The cap is a fraction of MaxStamina, so a follower at efficiency 0.5 stops resting
			// at half stamina.
			if (follower.CurrentStamina < follower.MaxStamina * Values.follower.FollowerStaminaEfficiency(follower))
			{
				this.FollowerAgent.ModifyCurrentStamina(StaminaModificationPerTimeUnit);

				return Action.Status.Running;
			}

			return Action.Status.Success;
		}

		public override ITarget GetTarget()
		{
			return null;
		}
	}
}
