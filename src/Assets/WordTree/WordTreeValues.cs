/*
 * Designer-tuned asset holding the tier thresholds and, for each word, an unlock threshold and the
 * tier it belongs to. Its static helpers read the shared Values.wordTree instance rather than any
 * asset they are called on. They map a word to its tier and to the localization keys that describe
 * its requirements.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using Logs;

[CreateAssetMenu(fileName = "WordTreeValues", menuName = "Values/Word Tree Values", order = 21)]
public class WordTreeValues : ScriptableObject {

	/// <summary>
	/// WordTreeDiscovery reads element tier + 1 as the count needed for the next tier: with {0, 4,
	/// 10} the tier becomes 1 at four words and 2 at ten. The array needs at least two elements,
	/// because tier 0 is compared against element 1.
	/// </summary>
	[Header("Tiers")][Tooltip("How many words need to be unlocked to move on to each tier. Element = Tier.")]
	public int[] wordsNeeded;
	
	[Space][Header("Alliance")][Tooltip("How many alliances has to have formed to unlock word.")]
	public int allianceNumFormed;
	/// <summary>
	/// Each tier field is read through GetWordTier; headers only group fields in the inspector, so
	/// some tier fields sit under a neighbouring word's header.
	/// </summary>
	public int allianceTier;
	public int antelopeTier;
	[Header("Antelope")][Tooltip("How many cycles has to pass until Antelope is discovered. (Unless start word)")]
	public int antelopeHuntOstrichCount = 5;
	
	[Header("Coast")][Tooltip("How many cities with harbours has to been created to unlock coast?")]
	public int coastHarbourCount;
	public int coastTier;
	
	[Header("Death")][Tooltip("How many followers has to suffer death to unlock Death?")]
	public int deathFollowersDie;
	public int deathTier;
	public int farmTier;
	
	[Header("Farm")][Tooltip("Minimum Granary expertise level required to discover farm word.")]
	public int farmExpertiseLevel = 3;
	[Header("Fish")]
	public int fishCityWithHarbour = 1;
	public int fishTier = 3;
	
	[Header("Gems")][Tooltip("Minimum Mining expertise level required to discover Gems word.")]
	public int gemsExpertiseLevel;
	public int gemsTier;
	
	[Header("Gold")][Tooltip("Minimum Mining expertise level required to discover Gems word.")]
	public int goldExpertiseLevel;
	public int goldTier;
	
	[Header("Happy")][Tooltip("Minimum number of happy followers at the same time to unlock Happy.")]
	public int happyMinFollowerCount;
	public int happyTier;
	
	[Header("Hippo")][Tooltip("How many cycles has to pass until Hippo is discovered.")]
	public int hippoCyclesToDiscover = 1;
	[Tooltip("How many followers needs to suffer death by hippo before word is discovered.")]
	public int hippoFollowersKilled;
	public int hippoTier;
	
	[Header("Hungry")][Tooltip("How many followers need to suffer death by starvation to unlock Hungry.")]
	public int hungryFollowersCount;
	public int hungryTier;
	
	[Header("Hyena")][Tooltip("How many cycles has to pass until Hyena is discovered.")]
	public int hyenaCyclesToDiscover = 3;
	[Tooltip("How many followers needs to suffer death by hyena before word is discovered.")]
	public int hyenaFollowersKilled;
	public int hyenaTier;
	
	[Header("Lion")][Tooltip("How many cycles has to pass until Lion is discovered.")]
	public int lionCyclesToDiscover = 3;
	[Tooltip("How many followers needs to suffer death by lion before word is discovered.")]
	public int lionFollowersKilled;
	public int lionTier;
	
	[Header("MiddleAged")]
	public int middleAgedFollowersGrown = 1;
	public int middleAgedTier;
	/// <summary>
	/// Sits under the MiddleAged header, yet it pairs with the Ocean counter of the same name in
	/// WordTreeData.
	/// </summary>
	public int oceanFollowersGoneFishing = 1;

	[Header("Obsidian")][Tooltip("Whats the minimun Mining expertise level needed to count a city.")]
	public int obsidianMinExpertiseLevel;
	public int obsidianTier;
	
	[Header("Ocean")][Tooltip("How many harbours are required to fulfill condition.")]
	public int oceanHarbourCount;
	public int oceanTier;
	
	[Header("Old")][Tooltip("How many followers need to die of old age to unlock Old.")]
	public int oldFollowersDiedOfAge;
	public int oldTier;
	
	[Header("Ostrich")][Tooltip("How many cycles has to pass until Ostrich is discovered. (Unless start word)")]
	public int ostrichHuntAntelopeCount = 5;
	public int ostrichTier;
	
	[Header("Overfed")][Tooltip("How many followers needs to be overfed at the same time to unlock Overfed word.")]
	public int overfedFollowerCount;
	public int overfedTier;
	
	[Header("Volcanic")]
	public int volcanicCitiesBuilt = 1;
	public int volcanicTier;
	
	[Header("Socialize")][Tooltip("How many cities needs to be created to unlock Socilize")]
	public int socializeCitiesCreated;
	public int socialiseTier;

	[Header("Trade")][Tooltip("How many cities needs to be created to unlock Trade")]
	public int tradeCitiesCreated;
	public int tradeTier;
	
	[Header("Unhappy")][Tooltip("Minimum number of unhappy followers at the same time to unlock Unhappy.")]
	public int unhappyMinFollowerCount;
	public int unhappyTier;
	
	[Header("War")]
	[Tooltip("How many wars needs to be completed to fulfill condition?")]
	public int warEndedCount;
	public int warTier;
	
	[Header("Young")][Tooltip("How many young must have grown up and moved into a hut to unlock Young word.")]
	public int youngFollowersGrownUp;
	public int youngTier;

	
	/// <summary>
	/// Returns int.MinValue for a word with no case, which sorts below every real tier.
	/// </summary>
	public static int GetWordTier(Word word) {
		var v = Values.wordTree;
		switch(word) {
			case Word.Alliance:
				return v.allianceTier;
			case Word.Antelope:
				return v.antelopeTier;
			case Word.Coast:
				return v.coastTier;
			case Word.Death:
				return v.deathTier;
			case Word.Farm:
				return v.farmTier;
			case Word.Fish:
				return v.fishTier;
			case Word.Gems:
				return v.gemsTier;
			case Word.Gold:
				return v.goldTier;
			case Word.Happy:
				return v.happyTier;
			case Word.Hippo:
				return v.hippoTier;
			case Word.Hungry:
				return v.hungryTier;
			case Word.Hyena:
				return v.hyenaTier;
			case Word.Lion:
				return v.lionTier;
			case Word.MiddleAged:
				return v.middleAgedTier;
			case Word.Obsidian:
				return v.obsidianTier;
			case Word.Ocean:
				return v.oceanTier;
			case Word.Old:
				return v.oldTier;
			case Word.Ostrich:
				return v.ostrichTier;
			case Word.Overfed:
				return v.overfedTier;
			case Word.Socialise:
				return v.socialiseTier;
			case Word.Trade:
				return v.tradeTier;
			case Word.Unhappy:
				return v.unhappyTier;
			case Word.Volcanic:
				return v.volcanicTier;
			case Word.War:
				return v.warTier;
			case Word.Young:
				return v.youngTier;
		}

		return int.MinValue;
	}

	/// <summary>
	/// Builds the requirement localization keys for a word. Most words get one key, while Hippo,
	/// Hyena, Lion, Ocean and Volcanic get two because their requirements have two parts.
	/// </summary>
	public static List<string> GetLocalizationKeys(Word word) {
		// A new list is made on each call, so callers may keep or change it.
		var list = new List<string>();
		
		switch(word) {
			case Word.Alliance:
				list.Add("WORDTREE_REQUIREMENT_ALLIANCE_NUMFORMED");
				break;
			case Word.Antelope:
				list.Add("WORDTREE_REQUIREMENT_ANTELOPE_CYCLES");
				break;
			case Word.Coast:
				list.Add("WORDTREE_REQUIREMENT_COAST_NUMHARBOURS");
				break;
			case Word.Death:
				list.Add("WORDTREE_REQUIREMENT_DEATH_DEADFOLLOWERS");
				break;
			case Word.Farm:
				list.Add("WORDTREE_REQUIREMENT_FARM_EXPLEVEL");
				break;
			case Word.Fish:
				list.Add("WORDTREE_REQUIREMENT_FISH_HARBOUR");
				break;
			case Word.Gems:
				list.Add("WORDTREE_REQUIREMENT_GEMS_EXPLEVEL");
				break;
			case Word.Gold:
				list.Add("WORDTREE_REQUIREMENT_GOLD_EXPLEVEL");
				break;
			case Word.Happy:
				list.Add("WORDTREE_REQUIREMENT_HAPPY_NUMHAPPY");
				break;
			case Word.Hippo:
				list.Add("WORDTREE_REQUIREMENT_HIPPO_CYCLES");
				list.Add("WORDTREE_REQUIREMENT_HIPPO_FOLLOWERSKILLED");
				break;
			case Word.Hungry:
				list.Add("WORDTREE_REQUIREMENT_HUNGRY_NUMSTARVED");
				break;
			case Word.Hyena:
				list.Add("WORDTREE_REQUIREMENT_HYENA_CYCLES");
				list.Add("WORDTREE_REQUIREMENT_HYENA_FOLLOWERSKILLED");
				break;
			case Word.Lion:
				list.Add("WORDTREE_REQUIREMENT_LION_CYCLES");
				list.Add("WORDTREE_REQUIREMENT_LION_FOLLOWERSKILLED");
				break;
			case Word.MiddleAged:
				list.Add("WORDTREE_REQUIREMENT_MIDDLEAGED_CHILDGROWN");
				break;
			case Word.Obsidian:
				list.Add("WORDTREE_REQUIREMENT_OBSIDIAN_EXPLEVEL");	
				break;
			case Word.Ocean:
				list.Add("WORDTREE_REQUIREMENT_OCEAN_NUMHARBOURS");
				list.Add("WORDTREE_REQUIREMENT_OCEAN_HASFISHED");
				break;
			case Word.Old:
				list.Add("WORDTREE_REQUIREMENT_OLD_DIEDOFAGE");
				break;
			case Word.Ostrich:
				list.Add("WORDTREE_REQUIREMENT_OSTRICH_CYCLES");
				break;
			case Word.Overfed:
				list.Add("WORDTREE_REQUIREMENT_OVERFED_NUMOVERFED");
				break;
			case Word.Socialise:
				list.Add("WORDTREE_REQUIREMENT_SOCIALISE_NUMCITIES");
				break;
			case Word.Trade:
				list.Add("WORDTREE_REQUIREMENT_TRADE_NUMCITIES");
				break;
			case Word.Unhappy:
				list.Add("WORDTREE_REQUIREMENT_UNHAPPY_NUMUNHAPPY");
				break;
			case Word.Volcanic:
				list.Add("WORDTREE_REQUIREMENT_VOLCANIC_CITYBUILT");
				list.Add("WORDTREE_REQUIREMENT_VOLCANIC_OBSIDIANUNLOCKED");
				break;
			case Word.War:
				list.Add("WORDTREE_REQUIREMENT_WAR_WARSENDED");
				break;
			case Word.Young:
				list.Add("WORDTREE_REQUIREMENT_YOUNG_CHILDRENGROWN");
				break;
			// Words without their own case get the start-word key; GetWordTier returns
			// int.MinValue for the same words.
			default:
				list.Add("WORDTREE_REQUIREMENT_STARTWORD");
				break;
		}

		return list;
	}
}
