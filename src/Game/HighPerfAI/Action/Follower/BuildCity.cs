/*
 * Moves a follower away to found a new city. Begin scales the build time by the home city's
 * construction expertise and spawns a construction site. Update pays metal and advances the site's
 * decoration each time unit. When the time runs out it creates the city and moves the follower,
 * its hut and its children there. End removes the site, and both End and OnSkipped clear the
 * follower's building flag.
 */
using System;
using Skynet;
using ProtoBuf;

namespace Skynet.Actions {
	[ProtoContract]
	public class BuildCity : FollowerAction {
		[ProtoMember(1)]
		public Tile target;
		/// <summary>
		/// Serialized as a reference, so the list keeps its identity across a save.
		/// </summary>
		[ProtoMember(2, AsReference=true)]
		public System.Collections.Generic.List<Tile> tiles;
		[ProtoMember(3)]
		public TileDomain domain;
		[ProtoMember(4)]
		ConstructionSite site;
		/// <summary>
		/// Metal spent per time unit, derived in Begin from metalCost and the scaled build time.
		/// </summary>
		[ProtoMember(5)]
		float costPerUpdate;
		/// <summary>
		/// When not Undefined, the new city takes this doctrine type instead of its default.
		/// </summary>
		[ProtoMember(6)]
		DoctrineType forceDoctrine = DoctrineType.Undefined;
		[ProtoMember(7)]
		public float metalCost;

		public BuildCity() {}

		public override void OnClear () {
			target = null;
			tiles = null;
			domain = null;
			site = null;
			forceDoctrine = DoctrineType.Undefined;
		}

		public static bool IsValidTarget(Tile target) {
			// A target is valid when it exists and is not already a city tile.
			return (target != null && !target.IsCity());
		}

		public override FollowerActionType Type { get { return FollowerActionType.BuildCity; } }

		public static float GetMetalCost()
		{
			return Values.follower.cityMetalCost;
		}

		public BuildCity Set(bool skipIfFailure = false, Tile target = null, System.Collections.Generic.List<Tile> tiles = null, TileDomain domain = null, float metalCost = 0f, System.Collections.Generic.List<CommandmentFoundation> affectedBy = null, City previousCity = null) {
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.tiles = tiles;
			this.domain = domain;
			this.metalCost = metalCost;
				
			var specialDoctrine = false;
			// A doctrine is inherited only when a previous city is given and at least one
			// commandment foundation affecting the move has the Migrate verb; that city's doctrine
			// type is then forced onto the new city.
			if (previousCity && affectedBy != null && affectedBy.Count > 0) {
				for (int i = 0; i < affectedBy.Count; i++) {
					if (affectedBy[i].action == Verb.Migrate) {
						specialDoctrine = true;
						break;
					}
				}
			}

			if (specialDoctrine) forceDoctrine = previousCity.cProps.doctrine.specificValues.doctrineType;

			return this;
		}

		public override void OnDeserialized(Order order, Agent agent) {
			base.OnDeserialized(order, agent);

			// A site restored from a save gets its decoration tiles rebuilt from the remaining
			// TimeUnits, so its look matches the progress already made.
			if (site) {
				site.OnDeserialized();
				site.AddDefaultDecorationTiles(follower.island);
				site.Decorate(TimeUnits);
			}
		}

		protected override Status Begin () {
			// Each expertise level cuts the build time by constructionPerExpertiseBonus percent,
			// truncated to an int. For example, 50 units at level 2 with a bonus of 10 becomes
			// 50·(100−20)/100 = 40.
			SetTimeUnits((int)(TimeUnits * ((100f - (follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus)) / 100f)));
			site = PrefabHelper.Spawn<ConstructionSite>(follower.map.constructionSitePrefab, follower.map.constructionSiteFolder);
			site.Initialize(target, ConstructionSite.Type.City);
			site.AddDefaultDecorationTiles(follower.island);
			site.Decorate(TimeUnits);
			// This must follow the expertise scaling so that the metal cost is spread over the
			// scaled time. For example, 20 metal over 40 units costs 0.5 per update.
			costPerUpdate = metalCost / TimeUnits;
			InformationPanel.instance.Open("GlobalFaith", false);
			return Status.Running;
		}

