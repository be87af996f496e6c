/*
 * Taunts an animal until the time units run out, then resolves the scare once. The animal may turn
 * on the follower; otherwise its habitat is scared away if it lies close enough to the follower's
 * home city. Begin counts scaring a herbivore against the Sustenance and Abundance needs, and
 * scaring any other animal toward Safety. After resolving, the action keeps returning Running
 * until finishTime has counted down.
 */
namespace Skynet.Actions
{
	/// <summary>
	///	Scares animals, by taunting them from afar. Does not work 100% of the time and might just attack the follower instead.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class ScareAnimal : FollowerAction
	{
		#region Serialized
		[ProtoBuf.ProtoMember(1)]
		public Animal target;
		
		[ProtoBuf.ProtoMember(2)]
		public int specialIndex;
		
		[ProtoBuf.ProtoMember(3)]
		public int finishTime;
		
		[ProtoBuf.ProtoMember(4)]
		public bool hasScared;
		#endregion

		#region Static
		/// <summary>
		/// These are the animation slots a taunt may use. Set picks one at random, and Taunt maps
		/// 0, 1 and 3 to Special1, Special2 and Special4.
		/// </summary>
		private readonly static int[] specials = new int[]
		{
			0, 1, 3
		};
		#endregion

		public ScareAnimal()
		{
		}
		
		public override FollowerActionType Type
		{
			get { return FollowerActionType.ScareAnimal; }
		}
		
		public ScareAnimal Set(bool skipIfFailure = false, int tauntTime = 0, Animal target = null, int finishTime = 0)
		{
			this.skipIfFailure = skipIfFailure;
			this.target        = target;
			this.finishTime    = finishTime;
			
			specialIndex    = specials[UnityEngine.Random.Range(0, 3)];
			hasScared       = false;

			return this;
		}
		
		public override void OnClear()
		{
			this.target = null;
		}

		[ProtoBuf.ProtoBeforeSerialization]
		void OnSerialize()
		{
			if (!this.target) this.target = null;
		}
		
		protected override Action.Status Begin()
		{
			if (!target)
			{
				return Action.Status.Failure;
			}
			
			if (AnimalValues.IsHerbivore(target.animalType))
			{
				follower.needs.NegativeAction(Need.Sustenance, 1f);
				follower.needs.NegativeAction(Need.Abundance, 1f);
			}
			else
			{
				follower.needs.ActionDone(Need.Safety, 1f);
			}
			
			return Action.Status.Running;
		}
		
		public override Action.Status Update()
		{
			if (this.target == null)
				return Action.Status.Failure;
			
			var animation = follower.followerAnimation;
			if (animation)
			{
				animation.LookToPoint(target.centerTile.point);
				Taunt(animation);
			}

			if (base.UpdateTimeUnits())
				return Action.Status.Running;
			
			if (!this.hasScared)
			{
				bool attacked = true;
				// With probability scaredOffAttackChance, the animal gets to choose whether to
				// fight. If FightOrFlight returns true, the follower is under attack, the city
				// loses Safety and no scare happens.
				bool noAttack = target.aValues.scaredOffAttackChance > 0.0f && UnityEngine.Random.value < target.aValues.scaredOffAttackChance;

				if (noAttack)
				{
					bool inFight = target.FightOrFlight(follower);
					if (inFight) 
					{
						attacked = false;
						
						if (animation) animation.Looping();
						follower.homeCity.needs.NegativeActionForAll(Need.Safety, 1f);
					}
				}

				if (attacked && AnimalHabitatInRange(target, follower) && AnimalHabitatInRange(target, follower) && !target.habitat.IsScared)
				{
					if (animation) animation.Success();
					target.habitat.ScareAway();
				}

				this.hasScared = true;
			}
			
			// This is a post-decrement: with finishTime 2, the resolving update and the next one
			// return Running, and the third returns Success.
			if (this.finishTime-- > 0)
				return Action.Status.Running;

			if (animation) animation.Stop();
			return Action.Status.Success;
		}
		
		private void Taunt(FollowerAnimation animation)
		{
			switch (this.specialIndex)
			{
				case 0: animation.Special1(); break;
				case 1: animation.Special2(); break;
				case 3: animation.Special4(); break;
				default: UnityEngine.Debug.LogWarningFormat("ScareAnimal: Bad special index {0}", this.specialIndex); break;
			}
		}
		
		public override object GetTargetObject()
		{
			return this.target;
		}

		public static bool AnimalHabitatInRange(Animal animal, Follower follower)
		{
			// The distance is measured between the habitat and home city centers, not from the
			// follower. A habitat radius of 3 and a city influence range of 5 reach up to, but not
			// including, 8.
			float distance = TileHelpers.RealDistance(animal.habitat.centerTile, follower.homeCity.centerTile);
			float range    = animal.aValues.habitatRadius + Values.map.cityInfluenceRange;
			
			return distance < range;
		}
		
		public override ITarget GetTarget()
		{
			return this.target;
		}
	}
}
