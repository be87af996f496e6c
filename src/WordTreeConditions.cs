/*
 * Builds the discovery condition for each word of a word tree: each public method returns a
 * Func<bool> that reports whether that word's requirement is met. Most conditions hook a handler
 * onto an event of the shared WordTreeDiscovery. The handler advances a counter stored on the
 * shared WordTreeData and unsubscribes itself once the goal from WordTreeValues is reached, while
 * the returned predicate only compares the stored counter with that goal. The Happy, Hungry,
 * Unhappy, Overfed and MiddleAged conditions instead do their work when the predicate is polled,
 * scanning the followers of every city on the current map. Init must run before any condition
 * method, because they read data and values and subscribe to wordTreeDiscovery. Progress is gated
 * by IsBlocked, so events that arrive while a word's tier is above the discovery tier are mostly
 * not counted.
 */
using System;
using System.Collections.Generic;
using Skynet;
using Action = System.Action;
using Smooth.Collections;
using Smooth.Pools;

public class WordTreeConditions
{
	/// <summary>
	/// Shared by every condition. Handlers and predicates read these fields when they run, not when
	/// they are created, so they always see whatever Init or CleanUp last stored.
	/// </summary>
	static WordTreeDiscovery wordTreeDiscovery;
	static WordTreeValues? values;
	static WordTreeData? data;

	public WordTreeConditions()
	{
		
	}
	/// <summary>
	/// Although this is an instance method, it writes the static fields, so calling it again
	/// switches every condition to the new discovery object and data.
	/// </summary>
	public void Init(WordTreeDiscovery wordTree)
	{
		wordTreeDiscovery = wordTree;
		values = Values.wordTree;
		data = wordTreeDiscovery.data;
	}

	/// <summary>
	/// After this, handlers and predicates that are still live would dereference null fields, so
	/// none may run until Init is called again.
	/// </summary>
	public static void CleanUp()
	{
		wordTreeDiscovery = null;
		values = null;
		data = null;
	}

	/// <summary>
	/// Returns true if the word is blocked/locked on the tree.
	/// This is generally used in the counters to make sure the word is supposed to be discovered.
	/// </summary>
	/// <param name="word">The word to confirm is blocked or not</param>
	/// <returns>If the word is blocked</returns>
	public static bool IsBlocked(Word word) => WordTreeValues.GetWordTier(word) > wordTreeDiscovery.Tier;

	// =============================================================================================================================================
	// WORD CONDITION HELPERS
	// =============================================================================================================================================

	private static bool Counter(int start, int goal, Word word, out int count)
	{
		// Count is set to start before the blocked check, so a caller that writes count back
		// leaves its stored value unchanged when the word is blocked. For example, with start 2
		// and goal 3 an unblocked call gives count 3 and returns true, while a blocked call gives
		// count 2 and returns false.
		count = start;
		
		if (IsBlocked(word))
		{
			return false;
		}

		count++;
		return count >= goal;
	}
	
