/*
 * Hands out localized advisor advice keys, chosen by doctrine, need and amount. Initialize loads
 * every key under startKey into a pool of fresh keys and copies the per-doctrine topic lists from
 * the advisor values. Each lookup narrows a key list by case-sensitive substring matches on
 * upper-cased enum names, picks a fresh key at random, and moves it from the fresh pool to the
 * used list. When no fresh key matches, the used list is searched instead and its first match is
 * moved to the end, so repeats cycle from the least recently used. TopicIsUsed lets callers move a
 * key between the two lists by hand.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;

public class AdviceHolder : MonoBehaviour {
	public string startKey = "ADVISORS_ADVICE_";
	private AdvisorValues aValues;

	/// <summary>
	/// Fresh keys not yet handed out; the methods below move each key between this list and
	/// UsedAdviceKeys.
	/// </summary>
	private List<string> AdviceKeys = new List<string>();
	/// <summary>
	/// Keys already handed out, ordered from least to most recently reused, since reuse takes index
	/// 0 and re-appends it.
	/// </summary>
	private List<string> UsedAdviceKeys = new List<string>();
	[System.NonSerialized]
	public Dictionary<DoctrineType, List<AdviceTopic>> doctrineTopics = new Dictionary<DoctrineType, List<AdviceTopic>>();

	[System.Serializable]
	public struct DoctrineTopicHolder {
		public DoctrineType Doctrine;
		public List<AdviceTopic> Topics;
	}

	public enum Amount {
		Low,
		Medium,
		High,
		Unassigned
	}

	[System.Serializable]
	public struct AdviceTopic {
		public Need need;
		public Amount amount;
		public int importance;
	}

	/// <summary>
	/// Must run once before any lookup; a second call throws because Dictionary.Add rejects a
	/// doctrine already present, and a doctrine listed twice in DoctrineTopics throws the same way.
	/// </summary>
	public void Initialize(AdvisorManager aManager) {
		var langMan = SmartLocalization.LanguageManager.Instance;
		this.AdviceKeys = langMan.GetKeysWithinCategory(this.startKey);
		this.aValues = aManager.advisorValues;
		for (int i = 0; i < this.aValues.DoctrineTopics.Count; i++) {
			this.doctrineTopics.Add(aValues.DoctrineTopics[i].Doctrine, aValues.DoctrineTopics[i].Topics);
		}

	}

	public string GetRandomAdviceFromDoctrine(DoctrineType doctrine, bool Translate) {
		if (doctrine == DoctrineType.Undefined || doctrine == DoctrineType.Count) {
			return "WARNING: Undefined Doctrine,\n cannot get advice.";
		}

		// The dictionary indexer throws if Initialize gave this doctrine no entry, and for an
		// empty topic list Random.Range(0, 0) returns 0, so the indexing throws too.
		List<AdviceTopic> doctrineAdvice = this.doctrineTopics[doctrine];
		var randomInt = UnityEngine.Random.Range(0, doctrineAdvice.Count);
		return GetAdviceForTopic(doctrine, doctrineAdvice[randomInt], Translate);
	}

	/// <summary>
	/// Filters fresh keys by doctrine, then by need and amount where they are set. An Unassigned
	/// need or amount is not used as a filter; it is replaced by a random value drawn from this
	/// doctrine's topics, which only shows up in the warning text.
	/// </summary>
	public string GetAdviceForTopic(DoctrineType doctrine, AdviceTopic topic, bool Translate) {
		if (doctrine == DoctrineType.Undefined || doctrine == DoctrineType.Count) {
			return "WARNING: Undefined Doctrine,\n cannot get advice.";
		}
		var tempNeed = topic.need;
		var tempAmount = topic.amount;
		// A key passes if the upper-cased enum name appears anywhere in it, e.g. Amount.Low is
		// tested as "LOW".
		var templCategory = RefineSearch(doctrine.ToString().ToUpper(), AdviceKeys);
		if (tempNeed != Need.Unassigned && tempNeed != Need.Count) {
			templCategory = RefineSearch(tempNeed.ToString().ToUpper(), templCategory);
		} else {
			// The replacement need is drawn from topics with the same amount; with amount
			// Unassigned every topic of the doctrine counts.
			List<Need> needTopics = GetAvailableNeedTopics(doctrine, tempAmount);
			tempNeed = needTopics[UnityEngine.Random.Range(0, needTopics.Count)];
		}
		if (tempAmount != Amount.Unassigned) {
			templCategory = RefineSearch(tempAmount.ToString().ToUpper(), templCategory);
		} else {
			List<Amount> amountTopics = GetAvailableAmountTopics(doctrine, tempNeed);
			tempAmount = amountTopics[UnityEngine.Random.Range(0, amountTopics.Count)];
		}

		
		// Random.Range with int arguments excludes the upper bound, so the index lies in
		// 0..Count-1.
		if (templCategory.Count > 0) {
			var adviceKey = templCategory[UnityEngine.Random.Range(0, templCategory.Count)];
			// Taking the key out of the fresh pool stops it being picked again until the pool has
			// no match left.
			this.UsedAdviceKeys.Add(adviceKey);
			this.AdviceKeys.Remove(adviceKey);
			if(Translate)
				return LocalizationUtility.GetTextValue(adviceKey);
			else
				return adviceKey;
		}
		


		// The same filtering is repeated on the used list, with need and amount already filled in
		// by the first pass where they were Unassigned.
		var usedCategory = RefineSearch(doctrine.ToString().ToUpper(), this.UsedAdviceKeys);
		if (tempNeed != Need.Unassigned && tempNeed != Need.Count) {
			usedCategory = RefineSearch(tempNeed.ToString().ToUpper(), usedCategory);
		} else {
			List<Need> needTopics = GetAvailableNeedTopics(doctrine, tempAmount);
			tempNeed = needTopics[UnityEngine.Random.Range(0, needTopics.Count)];
		}
		if (tempAmount != Amount.Unassigned) {
			usedCategory = RefineSearch(tempAmount.ToString().ToUpper(), usedCategory);
		} else {
			List<Amount> amountTopics = GetAvailableAmountTopics(doctrine, tempNeed);
			tempAmount = amountTopics[UnityEngine.Random.Range(0, amountTopics.Count)];
		}
		if (usedCategory.Count > 0) {
			// The first match is the one reused longest ago; removing and re-adding it sends it to
			// the back, e.g. used [A, B, C] with A picked becomes [B, C, A].
			var adviceKey = usedCategory[0];
			this.UsedAdviceKeys.Remove(adviceKey);
			this.UsedAdviceKeys.Add(adviceKey);
			if(Translate)
				return LocalizationUtility.GetTextValue(adviceKey);
			else
				return adviceKey;
		} else {
			// Neither list had a match, so warning text naming the doctrine, need and amount is
			// returned in place of a key or translation.
			return "WARNING: Smart Localization\ndoes not have advice for category:\n" + doctrine.ToString() + " | " + tempNeed.ToString() + " | " + tempAmount.ToString() + ".";
		}
	}

	/// <summary>
	/// Finds a key by need and amount alone, across all doctrines, and reports a doctrine for it;
	/// key receives the chosen key, or warning text when nothing matches, in which case Undefined
	/// is returned.
	/// </summary>
	public DoctrineType GetDoctrineAndKeyFromTopic(AdviceTopic topic, out string key, List<DoctrineType> acceptableDoctrines = null) {
		DoctrineType returnDoctrineType = DoctrineType.Undefined;
		key = string.Empty;
		var tempAmount = topic.amount;
		var tempNeed = topic.need;
		var templCategory = this.AdviceKeys;
		// Unlike GetAdviceForTopic, Unassigned values are not skipped here, so their names are
		// used as filters too.
		templCategory = RefineSearch(tempNeed.ToString().ToUpper(), templCategory);
		templCategory = RefineSearch(tempAmount.ToString().ToUpper(), templCategory);
		
		if (templCategory.Count > 0) {
			key = templCategory[UnityEngine.Random.Range(0, templCategory.Count)];
			this.UsedAdviceKeys.Add(key);
			this.AdviceKeys.Remove(key);
			// Every doctrine name is tested against the key and the last match in enum order wins,
			// so if two names both occur in the key the one with the higher value is returned.
			for(int i = 0; i < (int)DoctrineType.Count; i++) {
				if(key.Contains(((DoctrineType)i).ToString().ToUpper())) {
					returnDoctrineType = (DoctrineType)i;
				}
			}
			return returnDoctrineType;
		}

		var usedCategory = this.UsedAdviceKeys;
		usedCategory = RefineSearch(tempNeed.ToString().ToUpper(), usedCategory);
		usedCategory = RefineSearch(tempAmount.ToString().ToUpper(), usedCategory);

		if (usedCategory.Count > 0) {
			var adviceKey = usedCategory[0];
			key = adviceKey;
			this.UsedAdviceKeys.Remove(adviceKey);
			this.UsedAdviceKeys.Add(adviceKey);
			// In this reuse branch the result comes from acceptableDoctrines only: the highest
			// listed doctrine below Count, or Undefined when the list is null or empty.
			for(int i = 0; i < (int)DoctrineType.Count; i++) {
				if(acceptableDoctrines != null) {
					for(int j = 0; j < acceptableDoctrines.Count; j++) {
						if(i == (int)acceptableDoctrines[j]) {
							returnDoctrineType = (DoctrineType)i;
						}
					}
				}
			}
			return returnDoctrineType;
		} else {
			key = "WARNING: Smart Localization\ndoes not have advice for category:\n" + returnDoctrineType.ToString() + " | " + tempNeed.ToString() + " | " + tempAmount.ToString() + ".";
			return DoctrineType.Undefined;
		}
	}
	/// <summary>
	/// Fresh-pool variant: on no match key stays empty and Undefined is returned with both lists
	/// untouched. A match is moved to the used list even when none of its doctrines is acceptable,
	/// and a null acceptableDoctrines gives Undefined.
	/// </summary>
	public DoctrineType GetDoctrineAndKeyFromTopicNoFailsafe(AdviceTopic topic, out string key, List<DoctrineType> acceptableDoctrines = null) {
		DoctrineType returnDoctrineType = DoctrineType.Undefined;
		key = string.Empty;
		var tempAmount = topic.amount;
		var tempNeed = topic.need;
		var templCategory = this.AdviceKeys;
		templCategory = RefineSearch(tempNeed.ToString().ToUpper(), templCategory);
		templCategory = RefineSearch(tempAmount.ToString().ToUpper(), templCategory);

		if (templCategory.Count > 0) {
			key = templCategory[UnityEngine.Random.Range(0, templCategory.Count)];
			this.UsedAdviceKeys.Add(key);
			this.AdviceKeys.Remove(key);
			for(int i = 0; i < (int)DoctrineType.Count; i++) {
				if(key.Contains(((DoctrineType)i).ToString().ToUpper())) {
					if(acceptableDoctrines != null) {
						for(int j = 0; j < acceptableDoctrines.Count; j++) {
							if(i == (int)acceptableDoctrines[j]) {
								returnDoctrineType = (DoctrineType)i;
							}
						}
					}
				}
			}
		}
		return returnDoctrineType;
	}

	/// <summary>
	/// Used-list variant: reuses the least recently used match and moves it to the end; the
	/// doctrine is the highest one whose name is in the key and that also appears in
	/// acceptableDoctrines, otherwise Undefined.
	/// </summary>
	public DoctrineType GetDoctrineAndKeyFromTopicFailsafe(AdviceTopic topic, out string key, List<DoctrineType> acceptableDoctrines =null) {
		DoctrineType returnDoctrineType = DoctrineType.Undefined;
		key = string.Empty;
		var tempAmount = topic.amount;
		var tempNeed = topic.need;
		var usedCategory = this.UsedAdviceKeys;
		usedCategory = RefineSearch(tempNeed.ToString().ToUpper(), usedCategory);
		usedCategory = RefineSearch(tempAmount.ToString().ToUpper(), usedCategory);
		if (usedCategory.Count > 0) {
			var adviceKey = usedCategory[0];
			key = adviceKey;
			this.UsedAdviceKeys.Remove(adviceKey);
			this.UsedAdviceKeys.Add(adviceKey);
			for(int i = 0; i < (int)DoctrineType.Count; i++) {
				if(key.Contains(((DoctrineType)i).ToString().ToUpper())) {
					if(acceptableDoctrines != null) {
						for(int j = 0; j < acceptableDoctrines.Count; j++) {
							if(i == (int)acceptableDoctrines[j]) {
								returnDoctrineType = (DoctrineType)i;
							}
						}
					}
				}
			}
		} else {
			key = "WARNING: Smart Localization\ndoes not have advice for category:\n" + returnDoctrineType.ToString() + " | " + tempNeed.ToString() + " | " + tempAmount.ToString() + ".";
		}
		return returnDoctrineType;
	}

	/// <summary>
	/// Lists the needs of a doctrine's topics, optionally only those with the given amount.
	/// Duplicates are kept, so a need on two topics appears twice and is twice as likely to be
	/// drawn; Undefined or a doctrine with no entry gives an empty list.
	/// </summary>
	public List<Need> GetAvailableNeedTopics(DoctrineType doctrine, Amount amount = Amount.Unassigned) {
		List<Need> topics = new List<Need>();
		if (doctrine == DoctrineType.Undefined) return topics;
		if (doctrineTopics.ContainsKey(doctrine)) {
			List<AdviceTopic> topic = doctrineTopics[doctrine];
			for (int i = 0; i < topic.Count; i++) {
				if (amount != Amount.Unassigned) {
					if (topic[i].amount != amount) continue;
				}
				topics.Add(topic[i].need);
			}
		}
		return topics;
	}

	/// <summary>
	/// Unlike GetAvailableNeedTopics there is no Undefined or missing-entry check, so the
	/// dictionary indexer throws for a doctrine Initialize did not load.
	/// </summary>
	public List<Amount> GetAvailableAmountTopics(DoctrineType doctrine, Need need = Need.Unassigned) {
		List<Amount> topics = new List<Amount>();
		
		List<AdviceTopic> topic = doctrineTopics[doctrine];
		for(int i = 0; i < topic.Count; i++) {
			if(need != Need.Unassigned) {
				if(topic[i].need != need) continue;
			}
			topics.Add(topic[i].amount);
		}
	
		return topics;
	}

	/// <summary>
	/// Moves a key to the end of UsedAdviceKeys when isUsed is true, or to the end of AdviceKeys
	/// when false; if it was not in the source list it is first removed from the target, so it is
	/// not added there twice.
	/// </summary>
	public void TopicIsUsed(bool isUsed, string key) {
		
		if(isUsed) {
			if(AdviceKeys.Contains(key)) {
				AdviceKeys.Remove(key);
			}
			else {
				UsedAdviceKeys.Remove(key);
			}
			UsedAdviceKeys.Add(key);
		} else {
			if(UsedAdviceKeys.Contains(key)) {
				UsedAdviceKeys.Remove(key);
			}
			else {
				AdviceKeys.Remove(key);
			}
			AdviceKeys.Add(key);
		}
	}

	/// <summary>
	/// Returns keys from the fresh or used list, filtered by whichever doctrine, need or amount is
	/// given; with no filter the holder's own list object is returned, so changes to it change the
	/// pool.
	/// </summary>
	public List<string> GetAllKeys(DoctrineType doctrine = DoctrineType.Undefined, Need need = Need.Unassigned, Amount amount = Amount.Unassigned, bool usedKeys = false) {
		List<string> keys = new List<string>();
		if(!usedKeys) {
			keys = AdviceKeys;
		}
		else {
			keys = UsedAdviceKeys;
		}
		if(doctrine != DoctrineType.Undefined && doctrine != DoctrineType.Count) {
		keys = RefineSearch(doctrine.ToString().ToUpper(), keys);
		}
		if(need != Need.Unassigned && need != Need.Count) {
			keys = RefineSearch(need.ToString().ToUpper(), keys);
		}
		if(amount != Amount.Unassigned && amount != Amount.Unassigned) {
			keys = RefineSearch(amount.ToString().ToUpper(), keys);
		}
		return keys;
	}

	/// <summary>
	/// Returns a new list of the entries containing searchTerm in their original order; the test is
	/// case-sensitive, which is why callers upper-case the enum names.
	/// </summary>
	private List<string> RefineSearch(string searchTerm, List<string> searchList) {
		List<string> refinedSearch = new List<string>();
		for (int i = 0; i < searchList.Count; i++) {
			if (searchList[i].Contains(searchTerm)) {
				refinedSearch.Add(searchList[i]);
			}
		}
		return refinedSearch;
	}

	/// <summary>
	/// True when any topic of the doctrine has this need, whatever its amount.
	/// </summary>
	public bool DoesContainAdvice(DoctrineType doctrine, Need need) {
		if (doctrine == DoctrineType.Undefined) return false;
		List<Need> topics = GetAvailableNeedTopics(doctrine, Amount.Unassigned);
		if (topics.Contains(need)) {
			return true;
		}
		return false;
	}

}
