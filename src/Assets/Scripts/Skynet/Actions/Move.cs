using System.Collections.Generic;

namespace Skynet.Actions
{
	/// <summary>
	///	Moves a Follower from his city to a new city with a new tile as a home.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class Move : FollowerAction
	{
		#region Serialized
		/// <summary>
		/// Tag 2 is not used. Member tags must keep their numbers so saved data still loads.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public City targetCity;

		[ProtoBuf.ProtoMember(3)]
		public Tile targetTile;

		[ProtoBuf.ProtoMember(4)]
		private bool successfullMove;

		[ProtoBuf.ProtoMember(5)]
		private Follower movingInFollower;
		#endregion

		public Move()
		{
		}

		public override FollowerActionType Type
		{
			get { return FollowerActionType.Move; }
		}

		public override void OnClear()
		{
			this.targetCity     = null;
			this.movingInFollower = null;
			this.successfullMove = false;
		}

		/// <summary>
		/// Filters the list of cities based on constraints the follower has to take into account
		/// </summary>
		/// <param name='cities'>
		/// The cities to filter.
		/// </param>
		/// <param name='foundations'>
		/// The map of commandments to filter the cities against.
		/// </param>
		public static void FilterCities(IList<City> cities, ICollection<CommandmentFoundation> foundations)
		{
			// Each foundation narrows the list in place, so a city must pass every foundation to
			// stay. Migrate keeps only applicable cities and NotMigrate drops them. The index only
			// advances when a city is kept, because RemoveAt shifts the next city into slot i.
			// With no foundations the list is left unchanged.
			foreach (CommandmentFoundation foundation in foundations)
			{
				for (int i = 0; i < cities.Count; )
				{
					City city      = cities[i];
					bool applicable = city.IsApplicable(foundation.target);
					
					if ((foundation.action == Verb.Migrate && !applicable) ||
					    (foundation.action == Verb.NotMigrate &&  applicable))
					{
						cities.RemoveAt(i);
					}
					else
					{
						i++;
					}
				}
			}
		}

		public static bool IsValidTarget(City target)
		{
			// The implicit bool check treats a destroyed city as no target. A target also needs
			// room under the follower cap and at least one free hut tile.
			return (target &&
				target.followers.Count < Values.map.followerCap &&
				target.followerDomain.AreThereAnyFreeHutTiles);
		}

		public Move Set(bool skipIfFailure = false, City targetCity = null, Tile targetTile = null, Follower movingInFollower = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.targetCity    = targetCity;
			this.targetTile    = targetTile;
			this.movingInFollower = movingInFollower;
			return this;
		}


		[ProtoBuf.ProtoBeforeSerialization]
		void OnSerialize()
		{
			// A destroyed Unity object only compares equal to null, so a real null is written to
			// keep the serializer from storing a dead reference.
			if (!targetCity) this.targetCity = null;
		}

		protected override Action.Status Begin()
		{
			// This fails before any state changes, so nothing needs undoing.
			if (this.targetCity == null) return Action.Status.Failure; 
			
			// The old city and its domain are read before homeCity is reassigned, because the
			// bulletin and CheckLowPop still need the old city.
			City      oldCity      = follower.homeCity;
			TileDomain tileDomain   = (follower.homeCity).followerDomain;

			// clean up the follower from their old city
			tileDomain.ReturnFreeHutTile(follower.homeTile);
			oldCity.RemoveFollower(follower);
			(follower.homeHut).DisableAllDecor();
			
			// move follower into new city
			follower.homeHut.ActivateDecorByDoctrineType(targetCity.cProps.doctrine.specificValues.doctrineType);
			follower.homeCity  = targetCity;
			follower.Migration = Maybe.Nothing;
			
			targetCity.AddFollower(follower);

			// move follower's children into new city according to the wanted state (new home, not too old)
			// we do it here because it's needed to know it the target city is okay to avoid starvation
			if (follower.children.Count > 0)
			{
				// Baby tiles go back to the hut before Init runs on it. They are taken again
				// below, after the hut has moved.
				for (int i = 0; i < follower.children.Count; i++)
				{
					follower.children[i].SetCity(targetCity);
					follower.children[i].myParent.homeHut.ReturnBabyTile(follower.children[i].myHomeTile);
				}
			}
			
			// give the follower his new home
			follower.homeTile = this.targetTile;
			(follower.homeHut).transform.position = follower.homeTile.point;
			// Init has to run after the hut is repositioned and before the children call
			// TakeBabyTile.
			follower.homeHut.Init();
			
			// move the follower's children towards the new city and new tiles
			if (follower.children.Count > 0)
			{
				for (int i = 0; i < follower.children.Count; i++)
				{
					ChildData child = follower.children[i];
					
					(child.thisChildFollower).transform.SetParent(follower.homeCity.transform);
					
					Order childFollowerOrder = Order.Create().SetAndClear(Task.DoNothing, null);
					childFollowerOrder.AddAction(Action.Create<Wait>().Set());
					
					// Children at ageToMoveOut or older are also queued in the target city as
					// grown children.
					if (child.myAge >= Values.follower.ageToMoveOut)
					{
						targetCity.EnqueueGrownChild(child);
					}
					
					(child.thisChildFollower).gameObject.SetActive(true);
					child.SetParent(follower);
					child.myHomeTile = follower.homeHut.TakeBabyTile();
					(child.thisChildFollower).transform.position = child.myHomeTile.point;
					child.migrating = false;
				}
			}
						
			// This is set only after every step has finished. FailCleanup relies on it to release
			// the reserved tile and Migration only when the move did not happen.
			successfullMove = true;
			
			BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Follower,
																	KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERMIGRATION_TITLE")),
			                                                        KeyString.FromParams(KeyString.Text(follower.GetFollowerNameWithIndex()),
			                                                                             KeyString.Key("BULLETIN_MSG_FOLLOWERMIGRATION_TEXT1"),
			                                                                             KeyString.Text(oldCity.CityName),
			                                                                             KeyString.Key("BULLETIN_MSG_FOLLOWERMIGRATION_TEXT2"),
			                                                                             KeyString.Text(follower.homeCity.CityName),
			                                                                             KeyString.Text(".")),
			                                                        follower.homeCity.citySymbolSprite,
			                                                        BulletinBoard.instance.citySymbolSpriteSize,
			                                                        follower.SelectAndSnapTo,
			                                                        GlobalSFXStore.StoreUI.notificationNeutral));
			
			// The old city's population is checked only after the follower has been removed from
			// it.
			oldCity.CheckLowPop();
			follower.needs.ActionDone(Need.Esteem, 1f);

			return Action.Status.Success;
		}

		protected override void End()
		{
			base.End();
			FailCleanup();
		}

		protected override void OnSkipped()
		{
			base.OnSkipped();
			FailCleanup();
		}


		private void FailCleanup()
		{
			// FailCleanup runs from both End and OnSkipped. A completed move leaves nothing to
			// undo, and without a target city no tile was reserved.
			if (!this.successfullMove && this.targetCity != null)
			{
				this.targetCity.followerDomain.ReturnFreeHutTile(this.targetTile);
				this.movingInFollower.Migration = Maybe.Nothing;
			}
		}

		public override ITarget GetTarget()
		{
			return this.targetCity;
		}
	}
}
