/*
 * A priest follower tries to convert a target city to a commandment association from its source
 * city. Begin rejects a missing or razed target, a target equal to the source, and associations or
 * commandments that are missing or marked for removal. Otherwise it starts the work animation,
 * fades in the conversion balloon and clears the priest tutorial flag. Each Update rolls a
 * conversion chance built from doctrine, opinion, alliance and trade bonuses until the roll
 * succeeds, time runs out or the target stops being valid. End then changes the target's opinion
 * of the source city and fades the balloon.
 */
using UnityEngine;

namespace Skynet.Actions
{
	[ProtoBuf.ProtoContract]
	public class Priest : SimpleFollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1, AsReference = true)]
		private ITarget targetCity;
		
		[ProtoBuf.ProtoMember(2, AsReference = true)]
		private ITarget fromCity;
		
		[ProtoBuf.ProtoMember(3)]
		private bool success;

		[ProtoBuf.ProtoMember(4, AsReference = true)]
		private CommandmentAssociation association;
		#endregion

		/// <summary>
		/// The balloon has no ProtoMember, so it is not part of the saved state; Begin and End
		/// check it before use.
		/// </summary>
		private PriestConversionBalloon balloon;
		
		public Priest() : base()
		{
		}
		
		public Priest Set(ITarget fromCity = null, ITarget targetCity = null, CommandmentAssociation association = null, PriestConversionBalloon balloon = null, 
		                int timeUnitsAvailable = 0, bool skipIfFailure = false)
		{
			this.fromCity = fromCity;
			this.targetCity = targetCity;
			this.association = association;
			this.skipIfFailure = skipIfFailure;
			this.balloon = balloon;
			
			SetTimeUnits(timeUnitsAvailable);
			
			return this;
		}
		
		public override void OnClear()
		{
			this.targetCity = null;
			this.fromCity   = null;
			this.association = null;
			this.balloon    = null;
		}

		[ProtoBuf.ProtoBeforeSerialization]
		void OnSerialize()
		{
			if (targetCity == null) this.targetCity = null;
			if (fromCity   == null) this.fromCity   = null;
		}

		protected override Action.Status Begin()
		{
			bool invalid   = targetCity == null || fromCity == targetCity || association == null || association.commandment == null || 
							(targetCity as City).isRazed || association.orderedToBeRemoved || association.commandment.IsMarkedForRemoval;

			if (invalid) return Action.Status.Failure;

			this.success = true;

			var animation = simpleFollower.followerAnimation;
			if (animation)
			{
				animation.Work();
				animation.LookToPoint(targetCity.centerTile.point);
			}

			if (this.balloon != null) this.balloon.StartFade(true);

			TutorialFlags.Clear(TutorialFlags.Flag.PriestConverts);

			return Action.Status.Running;
		}
		
		public override Action.Status Update()
		{
			City city1				= fromCity   as City;
			City city2				= targetCity as City;
			
			bool validTime   = UpdateTimeUnits();
			bool validTargetCity = (targetCity != null && (targetCity as City).isRazed == false);
			// Conversion stops as soon as the target city no longer satisfies the association's
			// foundation.
			bool validConvert = city2.IsApplicable(association.foundation);
			var animation    = simpleFollower.followerAnimation;
			if (!validTime || !validTargetCity || !validConvert)
			{
				if (animation) animation.Stop();
				return Action.Status.Failure;
			}
			
			// If the target already follows the association, the goal is met without a roll.
			if (association.IsFollowedByCity(city2))
			{
				if (animation) animation.Success();
				return Action.Status.Success;
			}

			CommandmentValues cValues = Values.commandment;
			DoctrineType cityDoctrine = city1.cProps.doctrine.specificValues.doctrineType;
			DoctrineType convertDoctrine = city2.cProps.doctrine.specificValues.doctrineType;

			// 1: Same doctrine bonus
			float doctrineBonus = cityDoctrine == convertDoctrine ? cValues.conversionBonusSameDoctrine : 0f;

			// 2: Opinion bonus
			CityOpinion opinion = city1.cityRelations.GetOpinionByCity(city2);
			float opinionBonus = opinion.GetCurrentFeeling() == CityFeelings.Love ? cValues.conversionBonusLove : 
								(opinion.GetCurrentFeeling() == CityFeelings.Hate ? cValues.conversionBonusHate : 0f);

			// 3: Alliance bonus (actually not useful as allied cities are not valid target to convert)
			float allianceBonus = opinion.allianceActive ? cValues.conversionBonusAlly : 0f;

			// 4: Trade bonus
			float tradeBonus = city1.cProps.trade.IsTrading(city2) ? cValues.conversionBonusTrade : 0f;

			float rawSuccess				= doctrineBonus + opinionBonus + allianceBonus + tradeBonus;
			// The summed bonuses are clamped to 0..1, and success needs random >= 1 - chance. For
			// example, a same-doctrine bonus of 0.2 plus a trade bonus of 0.1 gives a chance of
			// 0.3, so only rolls of 0.7 or more convert. A failed roll leaves the action running
			// for another try on the next update.
			float chance					= Mathf.Clamp01(rawSuccess);

			float random					= UnityEngine.Random.Range(0.0f, 1.0f);
			
			this.success					= random >= (1.0f - chance);

			if (this.success)
			{
				// Log church follows history event
				HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCommandmentConverted(HistoryEvents.EventType.CommandmentConverted, city1, city2, association.commandment.GetFoundationByCity(city2), association.foundation, association.commandment.foundation));

				if (animation) animation.Success();
				// The target is first removed from every association of the commandment, then
				// added to this one, and associations left without followers are then ordered for
				// removal.
				association.commandment.RemoveCityCompletelyFromFollowing(city2);
				association.AddCityToFollowingAndRemoveFromOriginal(city2, true);
				association.commandment.OrderRemovalOfNotFollowedAssociations();
				
				if (animation) animation.Stop();
				return Action.Status.Success;
			}
			
			return Action.Status.Running;
		}
		
		protected override void End()
		{
			City targetCity = this.targetCity as City;
			City fromCity = this.fromCity as City;

			// This runs whether the conversion succeeded or not, so every attempt changes the
			// target's opinion of the source city.
			if (targetCity != null && this.fromCity != null)
			{
				targetCity.cityRelations.ChangeOpinionOfCity(fromCity, OpinionAffectedBy.PriestConverting);
			}

			if (this.balloon && this.balloon.isShown)
			{
				this.balloon.StartFade(false);
			}
		}
		
		public override object GetTargetObject()
		{
			return this.targetCity;
		}

		public override ITarget GetTarget()
		{
			return this.targetCity;
		}
	}
}
