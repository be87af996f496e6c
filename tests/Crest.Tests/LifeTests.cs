/*
 * Runs the Game scene with fixed seeds and watches agents frame by frame through Finished.
 * Finished records the type names of actions that an agent left for another action or for none.
 * Those checks show followers and animals doing their actions over time. The later tests call
 * storage, need and hunger methods directly on a live city or follower and compare the results
 * with the Values settings.
 */
using System.Collections.Generic;
using System.Linq;
using Skynet;
using UnityEngine;
using Xunit;

namespace Crest.Tests
{
	public class LifeTests
	{
		/// <summary>Runs frame by frame and collects the actions the agents finished (left for the next one).</summary>
		static HashSet<string> Finished(Play play, int frames, System.Func<IEnumerable<Agent>> agents)
		{
			var finished = new HashSet<string>();
			var current = new Dictionary<Agent, Action>();
			for (int i = 0; i < frames; i++)
			{
				play.Frames(1);
				foreach (var agent in agents())
				{
					Action previous;
					// An action counts as finished when it is replaced by another action or by
					// none; an agent's first sighting only records its action. Entries are
					// compared by reference, so a new instance of the same action type counts as
					// finished too.
					if (current.TryGetValue(agent, out previous) && previous != null && previous != Current(agent))
						finished.Add(previous.GetType().Name);
					current[agent] = Current(agent);
				}
			}
			return finished;
		}

