using System.Linq;
using System.Text.RegularExpressions;

public static partial class StoryBuilder
{
	// An argument in a sentence's format: {LastCityName} or {Random(first, second, third)}
	private static readonly Regex ArgumentPattern = new Regex(@"\{([^{}]*)\}");

	/// <summary>
	/// Picks one of the sentences whose key fits the statistics best: a matching cause of death or start location,
	/// else the event rate that stands out most, else "Default"; then fills in its arguments.
	/// </summary>
	public static string SelectSentence(StoryBuilderSettings settings, StoryBuilderData data, StatisticsData statistics, StoryBuilderData.Sentence[] sentences)
	{
		if (sentences == null || sentences.Length == 0)
			return string.Empty;

		var keys = KeyToCausesOfDeath.Concat(KeyToStartLocation)
			.Where(pair => pair.Value(settings, statistics))
			.Select(pair => pair.Key)
			.Concat(DescendingRatioKeysFromStatistics(settings, statistics))
			.Concat(Enumerable.Repeat("Default", 1));

		foreach (var key in keys)
		{
			var candidates = sentences.Where(sentence => sentence.key == key).ToArray();
			if (candidates.Length > 0)
			{
				var sentence = candidates[UnityEngine.Random.Range(0, candidates.Length)];
				return ArgumentPattern.Replace(sentence.format, match => ReadArgument(statistics, match.Groups[1].Value));
			}
		}

		return string.Empty;
	}
}