		protected override void End () {
			// The site exists only for the duration of the build and is removed when the action
			// ends.
			UnityEngine.Object.Destroy(site.gameObject);
			site = null;
			if(follower != null) follower.SetBuildingCity(false);
		}

		protected override void OnSkipped () {
			// The skip path clears the building flag as well.
			base.OnSkipped();
			if(follower != null) follower.SetBuildingCity(false);
		}
		
		public override Status Update() {
			var followerAnimation = follower.followerAnimation; 
			if (followerAnimation) {
				followerAnimation.LookToPoint(target.point);
				followerAnimation.Build();
			}

			// Metal is spent and decoration stepped only on calls where UpdateTimeUnits reports
			// time remaining. The city is created on the first call where it does not.
			if (UpdateTimeUnits()) {
				follower.SpendResource(Resource.Metal, costPerUpdate, true);
				site.StepDecoration();
				return Status.Running;
			}

			var map = follower.map;
			var island = follower.island;
			var newCity = map.CreateCity(island, target, tiles, domain, true);

			if (forceDoctrine != DoctrineType.Undefined) {
				newCity.cProps.doctrine.SetNewDoctrineValuesByType(forceDoctrine);
			}

			// The old domain and city are captured before homeCity is reassigned below, because
			// the hut tile must go back to the domain it came from.
			var previousDomain = follower.homeCity.followerDomain;
			var previousCity = follower.homeCity;
			
			previousDomain.ReturnFreeHutTile(follower.homeTile);
			previousCity.RemoveFollower(follower);
			follower.homeCity = newCity;
			// The new hut tile is taken from the new city's domain, which is the domain passed to
			// Set.
			follower.homeTile = domain.TakeFreeHutTile();
			newCity.AddFollower(follower);
			
			// Move children citizens to new city
			if (follower.children.Count > 0) {
				for (int i = 0; i < follower.children.Count; i++) {
					follower.children[i].thisChildFollower.transform.SetParent(follower.homeHut.transform);
					follower.children[i].myCity = newCity;
					follower.children[i].migrating = false;

					// Children at or past ageToMoveOut are queued as grown children in the new
					// city.
					if (follower.children[i].myAge >= Values.follower.ageToMoveOut) {
						newCity.EnqueueGrownChild(follower.children[i]);
					}
				}
			}

			// The filler huts around the new home tile are switched on, and the follower's own hut
			// is moved onto that tile and re-initialised.
			newCity.fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, true);
			follower.homeHut.transform.position = follower.homeTile.point;

			follower.homeHut.Init();
			// A count of one means the new city is the first on its island; this triggers the
			// history event, the inhabited flag and the bulletin below.
			if (newCity.island.cities.Count == 1) {
				HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEvent(HistoryEvents.EventType.NewIsland));
				if (!newCity.island.isInhabited) {
					newCity.island.isInhabited = true;
				}
			}
			
			//show notification about the first city on this island
			if (newCity.island.cities.Count == 1) {
				// The bulletin's callback selects the new city when the message is acted on.
				BulletinBoard.instance.AddMessage(new BulletinMessage(
					BulletinMessage.MessageCategory.City,
					"BULLETIN_MSG_NEWISLANDPOP_TITLE",
					"BULLETIN_MSG_NEWISLANDPOP_TEXT",
					CommandmentManager.instance.GetWordSprite(Word.Ocean),
					BulletinBoard.instance.wordSpriteSize,
					() => { newCity.SelectCity(); },
					GlobalSFXStore.StoreUI.notificationPositive));
			}

			//play new settlement sound
			var settlementSound = GlobalSFXStore.Store.eventNewSettlement;
			if (settlementSound) SFXPlayer.Instance.PlayOneShot(settlementSound, 1f);
			else UnityEngine.Debug.LogWarning("Audioclip: eventNewSettlement is missing");
			
			return Status.Success;
		}
		
		public override ITarget GetTarget() {
			return target;
		}

		/// <summary>
		/// The validity check as a Predicate, for code that filters tiles.
		/// </summary>
		public static System.Predicate<Tile> isValidTarget = IsValidTarget;
	}
}
