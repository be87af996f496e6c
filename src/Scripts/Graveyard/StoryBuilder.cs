/*
 * Builds a graveyard story from end-of-game statistics: GenerateStory picks the long or short
 * layout by play time, and each slot draws from a StoryBuilderData sentence pool through
 * SelectSentence. The tables give the keys sentences can be tied to, namely event rates with a
 * Low, High or Default suffix, start locations and causes of death. ReadArgument resolves a
 * placeholder to a Properties entry or, when written with parentheses, to a public static method
 * called by reflection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

public static partial class StoryBuilder
{
	public static string GenerateStory(StoryBuilderSettings settings, StoryBuilderData data, StatisticsData statistics)
	{
		// Reaching the threshold counts as long: with longGameMinutes 30, exactly 30 minutes gives
		// the long story.
		return (statistics.minutesPlayed >= settings.longGameMinutes)
			? GenerateLongStory(settings, data, statistics)
			: GenerateShortStory(settings, data, statistics);
	}

	public static string GenerateLongStory (StoryBuilderSettings settings, StoryBuilderData data, StatisticsData statistics)
	{
		// Headline, a blank line, four sentences joined by spaces into one paragraph, a blank
		// line, then the outro.
		return String.Format(
			"{0}\n\n{1} {2} {3} {4}\n\n{5}",
			SelectSentence(settings, data, statistics, data.longGameHeadline),
			SelectSentence(settings, data, statistics, data.longGameLocation),
			SelectSentence(settings, data, statistics, data.longGameEvent1),
			SelectSentence(settings, data, statistics, data.longGameEvent2),
			SelectSentence(settings, data, statistics, data.longGameCauseOfDeath),
			SelectSentence(settings, data, statistics, data.longGameOutro)
		).TrimSpaces();
	}
	    
	public static string GenerateShortStory (StoryBuilderSettings settings, StoryBuilderData data, StatisticsData statistics)
	{
		return String.Format(
			"{0}\n\n{1} {2}",
			SelectSentence(settings, data, statistics, data.shortGameHeadline),
			SelectSentence(settings, data, statistics, data.shortGameMessage),
			SelectSentence(settings, data, statistics, data.shortGameOutro)
			).TrimSpaces();
	}



	private static IEnumerable<string> DescendingRatioKeysFromStatistics (StoryBuilderSettings settings, StatisticsData statistics)
	{
		// Bounds here are inclusive, so with the 0.5 to 2 band a rate of exactly 2 gets High and
		// exactly 0.5 gets Low.
		Func<float, string> ratioSuffix = x =>
			x <= settings.defaultEventRate.min ? "Low" :
				x >= settings.defaultEventRate.max ? "High" : "Default";
		
		// Keys are ordered by distance from a rate of 1: Wars at 2.5 (distance 1.5) comes before
		// Faith at 0.9 (distance 0.1), yielding WarsHigh then FaithDefault.
		return KeyToEventRate.OrderByDescending(pair => (1-pair.Value(settings, statistics)).Abs())
			.Select (pair => pair.Key + ratioSuffix(pair.Value(settings, statistics)));
	}



	private static string ReadArgument (StatisticsData statistics, string str)
	{
		var type = typeof(StoryBuilder);

		// "Random(a, b)" splits into "Random", "a, b" and an empty trailing entry, while a bare
		// name such as "LastCityName" stays a single entry.
		var splits = str.Split('(', ')');

		if (splits.Length == 0)
			return str;
		else if (splits.Length == 1)
			return Properties.Lookup(splits[0]).Select (f => f(statistics)).FromMaybe(() =>
				("[Error: could not find a argument with the name " + splits[0] + "]").LogError());
		else
		{
			var method = type.GetMethod(splits[0]);
			    
			if (method == null)
				return ("[Error: could not find a argument with the name " + splits[0] + "]").LogError();
			else
			{
				var parameters = splits[1].Split(',').Select (s => s.Trim()).ToArray();
				// Wrapping the trimmed parts as one element passes the whole string array as a
				// single argument, fitting a method like Random that takes one string[].
				object[] args = { parameters };
				return method.Invoke(type, args) as string;
			}
		}
	}

	public static IEnumerable<string> AvailableKeys()
	{
		// With the tables shown this yields 40 keys: Default, six cause-of-death keys, three
		// start-location keys and every rate key with each suffix, such as WarsLow, WarsHigh and
		// WarsDefault.
		return Enumerable.Empty<string>()
			.Concat(Enumerable.Repeat("Default", 1))
			.Concat(KeyToCausesOfDeath	.Keys)
			.Concat(KeyToStartLocation	.Keys)
			.Concat(KeyToEventRate.Keys.SelectMany(key => EventRateSuffixes.Keys.Select(suffix => key + suffix)));
	}

	static float Rate(float defaultEventsPerHour, float minutes, int eventCount)
	{
		// 15 wars in 45 minutes is 20 per hour, or 2 against a default of 10; zero minutes gives
		// infinity, or NaN when the count is also zero.
		var hours = (minutes / 60);
		var eventsPerHour = eventCount / hours;
		return (eventsPerHour / defaultEventsPerHour);
	}

	public static Maybe<AnimalType> CauseOfDeathToAnimalType(CauseOfDeath causeOfDeath)
	{
		switch (causeOfDeath)
		{
			case CauseOfDeath.KilledByHippo:   return Maybe.Just(AnimalType.Hippo);
			case CauseOfDeath.KilledByHyena:   return Maybe.Just(AnimalType.Hyena);
			case CauseOfDeath.KilledByLion:    return Maybe.Just(AnimalType.Lion);
			default:                           return Maybe.Nothing;
		}
	}
	


	public static string Random(string[] args)
	{
		return args.RandomElementOrDefault();
	}

	

	/// <summary>
	/// Strict bounds: with the 0.5 to 2 band, 0.4 is Low, 0.5 and 2 are Default, 2.1 is High; NaN
	/// matches none.
	/// </summary>
	public static Dictionary<string, Func<StoryBuilderSettings, float, bool>> EventRateSuffixes =
		new Dictionary<string, Func<StoryBuilderSettings, float, bool>>
		{
			{"Low",		(settings, rate) => rate <  settings.defaultEventRate.min},
			{"High",	(settings, rate) => rate >  settings.defaultEventRate.max},
			{"Default",	(settings, rate) => rate >= settings.defaultEventRate.min && rate <= settings.defaultEventRate.max}
		};

	public static Dictionary<string, Func<StoryBuilderSettings, StatisticsData, float>> KeyToEventRate =
		new Dictionary<string, Func<StoryBuilderSettings, StatisticsData, float>>
		{
			{"Faith",			(settings, stats) => stats.faithMedian},
			{"Commandments",	(settings, stats) => Rate(settings.defaultCommandmentsPerHour,	stats.minutesPlayed, stats.commandmentCount)},
			{"Monuments",		(settings, stats) => Rate(settings.defaultMonumentsPerHour,		stats.minutesPlayed, stats.monumentCount)},
			{"Blessings",		(settings, stats) => Rate(settings.defaultBlessingsPerHour,		stats.minutesPlayed, stats.blessingCount)},
			{"Condemnations",	(settings, stats) => Rate(settings.defaultCondemnationsPerHour,	stats.minutesPlayed, stats.condemnationCount)},
			{"Wars",			(settings, stats) => Rate(settings.defaultWarsPerHour,			stats.minutesPlayed, stats.warCount)},
			{"Alliances",		(settings, stats) => Rate(settings.defaultAlliancesPerHour,		stats.minutesPlayed, stats.allianceCount)},
			{"AdvicesFollowed",	(settings, stats) => Rate(settings.defaultAdvicesFollowedPerHour, stats.minutesPlayed, stats.adviceFollowedCount)},
			{"FollowersRenamed",(settings, stats) => Rate(settings.defaultFollowersRenamedPerHour,stats.minutesPlayed, stats.followerRenamedCount)},
			{"CitiesRenamed",	(settings, stats) => Rate(settings.defaultCitiesRenamedPerHour,	stats.minutesPlayed, stats.cityRenamedCount)}
		};

	public static Dictionary<string, SentencePredicate> KeyToStartLocation =
		new Dictionary<string, SentencePredicate>
		{
			{"StartLocationDesert",		(_, stats) => stats.startLocation == Tile.Type.Desert},
			{"StartLocationJungle",		(_, stats) => stats.startLocation.IsJungle()},
			{"StartLocationSavannah",	(_, stats) => stats.startLocation == Tile.Type.Savannah}
		};

	public static Dictionary<string, SentencePredicate> KeyToCausesOfDeath =
		new Dictionary<string, SentencePredicate>
		{
			{"KilledByOldAge",				(_, stats) => stats.lastCauseOfDeath == CauseOfDeath.OldAge},
			{"KilledByCommandment",			(_, stats) => stats.lastCauseOfDeath == CauseOfDeath.NotAllowedToEat},
			{"KilledByStarvation",			(_, stats) => stats.lastCauseOfDeath == CauseOfDeath.NoFood
															|| stats.lastCauseOfDeath == CauseOfDeath.NotAllowedToEat},
			{"KilledByStarvationNoFoodLeft",(_, stats) => stats.lastCauseOfDeath == CauseOfDeath.NoFood},
			{"KilledByStarvationNotAllowedToEat", (_, stats) => stats.lastCauseOfDeath == CauseOfDeath.NotAllowedToEat},
			{"KilledByAnimal",				(_, stats) => EnumHelper.Values<CauseOfDeath>().Where(x => CauseOfDeathToAnimalType(x).HasValue).Contains(stats.lastCauseOfDeath)}
		};

	public static Dictionary<string, Func<StatisticsData, string>> Properties =
		new Dictionary<string, Func<StatisticsData, string>>
		{
			{"LastFollowerName",           stats => stats.lastFollowerName},
			{"LastCityName",               stats => stats.lastCityName},
			{"LastKillingAnimalPlural",    stats => CauseOfDeathToAnimalType(stats.lastCauseOfDeath)
													.Select(animal => animal.ToString().ToLower() + "s")
														.FromMaybe("[Error: cause of death doesn't match the last killing animal]")},
			{"LastKillingAnimalPluralCapitalized", stats => CauseOfDeathToAnimalType(stats.lastCauseOfDeath)
													.Select(animal => animal.ToString() + "s")
														.FromMaybe("[Error: cause of death doesn't match the last killing animal]")}
		};

	public delegate bool SentencePredicate (StoryBuilderSettings settings, StatisticsData statistics);
}
