/*
 * A fertility rite. While time units last, each Update raises the follower's fertility by a base
 * amount plus a bonus for every other participant counted on the home city. Once fertility reaches
 * the birth threshold, the follower signals a birth if it has room for another child and enough
 * food. The city's riteParticipants counter is decremented in End, or in OnSkipped through the
 * city stored by Set.
 */
namespace Skynet.Actions
{
	/// <summary>
	///	A rite for fertility. More participants raise the fertility gained.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class Rite : FollowerAction
	{
		[ProtoBuf.ProtoMember(1)]
		private City homeCity;

		public Rite()
		{
		}
		
		public override FollowerActionType Type
		{
			get { return FollowerActionType.Rite; }
		}
		
		public override void OnClear()
		{
			homeCity = null;
		}
		
		public Rite Set(Follower follower, bool skipIfFailure = false)
		{
			homeCity			= (follower == null) ? null : follower.homeCity;
			this.skipIfFailure  = skipIfFailure;
			return this;
		}
		
		protected override Action.Status Begin()
		{
			homeCity					 = follower.homeCity;
			
			// A follower already at the child limit cannot take part.
			if (follower.children.Count == Values.follower.childrenMax)
			{
				return Action.Status.Failure;
			}
			
			return Action.Status.Running;
		}
		
		protected override void End()
		{
			(follower.homeCity).riteParticipants--;
		}
		
		public override Action.Status Update()
		{
			if (!UpdateTimeUnits() || follower.children.Count == Values.follower.childrenMax)
			{
				return Action.Status.Failure;
			}
			
			FollowerAnimation animation = follower.followerAnimation;
			if (animation)
			{
				animation.Work();
			}
			
			FollowerValues    values					= Values.follower;
			int               riteParticipants		= (follower.homeCity).riteParticipants;
			
			// For example, with fertilityBase 1, fertilityPerPartner 0.5 and three participants,
			// fertility rises by 2 per update; a lone participant gets only the base amount.
			follower.fertility += values.fertilityBase + (riteParticipants - 1) * values.fertilityPerPartner;

			follower.needs.ActionDone(Need.Offspring, 0.05f);

			if (riteParticipants > 1)
			{
				follower.needs.ActionDone(Need.Fellowship, 0.1f);
			}
			
			if (follower.fertility >= values.fertilityPop)
			{
				follower.needs.ActionDone(Need.Offspring, 1.5f);
				
				City city          = follower.homeCity;
				if (follower.children.Count < values.childrenMax && follower.food >= values.foodRequiredBirth)
				{
					follower.SignalBirth();
					return Action.Status.Success;
				}
				else
				{
					follower.fertility = values.fertilityPop;
					return Action.Status.Failure;
				}
			}

			return Action.Status.Running;
		}

		public override ITarget GetTarget()
		{
			return null;
		}

		protected override void OnSkipped()
		{
			this.homeCity.riteParticipants--;
			this.homeCity = null;
		}
	}
}
