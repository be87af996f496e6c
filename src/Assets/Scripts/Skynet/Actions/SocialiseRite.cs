/*
 * Has the follower socialise in town for a set number of time units. Begin picks an animation,
 * faces the target position, satisfies Fellowship and opens the Social information panel. End adds
 * the socialising bonus to the follower's social activeness. The home city captured in Set has its
 * socialRiteParticipants counter decremented in End or OnSkipped.
 */
using UnityEngine;

namespace Skynet.Actions
{
	/// <summary>
    ///	Follower talkes to a follower in town
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class SocialiseRite : FollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1)]
		private Vector3 targetPos;

		[ProtoBuf.ProtoMember(2)]
		private bool isTalking;
		
		[ProtoBuf.ProtoMember(3)]
		public float socialActivnessIncrease;
		
		[ProtoBuf.ProtoMember(4)]
		private City city;
		#endregion

		public SocialiseRite()
		{
		}
		
		public override FollowerActionType Type
		{
			get { return FollowerActionType.SocialiseRite; }
		}
		
		public override void OnClear()
		{
		}
		
		/// <summary>
		/// follower must be non-null, because its home city is read here and kept for the counter
		/// decrement.
		/// </summary>
		public SocialiseRite Set(Follower follower, bool skipIfFailure = false, Vector3 targetPos = new Vector3(), bool isTalking = false)
		{
			this.skipIfFailure = skipIfFailure;
			this.targetPos     = targetPos;
			this.isTalking     = isTalking;
			this.city          = follower.homeCity;
			return this;
		}
		
		protected override Action.Status Begin()
		{
			var animation = follower.followerAnimation;
			if (animation)
			{
				if (isTalking)
				{
					animation.Build();
				}
				else if (Random.value < 0.5f)
				{
					animation.Work();
				}
				else
				{
					animation.Looping();
				}

				animation.LookToPoint(targetPos);
			}

			follower.needs.ActionDone(Need.Fellowship, 1f);

			socialActivnessIncrease = Values.follower.socialActivenessSocialisingIncrease;
					
			InformationPanel.instance.Open("Social", false);
			
			return Action.Status.Running;
		}
		
		protected override void End()
		{
			follower.socialActiveness += socialActivnessIncrease;
			var animation = follower.followerAnimation;
			if (animation)
			{
				animation.Stop();
			}

			this.city.socialRiteParticipants--;
		}
		
		protected override void OnSkipped()
		{
			this.city.socialRiteParticipants--;
		}
		
		public override Action.Status Update()
		{
			if (!UpdateTimeUnits())
			{
				return Action.Status.Success;
			}

			var animation = follower.followerAnimation;
			if (animation)
			{
				animation.LookToPoint(targetPos);
			}
			return Action.Status.Running;
		}

		public override ITarget GetTarget()
		{
			return null;
		}
	}
}
