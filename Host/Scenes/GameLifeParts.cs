// The Game scene, life part: the prefabs of the living world (city, huts, follower and its worker models, simple
// followers, animals, expertise buildings, ores, berry bushes, construction sites, farms, harbours) and the
// RemnantManager with what dead animals leave.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	public static partial class Scenes
	{
		/// <summary>The prefabs of the living world, set on the Map and the CityCreator.</summary>
		static void LifePrefabs(GameScene g)
		{
			// ---- RemnantManager: what dead animals leave ----
			var remnantValues = Build.Asset<RemnantValues>("Values/RemnantValues");
			// Builds a remnant prefab named after the kind, so "Lion" gives "LionRemnant". Every
			// remnant shares the one RemnantValues asset and gets two child models, Fresh and
			// Bones.
			System.Func<string, GameObject> remnant = name => Build.Prefab(name + "Remnant", go => Build.Add<Remnant>(go,
				"values", remnantValues, "models", new[] { Build.Obj("Fresh", go.transform), Build.Obj("Bones", go.transform) }));
			// One remnant prefab for each of the six animal kinds. The remnant folder is a root
			// object created without a parent, separate from the managers.
			Build.Add<RemnantManager>(Build.Obj("RemnantManager", g.managers), "remnantFolder", Build.Obj("Remnants").transform,
				"antelopeRemnantPrefab", remnant("Antelope"), "lionRemnantPrefab", remnant("Lion"), "ostrichRemnantPrefab", remnant("Ostrich"),
				"hyenaRemnantPrefab", remnant("Hyena"), "hippoRemnantPrefab", remnant("Hippo"), "watusiRemnantPrefab", remnant("Watusi"));

			// ---- InfluenceSystem (on the Map object): the followers, farms, mines, ores and animals within each city's reach ----
			g.map.gameObject.AddComponent<Skynet.InfluenceSystem>();

			// Short alias for the map, which receives most of the prefabs below.
			var map = g.map;
			// A second feedback layer with maxDistance 150, half that of the hut feedback. The
			// city leader's association balloon, the follower's commandment and word balloons and
			// the priest's conversion balloon all share it.
			var balloonLayer = ScriptableObject.CreateInstance<FeedbackLayer>();
			balloonLayer.maxDistance = 150f;

			// ---- City: the throne and leader, tiers, border, monument, filler huts, and the city's parts ----
			var fillerHut = Build.Prefab("FillerHut", go => { });
			// The faith reaction is a UI prefab. It has a RectTransform and CanvasGroup, a faith
			// symbol, a trend image with up, neutral, down and unaffected sprites, and one image
			// for each of the six doctrines.
			var faithReaction = Build.Prefab("FaithReaction", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<FaithReaction>(go, "canvasGroup", go.AddComponent<CanvasGroup>(),
					"background", Build.Ui("Background", go.transform).AddComponent<Image>(),
					"faithSymbol", Build.Ui("FaithSymbol", go.transform).AddComponent<Image>(),
					"faithChangeImage", Build.Ui("FaithChange", go.transform).AddComponent<Image>(),
					"upTrendSprite", Build.Sprite("Up"), "neutralTrendSprite", Build.Sprite("Neutral"), "downTrendSprite", Build.Sprite("Down"),
					"unaffectedSprite", Build.Sprite("Unaffected"),
					"hegemonyImage", Build.Ui("Hegemony", go.transform).AddComponent<Image>(),
					"profiteersImage", Build.Ui("Profiteers", go.transform).AddComponent<Image>(),
					"unitedImage", Build.Ui("United", go.transform).AddComponent<Image>(),
					"maintainersImage", Build.Ui("Maintainers", go.transform).AddComponent<Image>(),
					"flexibleImage", Build.Ui("Flexible", go.transform).AddComponent<Image>(),
					"preserversImage", Build.Ui("Preservers", go.transform).AddComponent<Image>());
			});
			// The layout of one association balloon, built as seven SpriteRenderer children: a
			// background, plus a background and a sprite each for condition, action and target.
			var associationInstance = Build.Prefab("AssociationBalloonInstance", go => Build.Add<AssociationBalloonInstance>(go,
				"background", SpriteChild("Background", go), "conditionBackground", SpriteChild("ConditionBackground", go),
				"condition", SpriteChild("Condition", go), "actionBackground", SpriteChild("ActionBackground", go),
				"action", SpriteChild("Action", go), "targetBackground", SpriteChild("TargetBackground", go), "target", SpriteChild("Target", go)));
			// The city prefab. It is assigned to the map here and to the CityCreator further down,
			// so both create cities from the same prefab.
			map.cityPrefab = Build.Prefab("City", go =>
			{
				var city = go.AddComponent<City>();
				var t = go.transform;
				// tiers: a razed and a standing model per tier
				var tierObjects = new GameObject[6];
				// Six tier objects alternate razed and standing; integer division gives the tier
				// number. Worked values: i=0 gives "Razed Tier 0", i=1 "Tier 0", i=4 "Razed Tier
				// 2" and i=5 "Tier 2".
				for (int i = 0; i < tierObjects.Length; i++) tierObjects[i] = Build.Obj((i % 2 == 0 ? "Razed Tier " : "Tier ") + i / 2, t);
				var throne = Build.Obj("Throne", t);
				// The throne has three heights, one per tier pair, and switches between a standing
				// and a razed model.
				var throneAdjustor = Build.Add<CityThroneAdjustor>(throne, "heights", new[] { 0f, 1f, 2f },
					"nonRazedModel", Build.Obj("Throne Model", throne.transform), "razedModel", Build.Obj("Razed Throne Model", throne.transform));
				// minFollowerCount and highlightSizeByTier run parallel to the six tier objects.
				// Both models of a tier therefore share one value: 0/10 for tier 0, 10/14 for tier
				// 1 and 20/18 for tier 2.
				Build.Add<CityTiers>(go, "objects", tierObjects, "minFollowerCount", new[] { 0, 0, 10, 10, 20, 20 },
					"highlightSizeByTier", new[] { 10f, 10f, 14f, 14f, 18f, 18f }, "throneAdjustor", throneAdjustor,
					"highlightProjector", Build.Obj("Highlight", t).AddComponent<Projector>());
				// CityProperties collects the city's parts. Storage, doctrine, diplomacy, trade,
				// faith and predictions are assigned before CityAssociations is created with
				// props.
				var props = go.AddComponent<CityProperties>();
				props.storage = go.AddComponent<CityStorage>();
				// The doctrine component holds one statue for each of the six doctrines, plus the
				// default tower.
				props.doctrine = Build.Add<CityDoctrine>(go, "city", city,
					"generalValues", Build.Asset<DoctrineGeneralValues>("Values/DoctrineGeneralValues"),
					"hegemonyStatue", Build.Obj("Hegemony Statue", t), "maintainersStatue", Build.Obj("Maintainers Statue", t),
					"profiteersStatue", Build.Obj("Profiteers Statue", t), "flexibleStatue", Build.Obj("Flexible Statue", t),
					"unitedStatue", Build.Obj("United Statue", t), "preserversStatue", Build.Obj("Preservers Statue", t),
					"defaultTower", Build.Obj("Tower", t));
				props.diplomacy = go.AddComponent<CityDiplomacy>();
				props.trade = go.AddComponent<CityTrade>();
				props.faith = Build.Add<CityFaith>(go, "influence", Build.Asset<InfluenceValues>("Values/InfluenceValues"));
				props.predictionAverages = Build.Add<CityPredictions>(go, "city", city,
					"predictionValues", Build.Asset<PredictionValues>("Values/PredictionValues"));
				props.associations = Build.Add<CityAssociations>(go, "cProps", props);
				// The monument gets a BoxCollider and a hidden "Selected" marker for its
				// MonumentObject. CityMonument is then given that object and a radius of 3.
				var monument = Build.Obj("Monument", t);
				monument.AddComponent<BoxCollider>();
				var monumentObject = Build.Add<MonumentObject>(monument, "selectionNotifier", Inactive(Build.Obj("Selected", monument.transform)));
				props.monument = Build.Add<CityMonument>(go, "monumentObject", monumentObject, "radius", 3);
				props.expertise = go.AddComponent<CityExpertise>();
				// The full needs range is 0 to 1, with the medium band set at 0.33 to 0.66 inside
				// it.
				Build.Add<CityNeeds>(go, "city", city, "range", new MinMaxFloat(0f, 1f), "mediumRange", new MinMaxFloat(0.33f, 0.66f));
				Build.Add<CityRelations>(go, "thisCity", city);
				// The city's Skynet.Influence component. The InfluenceSystem added to the map
				// above works alongside it.
				city.influence = go.AddComponent<Skynet.Influence>();
				// the leader on the throne with his association balloon
				var leader = Build.Obj("Leader", t);
				var balloon = Build.Obj("AssociationBalloon", leader.transform);
				var coin = Build.Obj("Coin", leader.transform);
				var butterfly = Build.Obj("Butterfly", leader.transform);
				// The six trigger strings name one animator trigger per doctrine. The leader's
				// association balloon is flagged isCityLeader and fades over 0.5.
				city.cityLeaderAnimator = Build.Add<CityLeaderAnimation>(leader,
					"associationBalloon", Build.Add<AssociationBalloon>(balloon, "prefab", associationInstance, "feedbackLayer", balloonLayer,
						"fadeDuration", 0.5f, "generateBackground", Build.Sprite("Generate"), "declareBackground", Build.Sprite("Declare"),
						"isCityLeader", true, "scale", 1f),
					"coin", coin.AddComponent<Animator>(), "coinMeshRenderer", coin.AddComponent<SkinnedMeshRenderer>(),
					"butterfly", butterfly.AddComponent<Animator>(), "butterflyMeshRenderer", butterfly.AddComponent<SkinnedMeshRenderer>(),
					"flexibleTrigger", "Flexible", "hegemonyTrigger", "Hegemony", "maintainersTrigger", "Maintainers",
					"preserversTrigger", "Preservers", "profiteersTrigger", "Profiteers", "unitedTrigger", "United");
				// The border object gets a MeshFilter and a MeshRenderer, and only the renderer is
				// stored on the city.
				var border = Build.Obj("Border", t);
				border.AddComponent<MeshFilter>();
				Build.Set(city, "borderRenderer", border.AddComponent<MeshRenderer>());
				Build.Set(city, "cityHighlightObject", Build.Obj("CityHighlight", t));
				// Filler huts are parented under a "FillerHuts" child and drawn from a single
				// variant, the FillerHut prefab.
				city.fillerHuts = Build.Add<FillerHuts>(go, "fillerParent", Build.Obj("FillerHuts", t).transform,
					"fillerHutVariants", new List<GameObject> { fillerHut });
				// Faith reactions spawn under "Reactions". They live for 3, fade out over 1 and
				// rise at a velocity of 1.
				city.cityReactions = Build.Add<CityReactions>(go, "reactionsParent", Build.Obj("Reactions", t).transform,
					"faithReactionPrefab", faithReaction, "reactionsLifeTime", 3f, "reactionsFadeOutTime", 1f, "reactionsUpwardVelocity", 1f);
				go.AddComponent<AudioSource>();
			});
			// Gives the CityCreator the same city prefab as the map.
			Build.Set(g.cityCreator, "cityPrefab", map.cityPrefab);

			// ---- Huts: a follower's home, and the death hut left where one died ----
			map.followerHutPrefab = Build.Prefab("Hut", go =>
			{
				// Three district building objects, District 0 to District 2, each a child of the
				// hut.
				var districts = new GameObject[3];
				for (int i = 0; i < districts.Length; i++) districts[i] = Build.Obj("District " + i, go.transform);
				// Each hut gets smoke, a hidden selection marker, its districts and one decor
				// array per doctrine built by Decor.
				Build.Add<Hut>(go, "smoke", Build.Obj("Smoke", go.transform).AddComponent<ParticleSystem>(),
					"selectNotification", Inactive(Build.Obj("Selected", go.transform)), "districtBuildings", districts,
					"hegemonyDecor", Decor("Hegemony", go), "profiteersDecor", Decor("Profiteers", go), "unitedDecor", Decor("United", go),
					"maintainersDecor", Decor("Maintainers", go), "flexibleDecor", Decor("Flexible", go), "preserversDecor", Decor("Preservers", go));
			});
			// The death hut prefab holds only its DeathHut component.
			map.deathHutPrefab = Build.Prefab("DeathHut", go => go.AddComponent<DeathHut>());

			// ---- Follower: the worker models it switches between (each animated, walking by root motion), balloons, needs ----
			// the orders reckon a time unit (0.5 s) for every two squares walked (OrderBuilder.GetBestTarget), about 4 m: 8 m/s
			var controller = new RuntimeAnimatorController();
			// The run motion at 16 is twice the walking 8, the same ratio as runSpeed 6 to
			// walkSpeed 3 in the animation components below.
			controller.AddRootMotion("Walking", 8f, "Speed");
			controller.AddRootMotion("Run", 16f, "Speed");
			// Factory for worker prefabs. Every worker gets an Animator sharing the one
			// controller, plus a FollowerAnimation with fixed speeds and empty tools and
			// particles. The parts callback runs after FollowerAnimation exists, so it can fetch
			// that component.
			System.Func<string, System.Action<GameObject>, GameObject> workerWith = (name, parts) => Build.Prefab(name, go =>
			{
				go.AddComponent<Animator>().runtimeAnimatorController = controller;
				Build.Add<FollowerAnimation>(go, "walkSpeed", 3f, "runSpeed", 6f, "turnSpeed", 10f, "snapDistance", 1f,
					"tools", new GameObject[0], "particles", new ParticleSystem[0]);
				if (parts != null) parts(go);
			});
			// A worker with no extra parts; the null check in workerWith skips the callback.
			System.Func<string, GameObject> worker = name => workerWith(name, null);
			// The layout of one commandment balloon: background, verb, word and word background
			// sprites, plus a free-will TextMesh with its MeshRenderer.
			var commandmentInstance = Build.Prefab("CommandmentBalloonInstance", go =>
			{
				var freeWill = Build.Obj("FreeWill", go.transform);
				Build.Add<CommandmentBalloonInstance>(go, "background", SpriteChild("Background", go), "verb", SpriteChild("Verb", go),
					"word", SpriteChild("Word", go), "wordBackground", SpriteChild("WordBackground", go),
					"freeWillRenderer", freeWill.AddComponent<MeshRenderer>(), "freeWillText", freeWill.AddComponent<TextMesh>());
			});
			// The follower has a BoxCollider and twelve worker prefabs in FollowerModels. Each
			// worker call builds a separate prefab, so Warrior here and SimpleWarrior further down
			// are distinct objects.
			map.followerPrefab = Build.Prefab("Follower", go =>
			{
				var t = go.transform;
				go.AddComponent<BoxCollider>();
				// Kept in a variable because the needs, balloons, notifications and death settings
				// below are all assigned to it.
				var follower = go.AddComponent<Follower>();
				Build.Add<FollowerModels>(go, "farmerPrefab", worker("Farmer"), "minerPrefab", worker("Miner"),
					"lovemakerPrefab", worker("Lovemaker"), "cannibalPrefab", worker("Cannibal"), "settlerPrefab", worker("Settler"),
					"hunterPrefab", worker("Hunter"), "warriorPrefab", worker("Warrior"), "socialiserPrefab", worker("Socialiser"),
					"spearFisherPrefab", worker("SpearFisher"), "fishFeederPrefab", worker("FishFeeder"),
					"terraformerPrefab", worker("Terraformer"), "builderPrefab", worker("Builder"));
				go.AddComponent<Skynet.FollowerAgent>();
				follower.needs = go.AddComponent<FollowerNeeds>();
				// The commandment balloon's title object gets a MeshRenderer and then the TextMesh
				// passed as its title. The balloon fades over 0.5 at scale 1.
				var balloonObject = Build.Obj("CommandmentBalloon", t);
				var title = Build.Obj("Title", balloonObject.transform);
				title.AddComponent<MeshRenderer>();
				follower.balloon = Build.Add<CommandmentBalloon>(balloonObject, "prefab", commandmentInstance, "feedbackLayer", balloonLayer,
					"fadeDuration", 0.5f, "doBackground", Build.Sprite("Do"), "dontBackground", Build.Sprite("Dont"),
					"ownWillBackground", Build.Sprite("OwnWill"), "title", title.AddComponent<TextMesh>(), "scale", 1f);
				var wordObject = Build.Obj("WordBalloon", t);
				var wordRenderer = SpriteChild("Word", wordObject);
				var text = Build.Obj("Text", wordObject.transform);
				text.AddComponent<MeshRenderer>();
				// Built after follower.balloon is assigned, because the word balloon takes that
				// commandment balloon as cmdBalloon. It shows for 3 and starts with an empty
				// renderer list.
				follower.wordBalloon = Build.Add<WordBalloon>(wordObject, "cmdBalloon", follower.balloon, "wordRenderer", wordRenderer,
					"textMesh", text.AddComponent<TextMesh>(), "feedbackLayer", balloonLayer, "renderers", new List<SpriteRenderer>(),
					"fadeDuration", 0.5f, "displayTime", 3f);
				// Two selection markers, the normal one and an override, both start hidden.
				Build.Set(follower, "selectNotification", Inactive(Build.Obj("Selected", t)));
				Build.Set(follower, "selectNotificationOverride", Inactive(Build.Obj("SelectedOverride", t)));
				// the resource it gains or spends rises over its head: a sign (+/-) and the resource's icon
				Build.Set(follower, "tweenedNotificationPrefab", Build.Prefab("TweenedNotification", n =>
				{
					// The notification's CanvasGroup is passed in as its canvasGroup, alongside
					// the prefix and icon images.
					var group = n.AddComponent<CanvasGroup>();
					// prefixIcons hold Add then Subtract. notificationTypeIcons hold six sprites
					// in this order: Metal, Food, Gems, Gold, Obsidian, Expertise.
					Build.Add<TweenedNotification>(n, "canvasGroup", group,
						"prefixImage", Build.Ui("Prefix", n.transform).AddComponent<Image>(), "image", Build.Ui("Icon", n.transform).AddComponent<Image>(),
						"alphaFadeSpeed", 3f, "upwardsVelocity", 1f, "startHeightOffset", 3f,
						"prefixIcons", new[] { Build.Sprite("Add"), Build.Sprite("Subtract") },
						"notificationTypeIcons", new[] { Build.Sprite("Metal"), Build.Sprite("Food"), Build.Sprite("Gems"), Build.Sprite("Gold"),
							Build.Sprite("Obsidian"), Build.Sprite("Expertise") });
				}));
				// The death spirit prefab has no parts; the destroy delay and the spirit duration
				// are both 3.
				follower.deathSpiritPrefab = Build.Prefab("DeathSpirit", s => { });
				follower.deathDestroyDelay = 3f;
				follower.deathSpiritDuration = 3f;
				follower.tutorialFocus = Build.Obj("TutorialFocus", t).transform;
			});

			// ---- SimpleFollower: children, priests, diplomats, generals, warriors, traders' cows and boats, socialisers ----
			// the priest shows the commandment he converts with; the trade cow carries what it trades
			var priest = workerWith("Priest", go =>
			{
				// The priest's conversion balloon uses its own transform as targetTransform. Its
				// CommandmentGUI is built from five UI images: condition background, condition,
				// action, target background and target.
				var balloon = Build.Obj("ConversionBalloon", go.transform);
				var cmdGUI = Build.Obj("Commandment", balloon.transform);
				Build.Add<PriestConversionBalloon>(balloon, "targetTransform", balloon.transform,
					"canvasGroup", balloon.AddComponent<CanvasGroup>(), "feedbackLayer", balloonLayer,
					"cmdGUI", Build.Add<CommandmentGUI>(cmdGUI, "conditionBackground", Build.Ui("ConditionBackground", cmdGUI.transform).AddComponent<Image>(),
						"condition", Build.Ui("Condition", cmdGUI.transform).AddComponent<Image>(), "action", Build.Ui("Action", cmdGUI.transform).AddComponent<Image>(),
						"targetBackground", Build.Ui("TargetBackground", cmdGUI.transform).AddComponent<Image>(),
						"target", Build.Ui("Target", cmdGUI.transform).AddComponent<Image>()));
			});
			// Shared by the cow and the trade boat. It adds CowDetails with seven hidden cargo
			// models (food, metal, gems, gold, obsidian, wealth and expertise) under a "Cargo"
			// child.
			System.Action<GameObject> cargoOf = go =>
			{
				var cargo = Build.Obj("Cargo", go.transform);
				Build.Add<CowDetails>(go, "foodDetail", Inactive(Build.Obj("Food", cargo.transform)),
					"metalDetail", Inactive(Build.Obj("Metal", cargo.transform)), "gemsDetail", Inactive(Build.Obj("Gems", cargo.transform)),
					"goldDetail", Inactive(Build.Obj("Gold", cargo.transform)), "obsidianDetail", Inactive(Build.Obj("Obsidian", cargo.transform)),
					"wealthDetail", Inactive(Build.Obj("Wealth", cargo.transform)), "expertiseDetail", Inactive(Build.Obj("Expertise", cargo.transform)));
			};
			var cow = workerWith("Cow", cargoOf);
			// the trade boat sails (TravelAtSea moves it by its BoatAnimation) with what it trades aboard
			var tradeBoat = workerWith("TradeBoat", go =>
			{
				// The boat also carries cargo. Its hidden "Boat" child with a BoatAnimation is set
				// as the boat of the FollowerAnimation that workerWith added before running this
				// callback.
				cargoOf(go);
				var boat = Inactive(Build.Obj("Boat", go.transform));
				boat.AddComponent<BoatAnimation>();
				Build.Set(go.GetComponent<FollowerAnimation>(), "boat", boat);
			});
			// The simple follower has a collider and one prefab for each role it can take.
			// childTierPrefabs holds two entries, Baby then Child.
			map.simpleFollowerPrefab = Build.Prefab("SimpleFollower", go =>
			{
				go.AddComponent<BoxCollider>();
				Build.Add<SimpleFollower>(go, "priestPrefab", priest, "diplomatPrefab", worker("Diplomat"),
					"generalPrefab", worker("General"), "warriorPrefab", worker("SimpleWarrior"), "cowPrefab", cow,
					"traderPrefab", worker("Trader"), "tradeBoatPrefab", tradeBoat, "socialiserPrefab", worker("SimpleSocialiser"),
					"childTierPrefabs", new[] { worker("Baby"), worker("Child") },
					"selectNotification", Inactive(Build.Obj("Selected", go.transform)), "tutorialFocus", Build.Obj("TutorialFocus", go.transform).transform);
				// The agent is added after SimpleFollower, on the same object.
				go.AddComponent<Skynet.SimpleFollowerAgent>();
			});

			// ---- Animals: an adult and a baby prefab of each kind (each the other's baby prefab), walking by root motion ----
			map.antelopePrefab = Animal<Antelope>("Antelope", Values.antelopeValues, controller);
			map.lionPrefab = Animal<Lion>("Lion", Values.lionValues, controller);
			map.hyenaPrefab = Animal<Hyena>("Hyena", Values.hyenaValues, controller);
			map.ostrichPrefab = Animal<Ostrich>("Ostrich", Values.ostrichValues, controller);
			map.hippoPrefab = Animal<Hippo>("Hippo", Values.hippoValues, controller);
			// the calendar's animal predictions: every few ages the births and deaths of each kind, logged
			Build.Add<AnimalPredictions>(Build.Obj("AnimalPredictions", g.managers), "map", map);

			// ---- Expertise buildings: loaded by ExpertiseValues from Resources/Prefabs/Expertise/<Type>Building ----
			foreach (ExpertiseType type in new[] { ExpertiseType.Diplomacy, ExpertiseType.Granary, ExpertiseType.Trading,
				ExpertiseType.Warfare, ExpertiseType.Mining, ExpertiseType.Construction })
			{
				// Named after the type, so Mining gives "MiningBuilding". The foreach variable is
				// fresh on each iteration, so every lambda captures its own type.
				var building = Build.Prefab(type + "Building", go =>
				{
					go.AddComponent<BoxCollider>();
					// Four tier models, Tier 0 to Tier 3, plus a BoxCollider and a hidden
					// selection marker.
					var tiers = new GameObject[4];
					for (int i = 0; i < tiers.Length; i++) tiers[i] = Build.Obj("Tier " + i, go.transform);
					Build.Add<ExpertiseBuilding>(go, "expertiseType", type, "tierModels", tiers,
						"selectionNotifier", Inactive(Build.Obj("Selected", go.transform)));
				});
				// Registers the building's ExpertiseBuilding under its path; for example, Mining
				// is registered at "Prefabs/Expertise/MiningBuilding".
				Resources.Register("Prefabs/Expertise/" + type + "Building", building.GetComponent<ExpertiseBuilding>());
			}

			// ---- Ores: the ore and the look of each kind (chunks, mine building, fire, overgrowth) ----
			map.orePrefab = Build.Prefab("Ore", go => go.AddComponent<Ore>());
			// One mesh prefab for each of the four ore kinds, built by OreMesh.
			map.metalMeshPrefab = OreMesh("Metal");
			map.gemMeshPrefab = OreMesh("Gems");
			map.goldMeshPrefab = OreMesh("Gold");
			map.obsidianMeshPrefab = OreMesh("Obsidian");

			// ---- Berry bush: grown, growing, withered grown, withered stump, and its berries ----
			map.berryBushPrefab = Build.Prefab("BerryBush", go =>
			{
				// The model order is grown, growing, withered and stump, followed by a separate
				// berries object.
				var models = new[] { Build.Obj("Grown", go.transform), Build.Obj("Growing", go.transform),
					Build.Obj("Withered", go.transform), Build.Obj("Stump", go.transform) };
				Build.Add<BerryBush>(go, "models", models, "berryMesh", Build.Obj("Berries", go.transform));
			});

			// ---- Construction site: what stands while a farm, mine, city or monument is being built ----
			map.constructionSitePrefab = Build.Prefab("ConstructionSite", go =>
			{
				// One site component whose four kinds get separate Data instances but share one
				// decoration prefab.
				var site = go.AddComponent<ConstructionSite>();
				var decoration = Build.Prefab("SiteDecoration", d => { });
				foreach (var kind in new[] { "farm", "mine", "city", "monument" })
				{
					// Data is a non-public nested type, so it is found by reflection and created
					// with Activator. If no non-public nested type named Data exists,
					// GetNestedType returns null and CreateInstance throws.
					var data = System.Activator.CreateInstance(typeof(ConstructionSite).GetNestedType("Data", System.Reflection.BindingFlags.NonPublic));
					Build.Set(data, "prefab", Build.Prefab(kind + "Site", d => { }));
					Build.Set(data, "decorationPrefabs", new List<GameObject> { decoration });
					Build.Set(data, "decorationRadius", 3);
					// The field name is built from the kind, so this sets farmData, mineData,
					// cityData and monumentData in turn.
					Build.Set(site, kind + "Data", data);
				}
			});

			// ---- Farms: the farm house, the abandoned or pillaged one, fire, and crops of three sizes ----
			map.farmHousePrefab = Build.Prefab("FarmHouse", go => { });
			// The abandoned farm house, the fire particle and the three crop sizes are separate
			// prefabs set on the map.
			map.abandonedFarmHousePrefab = Build.Prefab("AbandonedFarmHouse", go => { });
			map.fireParticle = Build.Prefab("Fire", go => go.AddComponent<ParticleSystem>());
			map.smallCropPrefab = Build.Prefab("SmallCrop", go => { });
			map.mediumCropPrefab = Build.Prefab("MediumCrop", go => { });
			map.bigCropPrefab = Build.Prefab("BigCrop", go => { });
			// Crops switch to medium at 3 and big at 6. With maxCropPerTile also at 6, the big
			// threshold equals the per-tile cap.
			map.mediumCropThreshold = 3;
			map.bigCropThreshold = 6;
			map.maxCropPerTile = 6;

			// ---- Harbour buildings: on the coast, on decks over the sea, and in the water ----
			map.harbourBuildingSimplePrefabs = new List<GameObject> { HarbourBuilding("HarbourHut") };
			// Each harbour placement list holds one building, built by HarbourBuilding: a hut on
			// the coast, a deck over the sea and a boat in the water.
			map.harbourBuildingDeckPrefabs = new List<GameObject> { HarbourBuilding("HarbourDeck") };
			map.harbourBuildingWaterPrefabs = new List<GameObject> { HarbourBuilding("HarbourBoat") };
		}

		/// <summary>
		/// Builds two prefabs with the same setup, the adult under name and the baby under name + "
		/// Baby", for example "Lion" and "Lion Baby". Each is set as the other's babyAnimalPrefab,
		/// and the adult is returned.
		/// </summary>
		static GameObject Animal<T>(string name, AnimalValues values, RuntimeAnimatorController controller) where T : Animal
		{
			System.Func<string, GameObject> build = prefabName => Build.Prefab(prefabName, go =>
			{
				// The animal gets its values first; the agent, the Animator with the shared
				// controller and the AnimalAnimation that refers back to the animal follow.
				var animal = Build.Add<T>(go, "aValues", values);
				animal.agent = go.AddComponent<Skynet.AnimalAgent>();
				go.AddComponent<Animator>().runtimeAnimatorController = controller;
				animal.animation = Build.Add<AnimalAnimation>(go, "animal", animal, "walkSpeed", 3f, "runSpeed", 6f, "turnSpeed", 10f,
					"snapDistance", 1f, "tools", new GameObject[0], "particles", new ParticleSystem[0]);
			});
			var adult = build(name);
			var baby = build(name + " Baby");
			// These two links are only set after both prefabs exist, since each refers to the
			// other.
			Build.Set(adult.GetComponent<T>(), "babyAnimalPrefab", baby);
			Build.Set(baby.GetComponent<T>(), "babyAnimalPrefab", adult);
			return adult;
		}

		/// <summary>
		/// Named after the kind, so "Gold" gives "GoldMesh". It has four chunks, a mine and a
		/// destroyed mine, a fire particle object and three overgrowth levels: slight, moderate and
		/// extreme.
		/// </summary>
		static GameObject OreMesh(string kind)
		{
			return Build.Prefab(kind + "Mesh", go =>
			{
				var chunks = new GameObject[4];
				for (int i = 0; i < chunks.Length; i++) chunks[i] = Build.Obj("Chunk " + i, go.transform);
				var fire = Build.Obj("Fire", go.transform);
				fire.AddComponent<ParticleSystem>();
				Build.Add<OreMesh>(go, "chunkObjects", chunks, "mineBuilding", Build.Obj("Mine", go.transform),
					"destroyedMineBuilding", Build.Obj("DestroyedMine", go.transform), "fireParticles", fire,
					"overgrowthObjects", new[] { Build.Obj("Slight", go.transform), Build.Obj("Moderate", go.transform), Build.Obj("Extreme", go.transform) });
			});
		}

		/// <summary>
		/// The usable model stays active and the destroyed one starts hidden; the offset range runs
		/// from -1 to 1.
		/// </summary>
		static GameObject HarbourBuilding(string name)
		{
			return Build.Prefab(name, go => Build.Add<HarbourBuilding>(go, "usableBuilding", Build.Obj("Usable", go.transform),
				"destroyedBuilding", Inactive(Build.Obj("Destroyed", go.transform)), "offset", new MinMaxFloat(-1f, 1f)));
		}

		/// <summary>
		/// Returns a one-element array holding a child named after the doctrine, so "Hegemony"
		/// gives "Hegemony Decor" under the hut.
		/// </summary>
		static GameObject[] Decor(string doctrine, GameObject hut)
		{
			return new[] { Build.Obj(doctrine + " Decor", hut.transform) };
		}
	}
}
