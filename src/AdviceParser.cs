/*
 * Builds advisor sentences from random localized fragments. Each public method joins text from a
 * random key under a category prefix with pieces picked from comma-separated localized values.
 * Predictions put a positive or negative opener before a category sentence, and city predictions
 * append the city name. Doctrine and ambition advice use a random sentence as a format string and
 * fill it with a noun and a name.
 */
using UnityEngine;
using SmartLocalization;
using System.Linq;

public static class AdviceParser {
	
	public static string GetPredictionDrySeasonStarting() {
		return (string.Format("{0} {1}", CreateNegativePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_DRYSEASON_STARTING_")));
	}

	public static string GetPredictionDrySeasonEnding() {
		return (string.Format("{0} {1}", CreatePositivePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_DRYSEASON_ENDING_")));
	}

	public static string GetPredictionRainSeasonStarting() {
		return (string.Format("{0} {1}", CreatePositivePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_RAINSEASON_STARTING_")));
	}

	public static string GetPredictionRainSeasonEnding() {
		return (string.Format("{0} {1}", CreateNegativePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_RAINSEASON_ENDING_")));
	}

	/// <summary>
	/// Produces "&lt;opener&gt; &lt;category text&gt; &lt;city name&gt;." and returns an empty
	/// string for a null city; the three city predictions below follow the same pattern.
	/// </summary>
	public static string GetPredictionStarvation(City city) {
		if (city == null) return string.Empty;
		return (string.Format("{0} {1} {2}.", CreateNegativePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_STARVATION_"), city.CityName));
	}

	public static string GetPredictionNoStarvation(City city) {
		if (city == null) return string.Empty;
		return (string.Format("{0} {1} {2}.", CreatePositivePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_NOSTARVATION_"), city.CityName));
	}

	public static string GetPredictionNoFoodShortage(City city) {
		if (city == null) return string.Empty;
		return (string.Format("{0} {1} {2}.", CreatePositivePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_NOFOODSHORTAGE_"), city.CityName));
	}

	public static string GetPredictionFoodShortage(City city) {
		if (city == null) return string.Empty;
		return (string.Format("{0} {1} {2}.", CreateNegativePrediction(), RandomTextFromCategory("ADVISOR_PREDICTION_FOODSHORTAGE_"), city.CityName));
	}

	public static string GetGeneralDoctrineAdvice(DoctrineType doctrine) {
		// The chosen sentence is itself a format string: {0} receives a random noun for the
		// doctrine and {1} the doctrine's localized name.
		string sentence = RandomTextFromCategory("ADVISOR_GENERAL_DOCTRINE_SENTENCE_");
		switch (doctrine) {
			case DoctrineType.Flexible:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_GENERAL_FLEXIBLE_NOUN", ','), LocalizationUtility.GetTextValue("GENERAL_DOCTRINE_FLEXIBLE")));
			case DoctrineType.Hegemony:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_GENERAL_HEGEMONY_NOUN", ','), LocalizationUtility.GetTextValue("GENERAL_DOCTRINE_HEGEMONY")));
			case DoctrineType.Maintainers:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_GENERAL_MAINTAINERS_NOUN", ','), LocalizationUtility.GetTextValue("GENERAL_DOCTRINE_MAINTAINERS")));
			case DoctrineType.Preservers:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_GENERAL_PRESERVERS_NOUN", ','), LocalizationUtility.GetTextValue("GENERAL_DOCTRINE_PRESERVERS")));
			case DoctrineType.Profiteers:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_GENERAL_PROFITEERS_NOUN", ','), LocalizationUtility.GetTextValue("GENERAL_DOCTRINE_PROFITEERS")));
			case DoctrineType.United:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_GENERAL_UNITED_NOUN", ','), LocalizationUtility.GetTextValue("GENERAL_DOCTRINE_UNITED")));
			// Undefined, Count and any doctrine without a case pass the unformatted sentence to
			// LogError and return its result.
			default:
				return sentence.LogError();
		}
	}

	public static string GetCityAmbitionAdvice(City city, Need need) {
		// Here {0} is the need's noun and {1} is city.name, the object name, whereas the
		// predictions use CityName.
		string sentence = RandomTextFromCategory("ADVISOR_CITY_AMBITION_SENTENCE_");
		switch (need) {
			// Abundance shares the sustenance noun key with Sustenance.
			case Need.Abundance:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_CITY_AMBITION_NOUN_SUSTENANCE", ','), city.name));
			case Need.Esteem:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_CITY_AMBITION_NOUN_ESTEEM", ','), city.name));
			case Need.Fellowship:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_CITY_AMBITION_NOUN_FELLOWSHIP", ','), city.name));
			case Need.Offspring:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_CITY_AMBITION_NOUN_OFFSPRING", ','), city.name));
			case Need.Safety:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_CITY_AMBITION_NOUN_SAFETY", ','), city.name));
			case Need.Sustenance:
				return (string.Format(sentence, RandomTextValueFromKey("ADVISOR_CITY_AMBITION_NOUN_SUSTENANCE", ','), city.name));
			// Needs without a case log an error and return an empty string.
			default:
				Debug.LogError("Missing need when creating City Ambition Advice.");
				return string.Empty;
		}
	}

	/// <summary>
	/// The opener is a random start sentence, a random positive adjective and a random conjunction,
	/// joined by spaces; the negative opener differs only in its adjective key.
	/// </summary>
	static string CreatePositivePrediction() {
		return (string.Format("{0} {1} {2}", RandomTextFromCategory("ADVISOR_PREDICTION_SENTENCE_START_"), RandomTextValueFromKey("ADVISOR_PREDICTION_ADJECTIVE_POSITIVE", ','), RandomTextValueFromKey("ADVISOR_PREDICTION_CONJUNCTION", ',')));
	}

	static string CreateNegativePrediction() {
		return (string.Format("{0} {1} {2}", RandomTextFromCategory("ADVISOR_PREDICTION_SENTENCE_START_"), RandomTextValueFromKey("ADVISOR_PREDICTION_ADJECTIVE_NEGATIVE", ','), RandomTextValueFromKey("ADVISOR_PREDICTION_CONJUNCTION", ',')));
	}

	/// <summary>
	/// Picks a random key among those in the category named by the prefix and returns its localized
	/// text; an empty category leaves the array empty and the indexing throws.
	/// </summary>
	static string RandomTextFromCategory(string key) {
		var langMan = SmartLocalization.LanguageManager.Instance;
		var keys = langMan.GetKeysWithinCategory(key).ToArray();
		string nounKey = keys[UnityEngine.Random.Range(0, keys.Length)];
		return LocalizationUtility.GetTextValue(nounKey);
	}

	/// <summary>
	/// Splits one localized value on the separator and returns a random piece, e.g. "a,b,c" gives
	/// "a", "b" or "c"; spaces next to the commas are kept.
	/// </summary>
	static string RandomTextValueFromKey(string key, char separator) {
		string value = LocalizationUtility.GetTextValue(key);
		string[] parts = value.Split(separator).ToArray();
		return parts[UnityEngine.Random.Range(0, parts.Length)];
	}

}