		/// <summary>The agent's action, none between orders (CurrentAction wants an order).</summary>
		static Action Current(Agent agent)
		{
			// Reads the private currentOrder field by reflection. CurrentAction is asked only when
			// an order exists, and null stands for no action.
			var order = typeof(Agent).GetField("currentOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(agent);
			return order != null ? agent.CurrentAction : null;
		}

		static void NoErrors(Play play)
		{
			Assert.DoesNotContain(play.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
		}

		[Fact]
		public void FollowersFeedTheCityRestBreedAndTheirChildrenGrowUp()
		{
			using (var play = new Play("Game", seed: 1, input: new[] { "wait 1780", "press F11" }))
			{
				play.Frames(60);
				var city = Map.current.cities[0];
				float gained = 0f;
				// Sums all food the city store gains while the frames run.
				city.cProps.storage.OnFoodGained += amount => gained += amount;

				var finished = Finished(play, 1740, () => Map.current.followers.Select(f => (Agent)f.agent));

				Assert.Contains("PickBerries", finished);
				Assert.Contains("FollowerHunt", finished);
				Assert.Contains("Rest", finished);
				Assert.Contains("Rite", finished);
				Assert.True(gained > 0f);
				// the first four's children were born, and one grew up and moved into a hut of its own
				Assert.True(Statistics.GetInstance().cribBirths >= 4);
				Assert.True(Statistics.GetInstance().followerBirths >= 1);
				Assert.True(city.followers.Count > 4);
				Assert.Contains(play.Log, l => l.Contains("Current order: Hunter") || l.Contains("Current order: Farmer"));
				// a follower whose orders are all cancelled (as when it beats off an animal) has no action, and is not at sea
				var busy = Map.current.followers.First(f => Current(f.agent) != null);
				busy.agent.CancelAllOrders();
				Assert.Null(busy.agent.CurrentAction);
				Assert.False(busy.IsAtSea);
				NoErrors(play);
			}
		}

		[Fact]
		public void AnimalsGrazeHuntAndMate()
		{
			using (var play = new Play("Game", seed: 1))
			{
				play.Frames(60);
				// Counts the herbivores before the run, so the check afterwards shows that mating
				// added more.
				int herbivores = Object.FindObjectsOfType<Animal>().Count(a => AnimalValues.IsHerbivore(a.animalType));

				var finished = Finished(play, 900, () => Object.FindObjectsOfType<Animal>().Select(a => (Agent)a.agent));

				Assert.Contains("EatVegetation", finished);
				Assert.Contains("AnimalHuntAnimal", finished);
				Assert.Contains("Mate", finished);
				Assert.True(Object.FindObjectsOfType<Animal>().Count(a => AnimalValues.IsHerbivore(a.animalType)) > herbivores);
				// the calendar's predictions count the births and deaths of each kind
				Assert.Contains(play.Log, l => l.StartsWith("Antelope extinction! birth-death raio") && l.EndsWith("they are fine"));
				NoErrors(play);
			}
		}

		[Fact]
		public void FollowersToldToMigrateFoundACityAndTheCitiesChange()
		{
			var input = new[]
			{
				"wait 60", "press V", "wait 2",
				"click Canvas/WordTablet/WordArray/Savannah/Savannah", "click Canvas/WordTablet/VerbArray/Migrate/Migrate",
				"click Canvas/WordTablet/WordArray/Savannah/Savannah", "wait 1", "click Canvas/WordTablet/CommandmentCreation/Proclaim",
			};
			using (var play = new Play("Game", seed: 1, input: input))
			{
				play.Frames(60);
				var first = Map.current.cities[0];
				// Metal and esteem are recorded so the run can be shown to have changed them.
				float metal = first.cProps.storage.totalMetal;
				float esteem = first.needs.esteem.Reality;

				var finished = Finished(play, 2150, () => Map.current.followers.Select(f => (Agent)f.agent));

				Assert.Contains("BuildCity", finished);
				Assert.Equal(2, Map.current.cities.Count);
				var second = Map.current.cities[1];
				Assert.NotEmpty(second.followers);
				// The new city's nameplate must show among the screen lines.
				Assert.Contains(Input.ScreenLines(), l => l == "Canvas/CityNameplates/CityNameplate(Clone)/Name: " + second.CityName);
				// the first city's store, needs and expertise changed as its followers lived
				Assert.NotEqual(metal, first.cProps.storage.totalMetal);
				Assert.NotEqual(esteem, first.needs.esteem.Reality);
				Assert.True(first.cProps.expertise.HasAcquiredExpertise);
				NoErrors(play);
			}
		}

		[Fact]
		public void TheCityStoreHoldsEachResourceUpToItsFollowersShareAndGivesOnlyWhatItHas()
		{
			using (var play = new Play("Game", seed: 1))
			{
				play.Frames(60);
				var city = Map.current.cities[0];
				var storage = city.cProps.storage;
				var values = Values.storage;
				int followers = city.followers.Count;

				// A store holds metalMax for each follower. With a hypothetical metalMax of 5 and
				// 4 followers, giving 10000 leaves 20.
				storage.GiveResource(10000, Resource.Metal);
				Assert.Equal(values.metalMax * followers, storage.totalMetal);
				Assert.Equal((float)values.metalMax, storage.GetMetalsPerFollower());
				Assert.True(storage.IsResourceAboveAbundant(Resource.Metal));

				// TakeResource returns what was actually taken, which is the whole stock and not
				// the 10000 asked for.
				Assert.Equal(values.metalMax * followers, storage.TakeResource(10000, Resource.Metal));
				Assert.Equal(0, storage.totalMetal);
				Assert.False(storage.IsResourceAboveSatisfied(Resource.Metal));

				// Food is capped at maxStoredFoodInCity, while GetTotalFood also counts the food
				// each follower carries. The totals are compared to two decimals.
				storage.AddFood(100000);
				Assert.Equal(values.maxStoredFoodInCity, storage.food);
				Assert.Equal(storage.food + city.followers.Sum(f => f.food), storage.GetTotalFood(), 2);
				Assert.Equal(40f, storage.RemoveFood(40f));
				// RemoveFood returns only what is left: the cap minus the 40 already removed.
				Assert.Equal(values.maxStoredFoodInCity - 40f, storage.RemoveFood(100000f));
				Assert.Equal(0f, storage.food);
			}
		}

		[Fact]
		public void ANeedDoneRisesFadesWithAgeAndAnUnmetNeedCostsHappinessAndAsksForItsTasks()
		{
			using (var play = new Play("Game", seed: 1))
			{
				play.Frames(60);
				var follower = Map.current.followers[0];
				var needs = follower.needs;
				var values = Values.follower;
				var sustenance = needs.values[(int)Need.Sustenance];
				var offspring = needs.values[(int)Need.Offspring];

				float reality = offspring.Reality;
				needs.ActionDone(Need.Offspring);
				// Completing a need raises its reality by realityChangePerAction, and one
				// UpdateNeeds call takes realityDecreaseTick off. Both are compared to four
				// decimals.
				Assert.Equal(reality + values.realityChangePerAction, offspring.Reality, 4);
				needs.UpdateNeeds(0.5f);
				Assert.Equal(reality + values.realityChangePerAction - values.realityDecreaseTick, offspring.Reality, 4);

				// a follower that craves food it has not: challenge builds, happiness falls, food tasks come first
				sustenance.Craving = 1f;
				sustenance.Reality = 0f;
				sustenance.Challenge = 0f;
				needs.UpdateNeeds(0.5f);
				Assert.Equal(values.challengeBuildTick, sustenance.Challenge, 4);
				Assert.False(sustenance.CravingMet);
				// At maximum happiness the unmet need gives a happiness change of -happinessSpeed.
				follower.happiness = values.maxHappiness;
				Assert.Equal(-values.happinessSpeed, needs.GenerateHappinessFromNeeds(), 4);

				follower.food = 0f;
				// A follower with no food at its starving level gets a base need of 1 for
				// sustenance.
				follower.hunger = follower.starvingLevel;
				needs.CalculateSustenanceBaseNeed();
				Assert.Equal(1f, sustenance.BaseNeed);
				var tasks = new TaskQueue();
				needs.AddPriorities(tasks, follower.homeCity.cProps);
				// Starving raises picking berries above 1 and above reproducing, with FoodStarve
				// as its top reason.
				Assert.True(tasks.pickBerries.priority > 1f);
				Assert.Equal(FollowerOrder.Reason.FoodStarve, tasks.pickBerries.GetHighestReason());
				Assert.True(tasks.pickBerries.priority > tasks.reproduce.priority);
			}
		}

		[Fact]
		public void AFollowerGetsHungryEatsItsFoodAndStarvesWithoutAny()
		{
			using (var play = new Play("Game", seed: 1))
			{
				play.Frames(60);
				var follower = Map.current.followers[0];
				var values = Values.follower;

				follower.hunger = 0f;
				follower.food = 50f;
				follower.AgeUpdate();
				// Below the hunger level, a turn only adds a hungerPerTurn amount and the 50 food
				// stays untouched.
				Assert.InRange(follower.hunger, values.hungerPerTurn.min, values.hungerPerTurn.max);
				Assert.Equal(50f, follower.food);

				// hungry enough, it eats as much of its own food as its hunger (and its children's) asks
				follower.hunger = follower.hungerLevel;
				follower.food = 200f;
				// Each point of hunger costs foodPerHunger, plus foodPerHungerPerChild for each
				// child.
				float perHunger = values.foodPerHunger + values.foodPerHungerPerChild * follower.children.Count;
				follower.AgeUpdate();
				Assert.Equal(0f, follower.hunger, 4);
				// The follower eats its hunger after this turn's rise. With hypothetical values of
				// hungerLevel 10, a rise of 1 to 2 and a cost of 3 per hunger, food ends between
				// 200 − 36 and 200 − 33.
				Assert.InRange(follower.food, 200f - (follower.hungerLevel + values.hungerPerTurn.max) * perHunger - 0.01f,
					200f - (follower.hungerLevel + values.hungerPerTurn.min) * perHunger + 0.01f);

				// with nothing to eat it starves to death
				follower.food = 0f;
				// At maximum hunger with no food, the follower dies with NoFood as the cause.
				follower.hunger = follower.hungerMax;
				follower.AgeUpdate();
				Assert.False(follower.IsAlive);
				Assert.Equal(CauseOfDeath.NoFood, follower.causeOfDeath);
			}
		}
	}
}