	/// <summary>
	/// Keeps the count in the closure, seeded from start, and passes every new value to result so
	/// the caller can persist it. Each cycle change adds one while the word is unblocked, and the
	/// handler unsubscribes once goal is reached.
	/// </summary>
	private static Func<bool> CycleCounter(int start, int goal, Word word, Action<int> result)
	{
		var count = start;

		// The variable is assigned before the lambda so the lambda can capture it and later remove
		// itself from the event.
		Action wrapper = null!;

		wrapper = () =>
		{
			if (IsBlocked(word))
			{
				return;
			}

			count++;
			result(count);

			if (count >= goal)
			{
				wordTreeDiscovery.OnCycleChange -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnCycleChange += wrapper;
		
		// This reads the captured count, not the stored data, so it counts from start plus only
		// the cycles seen by this handler.
		return () => count >= goal;
	}

	/// <summary>
	/// Counts created cities that have a harbour while the word is unblocked. The goal check runs
	/// on every city event, so a start that is already at or above goal unsubscribes on the first
	/// city created.
	/// </summary>
	private static Func<bool> HarbourCount(int start, int goal, Word word, Action<int> result)
	{
		var count = start;
		
		Action<City> wrapper = null!;
		
		wrapper = (city) =>
		{
			if (!IsBlocked(word) && city.HasHarbor)
			{
				count++;
				result(count);
			}

			if (count >= goal)
			{
				wordTreeDiscovery.OnCityCreated -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnCityCreated += wrapper;
		
		return () => count >= goal;
	}

	/// <summary>
	/// Is driven by polling, not by an event. Each call raises current to the highest mining level
	/// among cities that are not razed, so the value never goes down. For example, current 2 with
	/// live cities at 1 and 3 and a razed city at 5 gives 3.
	/// </summary>
	private static Func<bool> MiningExpertiseLevel(int current, int goal, Word word, Action<int> result)
	{
		return () =>
		{
			if (IsBlocked(word))
			{
				return false;
			}
			
			var level = current;

			foreach (var city in Map.current.cities)
			{
				if (city.isRazed)
				{
					continue;
				}

				var cityLevel = city.cProps.expertise.GetLevel(ExpertiseType.Mining);

				if (cityLevel > level)
				{
					level = cityLevel;
				}
			}

			current = level;
			
			result(current);

			return current >= goal;
		};
	}
	
	/// <summary>
	/// The counter delegate adds its argument to a stored field and returns the new total, and
	/// count mirrors that total. Because count starts at 0, the predicate stays false until the
	/// first matching hunt arrives, even if the stored field is already at the goal. No tier check
	/// is made here.
	/// </summary>
	private static Func<bool> FollowerHuntCount(AnimalType animalType, Func<int, int> counter, int goalCount)
	{
		Action<Follower, Animal> wrapper = null!;

		var count = 0;
		
		Func<bool> predicate = () => count >= goalCount;

		wrapper = (_, animal) =>
		{
			if (animal.animalType == animalType)
			{
				count = counter(1);

				if (predicate())
				{
					wordTreeDiscovery.OnFollowerHuntSucceeded -= wrapper;
				}
			}
		};
		
		wordTreeDiscovery.OnFollowerHuntSucceeded += wrapper;
		
		return predicate;
		
	}

	
	// =============================================================================================================================================
	// WORD CONDITIONS
	// =============================================================================================================================================

	public static Func<bool> Alliance()
	{
		// Only forwards to the alliance counter.
		var allianceCount = AllianceHasFormedCount();
		return () => allianceCount();
	}

	private static Func<bool> AllianceHasFormedCount()
	{
		Action wrapper = null!;
		
		wrapper = () =>
		{
				// Counter reads and writes the persisted count, so progress carries over wherever
				// data is kept. Count is written back even when the word is blocked, which is
				// harmless because Counter then returns start unchanged.
				if (Counter(data!.allianceFormedCount, values.allianceNumFormed, Word.Alliance, out var count))
				{
					wordTreeDiscovery.OnAllianceFormed -= wrapper;
				}
				
				data!.allianceFormedCount = count;
		};
		
		wordTreeDiscovery.OnAllianceFormed += wrapper;
		

		// Reads the stored field, so the predicate holds even after the handler has unsubscribed.
		return () => data.allianceFormedCount >= values.allianceNumFormed;
	}

	/// <summary>
	/// The Antelope word counts successful hunts of ostriches, and its total accumulates in
	/// antelopeHuntOstrichCount.
	/// </summary>
	public static Func<bool> Antelope() => FollowerHuntCount(AnimalType.Ostrich, x => data!.antelopeHuntOstrichCount += x,
		values.antelopeHuntOstrichCount);

	public static Func<bool> Coast()
	{
		var citiesCount = CoastCitiesCreated();
		return () => citiesCount();
	}

	/// <summary>
	/// Only cities with a harbour reach Counter, so other cities neither count nor trigger the goal
	/// check.
	/// </summary>
	public static Func<bool> CoastCitiesCreated()
	{
		Action<City> wrapper = null!;
		
		wrapper = city =>
		{
			if (!city.HasHarbor)
			{
				return;
			}

			if (Counter(data!.coastHarbourCount, values.coastHarbourCount, Word.Coast, out var count))
			{
				wordTreeDiscovery.OnCityCreated -= wrapper;
			}

			data.coastHarbourCount = count;
		};
		
		wordTreeDiscovery.OnCityCreated += wrapper;
		
		return () => data.coastHarbourCount >= values.coastHarbourCount;
	}

	public static Func<bool> Death()
	{
		var followersDied = DeathFollowersDied();
		return () => followersDied();
	}

	/// <summary>
	/// Every follower death counts, whatever its cause.
	/// </summary>
	private static Func<bool> DeathFollowersDied()
	{
		Action<Follower> wrapper = null!;
		
		wrapper = follower =>
		{
			if (Counter(data!.deathDeadFollowersCount, values.deathFollowersDie, Word.Death, out var count))
			{
				wordTreeDiscovery.OnFollowerDied -= wrapper;
			}

			data.deathDeadFollowersCount = count;
		};
		
		wordTreeDiscovery.OnFollowerDied += wrapper;
		
		return () => data.deathDeadFollowersCount >= values.deathFollowersDie;
	}

	public static Func<bool> Farm()
	{
		var expertiseLevel = FarmExpertiseLevel();
		return () => expertiseLevel();
	}

	/// <summary>
	/// Each Granary level-gain event adds one, whatever level the city actually reaches.
	/// </summary>
	private static Func<bool> FarmExpertiseLevel()
	{
		Action<ExpertiseType> wrapper = null!;
		
		wrapper = expertiseType =>
		{
			if (expertiseType != ExpertiseType.Granary)
			{
				return;
			}

			if (Counter(data!.farmExpertiseLevel, values.farmExpertiseLevel, Word.Farm, out var count))
			{
				wordTreeDiscovery.OnExpertiseLevelGained -= wrapper;
			}

			data.farmExpertiseLevel = count;
		};
		
		wordTreeDiscovery.OnExpertiseLevelGained += wrapper;
		
		return () => data!.farmExpertiseLevel >= values.farmExpertiseLevel;
	}

	public static Func<bool> Fish()
	{
		var cityWithHarbour = FishCityWithHarbour();
		return () => cityWithHarbour();
	}

	/// <summary>
	/// The handler unsubscribes right after its first increment, so each subscription adds at most
	/// one to the stored value.
	/// </summary>
	private static Func<bool> FishCityWithHarbour()
	{
		Action<City> wrapper = null!;
		
		wrapper = city =>
		{
			if (city.HasHarbor && !IsBlocked(Word.Fish))
			{
				data!.fishCityHasHarbour++;
				wordTreeDiscovery.OnCityCreated -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnCityCreated += wrapper;

		
		return () => data!.fishCityHasHarbour >= values.fishCityWithHarbour;
	}

	public static Func<bool> Gems()
	{
		var expertiseLevel = GemsMiningExpertiseLevel();
		return () => expertiseLevel();
	}

	/// <summary>
	/// Gems, Gold and Obsidian each subscribe separately to mining level gains with their own
	/// counters, so one mining event advances every one of them that is unblocked.
	/// </summary>
	private static Func<bool> GemsMiningExpertiseLevel()
	{
		Action<ExpertiseType> wrapper = null!;
		
		wrapper = expertiseType =>
		{
			if (expertiseType != ExpertiseType.Mining)
			{
				return;
			}

			if (Counter(data!.gemsExpertiseLevel, values.gemsExpertiseLevel, Word.Gems, out var count))
			{
				wordTreeDiscovery.OnExpertiseLevelGained -= wrapper;
			}

			data.gemsExpertiseLevel = count;
		};
		
		wordTreeDiscovery.OnExpertiseLevelGained += wrapper;

		return () => data!.gemsExpertiseLevel >= values.gemsExpertiseLevel;
	}

	public static Func<bool> Gold()
	{
		var expertiseLevel = GoldMiningExpertiseLevel();
		return () => expertiseLevel();
	}

	private static Func<bool> GoldMiningExpertiseLevel()
	{
		Action<ExpertiseType> wrapper = null!;
		
		wrapper = expertiseType =>
		{
			if (expertiseType != ExpertiseType.Mining)
			{
				return;
			}

			if (Counter(data!.goldExpertiseLevel, values.goldExpertiseLevel, Word.Gold, out var count))
			{
				wordTreeDiscovery.OnExpertiseLevelGained -= wrapper;
			}

			data.goldExpertiseLevel = count;
		};
		
		wordTreeDiscovery.OnExpertiseLevelGained += wrapper;

		return () => data!.goldExpertiseLevel >= values.goldExpertiseLevel;
	}

	public static Func<bool> Happy()
	{
		var enoughHappy = HappyHasEnoughFollowers();
		return () => enoughHappy();
	}

	/// <summary>
	/// Progress is driven by polling. The cache remembers followers already counted, so a follower
	/// that stays happy across many polls counts once. For example, with count 1 and cache {A}, a
	/// poll that finds A and B happy adds only B and gives a total of 2.
	/// </summary>
	private static Func<bool> HappyHasEnoughFollowers()
	{
		// Using ??= keeps a cache that already exists in data, so followers counted earlier are
		// not counted again.
		data!.happyFollowersCache ??= new HashSet<Follower>();
		
		return () =>
		{
			if (IsBlocked(Word.Happy) || data == null || data.happyFollowersCache == null)
			{
				return false;
			}

			var total = data.happyFollowersCount;
			
			foreach (var city in Map.current.cities)
			{
				foreach (var follower in city.followers)
				{
					if (follower.IsHappy && data.happyFollowersCache.Add(follower))
					{
						total++;
					}
				}
			}

			// The total is stored before the goal test, so partial progress persists between
			// polls.
			data.happyFollowersCount = total;

			var enoughHappy = total >= values.happyMinFollowerCount;
			if (enoughHappy)
			{
				// On success the count is clamped to the goal and the cache is dropped. Later
				// polls then hit the null-cache check and return false, so the caller has to act
				// on the first true.
				data.happyFollowersCount = values.happyMinFollowerCount;
				data.happyFollowersCache = null;
			}
			
			return enoughHappy;
		};
	}

	/// <summary>
	/// The word is met by either enough cycles or enough hippo kills. The result callback persists
	/// the cycle count into data.
	/// </summary>
	public static Func<bool> Hippo()
	{
		Action<int> result = i => { data!.hippoCycles = i; };

		var cycles = CycleCounter(data!.hippoCycles, values.hippoCyclesToDiscover, Word.Hippo, result);
		
		var followersKilled = HippoFollowersKilled();
		return () => cycles() || followersKilled();
	}

	private static Func<bool> HippoFollowersKilled()
	{
		Action<Follower> wrapper = null!;
		
		wrapper = follower =>
		{
			if (follower.causeOfDeath == CauseOfDeath.KilledByHippo)
			{
				if (!IsBlocked(Word.Hippo))
				{
					data!.hippoFollowersKilled++;
				}
			}
			
			// The goal check runs on every death, including deaths with other causes and deaths
			// while the word is blocked.
			if (data!.hippoFollowersKilled >= values.hippoFollowersKilled)
			{
				wordTreeDiscovery.OnFollowerDied -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnFollowerDied += wrapper;
		
		return () => data!.hippoFollowersKilled >= values.hippoFollowersKilled;
	}

	public static Func<bool> Hungry()
	{
		var followerStarved = HungryFollowerStarved();
		return () => followerStarved();
	}

	/// <summary>
	/// Uses the same cache-and-clamp scheme as Happy, applied to starving followers. After success,
	/// later polls also return false.
	/// </summary>
	private static Func<bool> HungryFollowerStarved()
	{
		data!.hungryFollowersCache ??= new HashSet<Follower>();

		return () =>
		{
			if (IsBlocked(Word.Hungry) || data == null || data.hungryFollowersCache == null)
			{
				return false;
			}

			var total = data.hungryFollowersCount;
			
			foreach (var city in Map.current.cities)
			{
				foreach (var follower in city.followers)
				{
					if (follower.IsStarving && data.hungryFollowersCache.Add(follower))
					{
						total++;
					}
				}
			}

			data.hungryFollowersCount = total;

			var enoughHungry = total >= values.hungryFollowersCount;
			if (enoughHungry)
			{
				data.hungryFollowersCount = values.hungryFollowersCount;
				data.hungryFollowersCache = null;
			}
			
			return enoughHungry;
		};
	}

	/// <summary>
	/// Uses the same either-or scheme as Hippo, with its own cycle and kill counters.
	/// </summary>
	public static Func<bool> Hyena()
	{
		Action<int> result = i => { data!.hyenaCycles = i; };

		var cycles = CycleCounter(data!.hyenaCycles, values.hyenaCyclesToDiscover, Word.Hyena, result);
		
		var followersKilled = HyenaFollowersKilled();
		return () => cycles() || followersKilled();
	}

	private static Func<bool> HyenaFollowersKilled()
	{
		Action<Follower> wrapper = null!;
		
		wrapper = follower =>
		{
			if (follower.causeOfDeath == CauseOfDeath.KilledByHyena)
			{
				if (!IsBlocked(Word.Hyena))
				{
					data!.hyenaFollowersKilled++;
				}
			}
			
			if (data!.hyenaFollowersKilled >= values.hyenaFollowersKilled)
			{
				wordTreeDiscovery.OnFollowerDied -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnFollowerDied += wrapper;
		
		return () => data!.hyenaFollowersKilled >= values.hyenaFollowersKilled;
	}

	/// <summary>
	/// Uses the same either-or scheme as Hippo, with its own cycle and kill counters.
	/// </summary>
	public static Func<bool> Lion()
	{
		Action<int> result = i => { data!.lionCycles = i; };

		var cycles = CycleCounter(data!.lionCycles, values.lionCyclesToDiscover, Word.Lion, result);
		
		var followersKilled = LionFollowersKilled();
		return () => cycles() || followersKilled();
	}

	private static Func<bool> LionFollowersKilled()
	{
		Action<Follower> wrapper = null!;
		
		wrapper = follower =>
		{
			if (follower.causeOfDeath == CauseOfDeath.KilledByLion)
			{
				if (!IsBlocked(Word.Lion))
				{
					data!.lionFollowersKilled++;
				}
			}

			if (data!.lionFollowersKilled >= values.lionFollowersKilled)
			{
				wordTreeDiscovery.OnFollowerDied -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnFollowerDied += wrapper;

		return () => data!.lionFollowersKilled >= values.lionFollowersKilled;
	}

	public static Func<bool> MiddleAged()
	{
		var hasChildGrownToMiddleAged = MiddleAgedChildGrown();
		return () => hasChildGrownToMiddleAged();
	}

	/// <summary>
	/// The handler only collects followers that have grown up into the cache, and the predicate
	/// decides when each one counts. This code never creates the cache: while it is null the
	/// handler ignores followers and the predicate logs an error.
	/// </summary>
	private static Func<bool> MiddleAgedChildGrown()
	{
		Action<Follower> wrapper = null!;

		wrapper = follower =>
		{
			if (!IsBlocked(Word.MiddleAged) && data!.middleAgedFollowerCache is not null)
			{
				data.middleAgedFollowerCache.Add(follower);
			}
		};
		
		wordTreeDiscovery.OnFollowerGrownUp += wrapper;

		return () =>
		{
			if (IsBlocked(Word.MiddleAged))
			{
				return false;
			}

			if (data!.middleAgedFollowerCache is null)
			{
				UnityEngine.Debug.LogError("Middle aged follower cache was null.");
				return false;
			}

			// Matches are gathered into a pooled list and removed after the loop, so the cache is
			// not changed while it is being enumerated.
			var remove = ListPool<Follower>.Instance.Borrow();
			
			foreach (var follower in data.middleAgedFollowerCache)
			{
				if (follower.IsApplicable(Word.MiddleAged))
				{
					data.middleAgedFollowerGrown++;
					remove.Add(follower);
					// The break means a single poll counts at most one follower, even if several
					// in the cache already qualify.
					break;
				}
			}

			foreach (var follower in remove)
			{
				data.middleAgedFollowerCache.Remove(follower);
			}

			// The list goes back to the pool here and must not be used after this point.
			ListPool<Follower>.Instance.Release(remove);
			
			var enough = data.middleAgedFollowerGrown >= values.middleAgedFollowersGrown;
			if (enough)
			{
				// On success the cache is dropped and the handler removed. Later polls then log
				// the null-cache error and return false.
				data.middleAgedFollowerCache = null;
				wordTreeDiscovery.OnFollowerGrownUp -= wrapper;
			}

			return enough;
		};
	}

	public static Func<bool> Obsidian()
	{
		var expertiseLevel = ObsidianExpertiseLevel();
		return () => expertiseLevel();
	}

	private static Func<bool> ObsidianExpertiseLevel()
	{
		Action<ExpertiseType> wrapper = null!;
		
		wrapper = expertiseType =>
		{
			if (expertiseType != ExpertiseType.Mining)
			{
				return;
			}

			if (Counter(data!.obsidianExpertiseLevel, values.obsidianMinExpertiseLevel, Word.Obsidian,
				    out var count))
			{
				wordTreeDiscovery.OnExpertiseLevelGained -= wrapper;
			}

			data.obsidianExpertiseLevel = count;
		};
		
		wordTreeDiscovery.OnExpertiseLevelGained += wrapper;

		return () => data!.obsidianExpertiseLevel >= values.obsidianMinExpertiseLevel;
	}

	/// <summary>
	/// Requires both conditions: enough harbour cities, persisted into oceanHarbourCount through
	/// result, and at least the goal number of fishing-at-sea actions.
	/// </summary>
	public static Func<bool> Ocean()
	{
		Action<int> result = count => { data!.oceanHarbourCount = count; };

		var harbourCount = HarbourCount(data!.oceanHarbourCount, values.oceanHarbourCount, Word.Ocean, result);
		var hasFished = OceanFollowerHasFished();

		return () => harbourCount() && hasFished();
	}
	
	private static Func<bool> OceanFollowerHasFished()
	{
		Action<Task> wrapper = null!;
		
		wrapper = task =>
		{
			// The first FishAtSea action adds one and unsubscribes, with no tier check.
			if (task == Task.FishAtSea)
			{
				data!.oceanFollowersGoneFishing++;
				wordTreeDiscovery.OnFollowerActionPerformed -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnFollowerActionPerformed += wrapper;

		return () => data!.oceanFollowersGoneFishing >= values.oceanFollowersGoneFishing;
	}

	public static Func<bool> Old()
	{
		var diedFromAge = OldFollowersDiedFromAge();
		return () => diedFromAge();
	}

	/// <summary>
	/// Only deaths from old age count, and only while the word is unblocked. The goal check runs on
	/// every death.
	/// </summary>
	private static Func<bool> OldFollowersDiedFromAge()
	{
		Action<Follower> wrapper = null!;
		
		wrapper = follower =>
		{
			if (follower.causeOfDeath == CauseOfDeath.OldAge)
			{
				if (!IsBlocked(Word.Old))
				{
					data!.oldFollowersDiedCount++;
				}
			}

			if (data!.oldFollowersDiedCount >= values.oldFollowersDiedOfAge)
			{
				wordTreeDiscovery.OnFollowerDied -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnFollowerDied += wrapper;
		
		return () => data!.oldFollowersDiedCount >= values.oldFollowersDiedOfAge;
	}

	/// <summary>
	/// The Ostrich word counts successful hunts of antelopes, the mirror image of Antelope.
	/// </summary>
	public static Func<bool> Ostrich() => FollowerHuntCount(AnimalType.Antelope, x => data!.ostrichHuntAntelopeCount += x,
		values.ostrichHuntAntelopeCount);

	public static Func<bool> Overfed()
	{
		var enoughOverfed = OverfedHasEnoughFollowers();
		return () => enoughOverfed();
	}

	/// <summary>
	/// Unlike Happy, the null cache is tested inside the loop. After success the stored count
	/// already equals the goal, so later polls add nothing but still return true.
	/// </summary>
	private static Func<bool> OverfedHasEnoughFollowers()
	{
		data!.overfedFollowersCache ??= new HashSet<Follower>();
		
		return () =>
		{
			if (IsBlocked(Word.Overfed))
			{
				return false;
			}

			var total = data.overfedFollowerCount;

			foreach (var city in Map.current.cities)
			{
				foreach (var follower in city.followers)
				{
					if (follower.IsOverfed && data.overfedFollowersCache is not null && data.overfedFollowersCache.Add(follower))
					{
						total++;
					}
				}
			}

			data.overfedFollowerCount = total;

			var enoughOverfed = total >= values.overfedFollowerCount;
			if (enoughOverfed)
			{
				data.overfedFollowerCount = values.overfedFollowerCount;
				data.overfedFollowersCache = null;
			}

			return enoughOverfed;
		};
	}

	public static Func<bool> Socialise()
	{
		var citiesCreated = SocialiseCitiesCount();
		return () => citiesCreated();
	}

	/// <summary>
	/// Every created city counts toward this word while it is unblocked.
	/// </summary>
	private static Func<bool> SocialiseCitiesCount()
	{
		Action<City> wrapper = null!;
		
		wrapper = city =>
		{
			if (Counter(data!.socializeCitiesCount, values.socializeCitiesCreated, Word.Socialise, out var count))
			{
				wordTreeDiscovery.OnCityCreated -= wrapper;
			}

			data.socializeCitiesCount = count;
		};
		
		wordTreeDiscovery.OnCityCreated += wrapper;

		return () => data!.socializeCitiesCount >= values.socializeCitiesCreated;
	}

	public static Func<bool> Trade()
	{
		var citiesCreated = TradeCityCount();
		return () => citiesCreated();
	}

	/// <summary>
	/// This counter is independent of Socialise's even though both count every created city.
	/// </summary>
	private static Func<bool> TradeCityCount()
	{
		Action<City> wrapper = null!;
		
		wrapper = city =>
		{
			if (Counter(data!.tradeCitiesCreated, values.tradeCitiesCreated, Word.Trade, out var count))
			{
				wordTreeDiscovery.OnCityCreated -= wrapper;
			}

			data.tradeCitiesCreated = count;
		};
		
		wordTreeDiscovery.OnCityCreated += wrapper;

		return () => data!.tradeCitiesCreated >= values.tradeCitiesCreated;
	}

	public static Func<bool> Unhappy()
	{
		var enoughUnhappy = UnhappyHasEnoughFollowers();
		return () => enoughUnhappy();
	}

	private static Func<bool> UnhappyHasEnoughFollowers()
	{
		data!.unhappyFollowersCache ??= new HashSet<Follower>();

		return () =>
		{
			if (IsBlocked(Word.Unhappy) || data == null || data.unhappyFollowersCache == null)
			{
				return false;
			}
			
			var total = data.unhappyFollowersCount;
			
			foreach (var city in Map.current.cities)
			{
				foreach (var follower in city.followers)
				{
					if (follower.IsUnhappy && data.unhappyFollowersCache.Add(follower))
					{
						total++;
					}
				}
			}

			data.unhappyFollowersCount = total;

			var enoughUnhappy = total >= values.unhappyMinFollowerCount;
			if (enoughUnhappy)
			{
				data.unhappyFollowersCount = values.unhappyMinFollowerCount;
				data.unhappyFollowersCache = null;
			}
			
			return enoughUnhappy;
		};
	}

	/// <summary>
	/// Also requires Obsidian to have been discovered, which is checked through WordDiscovery each
	/// time the predicate runs.
	/// </summary>
	public static Func<bool> Volcanic()
	{
		var cityBuiltOnVolcanicIsland = VolcanicCityBuilt();
		return () => cityBuiltOnVolcanicIsland() && WordDiscovery.instance.IsWordDiscovered(Word.Obsidian);		
	}

	private static Func<bool> VolcanicCityBuilt()
	{
		Action<City> wrapper = null!;

		// The first city built on a volcanic island while the word is unblocked adds one and
		// unsubscribes.
		wrapper = city =>
		{
			if (!IsBlocked(Word.Volcanic) && city.island.isVolcanic)
			{
				data!.volcanicCitiesBuilt++;
				wordTreeDiscovery.OnCityCreated -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnCityCreated += wrapper;

		return () => data!.volcanicCitiesBuilt >= values.volcanicCitiesBuilt;
	}

	public static Func<bool> War()
	{
		var numWarsEnded = WarCount();
		return () => numWarsEnded();
	}

	/// <summary>
	/// Each war that ends adds one while the word is unblocked.
	/// </summary>
	private static Func<bool> WarCount()
	{
		Action wrapper = null!;
		
		wrapper = () =>
		{
			if (Counter(data!.warWarsEndedCount, values.warEndedCount, Word.War, out var count))
			{
				wordTreeDiscovery.OnWarEnded -= wrapper;
			}

			data.warWarsEndedCount = count;
		};
		
		wordTreeDiscovery.OnWarEnded += wrapper;

		return () => data!.warWarsEndedCount >= values.warEndedCount;
	}

	public static Func<bool> Young()
	{
		var hasChildBecomeFollower = YoungChildBecomeFollower();
		return () => hasChildBecomeFollower();
	}

	/// <summary>
	/// Every grown-up event adds one while the word is unblocked. The goal check runs on each
	/// event, so a stored count already at the goal unsubscribes on the first event.
	/// </summary>
	private static Func<bool> YoungChildBecomeFollower()
	{
		Action<Follower> wrapper = null!;

		wrapper = _ =>
		{
			if (!IsBlocked(Word.Young))
			{
				data!.youngFollowersGrownUp++;
			}

			if (data!.youngFollowersGrownUp >= values.youngFollowersGrownUp)
			{
				wordTreeDiscovery.OnFollowerGrownUp -= wrapper;
			}
		};
		
		wordTreeDiscovery.OnFollowerGrownUp += wrapper;

		return () => data!.youngFollowersGrownUp >= values.youngFollowersGrownUp;
	}
}
