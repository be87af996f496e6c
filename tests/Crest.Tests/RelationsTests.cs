using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Crest.Tests
{
	/// <summary>
	/// Faith, influence, opinions, alliances, war, trade, the calendar and challenges, and the panels that show them,
	/// through the Game scene with a second city founded beside the first (as the debug key F2 founds one).
	/// </summary>
	public class RelationsTests
	{
		/// <summary>Runs the new game until it has loaded: the first city stands and time runs.</summary>
		static Map Start(Play play)
		{
			// The first city only exists once loading is done, hence the wait before reading
			// Map.current.
			RunUntil(play, () => play.Log.Contains("Loading (100 %): Done"), 200);
			Assert.NotEmpty(Map.current.cities);
			return Map.current;
		}

		/// <summary>Founds a city with 4 followers on the island, as DebugControls' F2 does on a random island.</summary>
		static City Found(Map map, Island island)
		{
			City city = null;
			IslandGetters.FindAnyCityLocation(island).Do(t =>
			{
				city = map.CreateCity(island, t._1, t._2.ToList(), map.CreateFollowerDomain(t._1));
				// Four births, which the "Followers: 4" and "Warriors: 4" checks count on.
				for (int i = 0; i < 4; i++) city.BirthFollower();
			});
			// Do runs only when a location is found. Otherwise city stays null and this assertion
			// fails.
			Assert.NotNull(city);
			return city;
		}

		static List<string> Screen()
		{
			return Input.ScreenLines().ToList();
		}

		/// <summary>Runs frames until the condition holds (at most max frames).</summary>
		static void RunUntil(Play play, Func<bool> condition, int max)
		{
			// The condition is checked before each frame, so no frame runs if it already holds.
			// The assertion evaluates it once more.
			for (int i = 0; i < max && !condition(); i++) play.Frames(1);
			Assert.True(condition(), "not reached in " + max + " frames");
		}

		[Fact]
		public void EachPanelOpensWithItsTextsAndEscapeClosesTheLastOpened()
		{
			using (var play = new Play("Game", seed: 1))
			{
				var map = Start(play);
				var first = map.cities[0];
				var second = Found(map, first.island);
				play.Frames(2);

				// Input.Play only queues the input. It takes effect as frames run, hence the
				// frames after each call.
				Input.Play(new[] { "press G" });
				play.Frames(2);
				var screen = Screen();
				Assert.Contains("Canvas/RightWindows/FaithPopup/Faithful/Count: 2", screen);
				Assert.Contains("Canvas/RightWindows/FaithPopup/Faithful/Cities/CityFollowerCount(Clone)/Name: " + second.CityName, screen);
				// Two faithful cities at 2 influence each give 4.
				Assert.Contains("Canvas/RightWindows/FaithPopup/Influence/NextCycleReward: 4", screen);

				Input.Play(new[] { "press G", "press B" });
				play.Frames(2);
				screen = Screen();
				Assert.DoesNotContain(screen, l => l.Contains("FaithPopup"));
				Assert.Contains("Canvas/Calendar/Panel/Periods/PeriodVisual(Clone)/Title: First period", screen);
				Assert.Contains("Canvas/Calendar/Panel/Periods/PeriodVisual(Clone)/Title: Eighth period", screen);
				// One season text for each of the eight periods.
				Assert.Equal(8, screen.Count(l => l.StartsWith("Canvas/Calendar/Panel/Periods/PeriodVisual(Clone)/") &&
					(l.EndsWith("Text: Rain") || l.EndsWith("Text: Dry") || l.EndsWith("Text: Temperate"))));

				// the dispositions close the calendar (a right-hand window opened), then Escape closes them
				Input.Play(new[] { "press N" });
				play.Frames(2);
				screen = Screen();
				// Build also finds inactive components, so IsOpen can be read while the calendar
				// is hidden.
				Assert.False(Build<CalendarGUI>().IsOpen);
				Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/Calendar/Panel/"));
				Assert.Contains("Canvas/RightWindows/Dispositions/Cities/CityGroup(Clone)/Name: " + first.CityName, screen);
				Assert.Contains("Canvas/RightWindows/Dispositions/Cities/CityGroup(Clone)/Opinions/CityOpinion(Clone)/Feeling: INDIFFERENT", screen);
				Input.Play(new[] { "press Escape" });
				play.Frames(2);
				Assert.DoesNotContain(Screen(), l => l.Contains("Dispositions/Cities"));

				Input.Play(new[] { "press O" });
				play.Frames(2);
				screen = Screen();
				Assert.Contains("Canvas/WorldOverview/Cities/CityInfo(Clone)/Name: " + second.CityName, screen);
				Assert.Contains("Canvas/WorldOverview/Cities/CityInfo(Clone)/Followers: 4", screen);
				Assert.Contains("Canvas/WorldOverview/Cities/CityInfo(Clone)/Faith: Faithful", screen);
				Input.Play(new[] { "press O" });
				play.Frames(2);

				// a click on the city's throne (the mouse ray hits its colliders) opens the city popup
				var point = Camera.main.WorldToScreenPoint(first.transform.position);
				// WorldToScreenPoint gives fractional pixels, which are truncated for the input
				// line.
				Input.Play(new[] { "mouse " + (int)point.x + " " + (int)point.y, "press Mouse0" });
				play.Frames(4);
				screen = Screen();
				Assert.Same(first, Build<CityPopup>().currentCity);
				// Compared in upper case, so any casing the name text is shown in matches.
				Assert.Contains(("Canvas/RightWindows/CityPopup/Name/Text: " + first.CityName).ToUpper(), screen.Select(l => l.ToUpper()));
				Assert.Contains("Canvas/RightWindows/CityPopup/NeedsPage/Needs/Sustenance/Name: Sustenance", screen);
				Input.Play(new[] { "click Canvas/RightWindows/CityPopup/WarTab" });
				play.Frames(2);
				screen = Screen();
				Assert.Contains("Canvas/RightWindows/CityPopup/WarPage/Warriors: 4/" + Values.map.followerCap, screen);
				Assert.DoesNotContain(screen, l => l.Contains("NeedsPage"));
				Input.Play(new[] { "click Canvas/RightWindows/CityPopup/NeedsTab" });
				play.Frames(2);
				Assert.Contains("Canvas/RightWindows/CityPopup/NeedsPage/Needs/Sustenance/Name: Sustenance", Screen());
				// typing a name renames the city (its nameplate and the chronicle follow); a "!" is refused as it is typed
				Input.Play(new[] { "click Canvas/RightWindows/CityPopup/Name", "type Odd!", "press Return" });
				play.Frames(6);
				screen = Screen();
				// The "!" is refused as it is typed, so only "Odd" reaches the name.
				Assert.Equal("Odd", first.CityName);
				Assert.Contains("Canvas/RightWindows/CityPopup/Name/Message: Only letters and digits are allowed city names", screen);
				Assert.Contains("Canvas/CityNameplates/CityNameplate(Clone)/Name: Odd", screen);
				Assert.Contains(HistoryManager.GetInstance().historyEvents, e => (e as HistoryEvents.HistoryEventCityRenamed)?.newName == "Odd");
				Input.Play(new[] { "click Canvas/RightWindows/CityPopup/Close" });
				play.Frames(2);
				Assert.DoesNotContain(Screen(), l => l.Contains("CityPopup"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ACommandmentSpendsInfluenceAndMovesFaithThenEachPeriodGivesInfluenceAndMovesOpinions()
		{
			using (var play = new Play("Game", seed: 1))
			{
				var map = Start(play);
				var first = map.cities[0];
				var second = Found(map, first.island);
				play.Frames(1);
				Assert.Contains("Canvas/Influence: 3/100", Screen());
				Assert.Equal(80f, second.cProps.faith.GetCurrentFaithUnits());

				// F1 proclaims random commandments: the influence pays for one
				Input.Play(new[] { "press F1" });
				play.Frames(2);
				var screen = Screen();
				// Of the random commandments only the first is paid for. Its 3 influence leaves 0,
				// and the next one is refused for want of 3.
				Assert.Contains("Canvas/Influence: 0/100", screen);
				Assert.Contains("Canvas/GodCurrencyNotification/Text: Not enough influence! Needed amount: 3.", screen);
				Assert.Single(map.cmdManager.commandments);
				// proclaimed soon after the start: a continuous presence gives every city 10 faith, and the city judges it
				Assert.Equal(GlobalFaith.PresenceState.Continous, GlobalFaith.instance.currentPresence);
				float effect = second.cProps.faith.GetCommandmentFaithList().Single().faithEffect;
				// 80 faith plus 10 for continuous presence gives 90, plus the commandment's own
				// effect, capped at 100. For example, an effect of 5 gives 95 and an effect of 15
				// gives 100.
				Assert.Equal(Mathf.Min(100f, 90f + effect), second.cProps.faith.GetCurrentFaithUnits());

				// the next period gives one influence; a period later each city's opinion of the other has moved
				var opinion = first.cityRelations.GetOpinionByCity(second);
				RunUntil(play, () => CalendarProgressionSystem.instance.currentPeriod == 2, 400);
				screen = Screen();
				Assert.Contains("Canvas/Influence: 1/100", screen);
				Assert.Contains("Canvas/Calendar/Period: 2", screen);
				RunUntil(play, () => opinion.LastOpinionChange != 0f, 100);
				Assert.Equal(opinion.LastOpinionChange, opinion.Opinion);

				// every fourth period the faithful cities give 2 influence each, announced as a gain
				RunUntil(play, () => CalendarProgressionSystem.instance.currentPeriod == 5, 600);
				// One more frame, so the panels show the period 5 reward.
				play.Frames(1);
				screen = Screen();
				Assert.Contains("Canvas/GodCurrencyNotification/Text: +4 Influence", screen);
				Assert.Contains("Canvas/BulletinBoard/NewMessage/Message/Description: 4 influence gained.", screen);
				// 0 after the commandment, one each for periods 2 to 5, and 4 from the two
				// faithful cities: 8.
				Assert.Contains("Canvas/Influence: 8/100", screen);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void TheCalendarShowsTheSeasonsAndAStarvingCitysChallengeUntilItEatsAgain()
		{
			using (var play = new Play("Game", seed: 4))
			{
				var map = Start(play);
				var city = Found(map, map.cities[0].island);
				var challenges = Build<ChallengeSystem>();
				// nothing to eat: the city predicts its starvation
				city.cProps.storage.TakeResource(100000, Resource.Food);
				foreach (var follower in city.followers)
				{
					follower.food = 0f;
					// Near hungerMax, but still alive.
					follower.hunger = Values.follower.hungerMax * 0.9f;
				}
				// A large recorded loss turns the city's food forecast to starvation.
				city.cProps.predictionAverages.AddToFoodLost(1000f);
				Input.Play(new[] { "press B" });

				RunUntil(play, () => challenges.GetChallengeByChallengeTypeAndCity(Challenge.ChallengeType.Starvation, city) != null, 700);
				int period = challenges.GetPeriodByChallengeTypeAndCity(Challenge.ChallengeType.Starvation, city);
				// The predicted period lies between the current period and the end of the cycle.
				Assert.InRange(period, CalendarProgressionSystem.instance.currentPeriod, CalendarProgressionSystem.periodsPerCycle);
				// the city is fed before anyone starves; the calendar shows the challenge until the next check
				foreach (var follower in city.followers)
				{
					follower.food = Values.storage.foodMax;
					follower.hunger = 0f;
				}
				city.cProps.predictionAverages.AddToFoodGained(5000f);
				// The calendar needs these frames to redraw. The challenge stays on it until the
				// next check removes it.
				play.Frames(45);
				var screen = Screen();
				Assert.Contains("Canvas/Calendar/Panel/Periods/PeriodVisual(Clone)/Warning: Starvation", screen);
				Assert.Contains("Canvas/Calendar/Period: " + CalendarProgressionSystem.instance.currentPeriod, screen);
				var seasons = Build<SeasonManager>();
				// The season the calendar shows for the challenge's period.
				Assert.Contains("Canvas/Calendar/Panel/Periods/PeriodVisual(Clone)/" + seasons.GetSeasonInPeriod(period) + "/Text: " + seasons.GetSeasonInPeriod(period), screen);

				RunUntil(play, () => challenges.GetChallengeByChallengeTypeAndCity(Challenge.ChallengeType.Starvation, city) == null, 900);
				play.Frames(45);
				Assert.DoesNotContain(Screen(), l => l.EndsWith("Warning: Starvation"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void FriendlyCitiesSendDiplomatsThatAllyThemAndTradeByLand()
		{
			using (var play = new Play("Game", seed: 1))
			{
				var map = Start(play);
				var first = map.cities[0];
				var second = Found(map, first.island);
				play.Frames(1);
				var ours = first.cityRelations.GetOpinionByCity(second);
				var theirs = second.cityRelations.GetOpinionByCity(first);
				// the feelings by the opinion's bounds
				var feelings = new[] { -100f, -60f, -21f, -20f, 19f, 20f, 59f, 60f }.Select(o =>
				{
					// Select is lazy: each override runs only as Assert.Equal enumerates, so each
					// feeling is read right after its own override.
					ours.OverrideOpinion(o);
					return ours.GetCurrentFeeling();
				});
				// By these pairs the bounds -60, -20, 20 and 60 each belong to the band above
				// them. For example, -21 is Dislike but -20 is Indifference, and 19 is
				// Indifference but 20 is Like.
				Assert.Equal(new[] { CityFeelings.Hate, CityFeelings.Dislike, CityFeelings.Dislike, CityFeelings.Indifference,
					CityFeelings.Indifference, CityFeelings.Like, CityFeelings.Like, CityFeelings.Love }, feelings);
				// an alliance needs inclination and concern above the bounds (or the god's command)
				ours.allianceInclination = 90f;
				ours.Concern = 50f;
				// Inclination 90 with concern 50 falls short, and concern 90 passes.
				Assert.False(DiplomacyRules.IsAlliancePossible(ours));
				ours.Concern = 90f;
				Assert.True(DiplomacyRules.IsAlliancePossible(ours));

				// long acquainted, inclined to ally and in love with each other
				foreach (var opinion in new[] { ours, theirs })
				{
					opinion.Concern = 100f;
					opinion.allianceInclination = 100f;
					opinion.OverrideOpinion(100f);
				}
				// we want metal, which they have plenty of
				second.cProps.storage.GiveResource(1000, Resource.Metal);
				first.cProps.trade.IncreaseTradeDesire(Resource.Metal, true);
				int wealth = first.cProps.storage.GetWealth();
				int metal = first.cProps.storage.totalMetal;
				var allied = new List<City>();
				var completed = new List<TradeDeal>();
				Action<City, City> onAlliance = (a, b) => allied.AddRange(new[] { a, b });
				Action<TradeDeal> onTrade = completed.Add;
				// Both events belong to their types. The finally removes the handlers even when an
				// assertion fails, so later runs do not add to these lists.
				CityRelations.OnAllianceCreated += onAlliance;
				Skynet.Actions.TradeRouteCompleted.OnTradeCompleted += onTrade;
				try
				{
					RunUntil(play, () => ours.sendingDiplomat, 60);
					Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SimpleFollower>().Count(s => s.model == SimpleFollower.Model.Diplomat));
					// the same age they bought what their wealth affords (at most maxSpendAmount), and traders set out
					var deal = first.cProps.trade.activeTradeDeals.Single();
					Assert.Equal(Resource.Metal, deal.resourceBought);
					// For example, a maxSpendAmount of 10 and a standardTradeMetal of 5 buy 50
					// metal.
					Assert.Equal(TradeRules.instance.maxSpendAmount * TradeRules.instance.standardTradeMetal, deal.boughtAmount);
					Assert.Equal(wealth - TradeRules.instance.maxSpendAmount, first.cProps.storage.GetWealth());
					// At least the bought amount must have arrived. More metal than that is
					// allowed.
					Assert.True(first.cProps.storage.totalMetal >= metal + deal.boughtAmount);
					Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SimpleFollower>().Count(s => s.model == SimpleFollower.Model.Trader));
					// selecting the city draws its trade: wealth goes out, metal comes in
					first.SelectCity();
					var line = UnityEngine.Object.FindObjectsOfType<RelationsLine>().Single();
					Assert.Equal(new[] { Resource.Wealth }, line.cityAResources);
					Assert.Equal(new[] { Resource.Metal }, line.cityBResources);
					Assert.True(line.outwealthSpriteGO.activeSelf && line.metalSpriteGO.activeSelf && !line.foodSpriteGO.activeSelf);

					RunUntil(play, () => ours.allianceActive, 600);
					// Sorted by city index, since the order in which the event names the two
					// cities is not relied on.
					Assert.Equal(new[] { first, second }, allied.OrderBy(map.cities.IndexOf));
					Assert.True(theirs.allianceActive);
					Assert.Contains(Screen(), l => l.Contains("eventAllianceStarted"));
					RunUntil(play, () => completed.Count > 0, 600);
					Assert.Same(deal, completed.Single());
					Assert.Empty(first.cProps.trade.activeTradeDeals);
					play.Frames(1);
					// The trade line is gone one frame after the deal completes.
					Assert.Empty(UnityEngine.Object.FindObjectsOfType<RelationsLine>());

					// the envoy has ended on both sides: the city that received it sends one of its own to a new city
					var third = Found(map, first.island);
					play.Frames(1);
					var toThird = second.cityRelations.GetOpinionByCity(third);
					var fromThird = third.cityRelations.GetOpinionByCity(second);
					foreach (var opinion in new[] { toThird, fromThird })
					{
						opinion.allianceInclination = 100f;
						opinion.OverrideOpinion(100f);
					}
					// With only one side concerned, only the second city can send the diplomat.
					toThird.Concern = 100f; // only the second city is concerned enough to send
					RunUntil(play, () => toThird.sendingDiplomat, 100);
					RunUntil(play, () => toThird.allianceActive, 600);
					// Both alliance pairs, each sorted by city index.
					Assert.Equal(new[] { first, second, second, third }, allied.OrderBy(map.cities.IndexOf));
					// the alliances hold
					Assert.True(ours.allianceActive && theirs.allianceActive && fromThird.allianceActive);
					// a city sells from its store: its followers' own food does not make it a seller of food
					foreach (var follower in second.followers) follower.food = Values.storage.foodMax;
					// Store empty while every follower holds foodMax.
					second.cProps.storage.food = 0f;
					Assert.False(second.cProps.storage.IsResourceAboveSatisfied(Resource.Food) || second.cProps.storage.IsResourceAboveAbundant(Resource.Food));
				}
				finally
				{
					CityRelations.OnAllianceCreated -= onAlliance;
					Skynet.Actions.TradeRouteCompleted.OnTradeCompleted -= onTrade;
				}
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void CitiesThatHateEachOtherGoToWarUntilOneSideHasNoWarriorsLeft()
		{
			using (var play = new Play("Game", seed: 1))
			{
				var map = Start(play);
				var first = map.cities[0];
				var second = Found(map, first.island);
				play.Frames(1);
				var ours = first.cityRelations.GetOpinionByCity(second);
				var theirs = second.cityRelations.GetOpinionByCity(first);
				foreach (var opinion in new[] { ours, theirs })
				{
					opinion.OverrideOpinion(-100f);
					opinion.Concern = 100f;
					opinion.warInclination = 100f;
					// Set on both sides, so this grudge outweighs any other and names the war's
					// reason.
					opinion.historicOpinionModifiers[OpinionAffectedBy.BorderTransgression] = -50f;
				}

				// the grudge that weighs most gives the reason for the war
				War.Instance war = null;
				Action<War.Instance> started = w => war = w;
				// Removed as soon as the war has started, so no later war overwrites war.
				War.OnWarStarted += started;
				RunUntil(play, () => ours.atWar, 60);
				War.OnWarStarted -= started;
				Assert.Equal(ReasonForWar.BorderControl, war.warReason);
				Assert.True(theirs.atWar);
				play.Frames(1);
				var screen = Screen();
				Assert.Contains("Canvas/BulletinBoard/NewMessage/Message/Title: War!", screen);
				Assert.Contains(screen, l => l.StartsWith("Canvas/BulletinBoard/NewMessage/Message/Description: ") && l.Contains(" has declared war on "));
				Assert.Contains(screen, l => l.Contains("eventWarStarted"));

				RunUntil(play, () => !ours.atWar, 900);
				Assert.False(theirs.atWar);
				// -10, where the war leaves the opinions, lies in the Indifference band from -20
				// to 19.
				Assert.Equal(CityFeelings.Indifference, ours.GetCurrentFeeling());
				play.Frames(1);
				Assert.Contains("Canvas/BulletinBoard/NewMessage/Message/Title: War ended", Screen());
				// the war is over: the opinions start again from -10, the inclination to war from 0
				Assert.Equal(0f, ours.warInclination);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ThePresenceOfTheGodFollowsTheTimeBetweenCommandments()
		{
			using (var play = new Play("Game", seed: 1))
			{
				var map = Start(play);
				var city = Found(map, map.cities[0].island);
				var faith = GlobalFaith.instance;
				// Runs the given number of time units, proclaims an empty commandment, and returns
				// the city's faith after it.
				Func<int, float> commandmentAfter = timeUnits =>
				{
					for (int i = 0; i < timeUnits; i++) faith.TimeUnitUpdate();
					faith.NewCommandment(null);
					return city.cProps.faith.GetCurrentFaithUnits();
				};

				// the average of the last two intervals: up to 40 time units continuous, up to 120 small, below 260 neutral
				Assert.Equal(90f, commandmentAfter(0));
				Assert.Equal(GlobalFaith.PresenceState.Continous, faith.currentPresence);
				// The intervals 0 and 150 average 75, which is within 120, so Small presence adds
				// 5: 90 becomes 95.
				Assert.Equal(95f, commandmentAfter(150));
				Assert.Equal(GlobalFaith.PresenceState.Small, faith.currentPresence);
				// The intervals 150 and 200 average 175, which is Neutral, so the faith stays at
				// 95.
				Assert.Equal(95f, commandmentAfter(200));
				Assert.Equal(GlobalFaith.PresenceState.Neutral, faith.currentPresence);
				// 260 time units without a commandment: no presence, every city loses faith
				for (int i = 0; i < 260; i++) faith.TimeUnitUpdate();
				// With no presence every city loses 10: 95 becomes 85.
				Assert.Equal(GlobalFaith.PresenceState.None, faith.currentPresence);
				Assert.Equal(85f, city.cProps.faith.GetCurrentFaithUnits());
			}
		}

		[Fact]
		public void AfterEightPeriodsANewCycleBeginsWithoutTheOldChallenges()
		{
			using (var play = new Play("Game", seed: 1))
			{
				var map = Start(play);
				var calendar = CalendarProgressionSystem.instance;
				var challenge = new ChallengeStarving();
				challenge.Initialize(map.cities[0]);
				// Put in period 8, the last of the cycle, to see the new cycle clear it.
				Build<ChallengeSystem>().GetChallengeListByPeriod(8).Add(challenge);

				// agesPerCycle - 1 updates from period 1 reach period 8, still in cycle 1. The
				// next update starts cycle 2.
				for (int age = 1; age < CalendarProgressionSystem.agesPerCycle; age++) calendar.AgeUpdate();
				Assert.Equal(8, calendar.currentPeriod);
				Assert.Equal(1, calendar.currentCycle);
				calendar.AgeUpdate();
				// One frame, so the calendar shows the new cycle.
				play.Frames(1);
				Assert.Equal(1, calendar.currentPeriod);
				Assert.Equal(2, calendar.currentCycle);
				var screen = Screen();
				Assert.Contains("Canvas/Calendar/Period: 1", screen);
				Assert.Contains("Canvas/Calendar/Cycle: 2", screen);
				Assert.Empty(Build<ChallengeSystem>().GetChallengeListByPeriod(8));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The one component of the type in the scene, shown or not.</summary>
		static T Build<T>() where T : UnityEngine.Object
		{
			// FindObjectsOfTypeAll also returns inactive objects, so a hidden panel is found.
			// Single throws if there is none or more than one.
			return Resources.FindObjectsOfTypeAll<T>().Single();
		}
	}
}
