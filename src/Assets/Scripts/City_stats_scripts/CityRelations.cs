/*
 * Keeps one city's opinion of every other city, keyed by that city, and turns those opinions into
 * alliance and war decisions each age. An entry is added when the map reports an unrazed city, or
 * in bulk through AddAllExistingCitiesToRelationsList, and is removed through
 * RemoveCityFromRelationsList. Each AgeUpdate first runs UpdateOpinions, which ages opinions,
 * raises concern and moves alliance and war inclinations according to the current feeling. It then
 * charges foreign followers inside this city's influence as border transgressions. Alliance state
 * is mirrored: CreateAlliance and BreakAlliance change both cities' entries together. The query
 * methods classify entries by feeling, alliance and war flags into lists the caller supplies.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ProtoBuf;
using Assets.Scripts.Models.City.Diplomacy;

[ProtoContract]
public class CityRelations : GameTimeSystem, IAgeUpdate
{
	/// <summary>
	/// Raised by CreateAlliance with (this city, other city); the empty delegate lets it be invoked
	/// without a null check.
	/// </summary>
	public static event Action<City, City> OnAllianceCreated = delegate { };
	/// <summary>
	/// Raised by BreakAlliance only after both sides' alliance flags are cleared.
	/// </summary>
	public static event Action OnAllianceEnded = delegate { };

	public City thisCity;

	// other cities and this cities opinion of them
	[ProtoMember(1)]
	public Dictionary<City, CityOpinion> opinionsOfOthers;

	/// <summary>
	/// Counts ages since the last periodic opinion update in UpdateOpinions, and is reset to 0 once
	/// it exceeds agesPerPeriod.
	/// </summary>
	[ProtoMember(2)]
	private int ageCounter = 0;

	private DiplomacyRules rules;

	/// <summary>
	/// Caches the sibling City and the rules singleton, and starts with an empty opinion table that
	/// other cities are added to later.
	/// </summary>
	private void Awake()
	{
		thisCity = GetComponent<City>();
		opinionsOfOthers = new Dictionary<City, CityOpinion>();
		rules = DiplomacyRules.instance;

	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Any city unrazed while this component is enabled gets an opinion entry through this
		// handler.
		Map.current.OnCityUnraized += AddNewCityRelationToRelationsList;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Map.current can be null here, and unsubscribing is skipped in that case.
		if(Map.current != null)
		{
			Map.current.OnCityUnraized -= AddNewCityRelationToRelationsList;
		}
	}

	/// <summary>
	/// An existing entry is kept, not replaced, so repeated calls for the same city never reset its
	/// opinion; the Relations panel opens even when nothing was added.
	/// </summary>
	public void AddNewCityRelationToRelationsList(City city)
	{
		// skip our city
		if (city == thisCity)
			return;

		CityOpinion newOpinion = new CityOpinion()
		{
			theirCity = city,
			ourCity = thisCity,
		};

		if (!opinionsOfOthers.ContainsKey(city))
			opinionsOfOthers.Add(city, newOpinion);

		InformationPanel.instance.Open("Relations", false);
	}

	public void RemoveCityFromRelationsList(City city)
	{
		if (opinionsOfOthers.ContainsKey(city))
			opinionsOfOthers.Remove(city);
	}

	/// <summary>
	/// Skips this city and razed cities; cities that already have an entry keep it.
	/// </summary>
	public void AddAllExistingCitiesToRelationsList()
	{
		for (int i = 0; i < Map.current.cities.Count; i++)
		{
			if (Map.current.cities[i] != thisCity && !Map.current.cities[i].isRazed)
				AddNewCityRelationToRelationsList(Map.current.cities[i]);
		}
	}

	/// <summary>
	/// Each cause takes its amount from DiplomacyRules. Border transgression scales with this
	/// city's doctrine, and priest conversion counts only when the two doctrines differ, otherwise
	/// 0 is recorded. A cause not listed also records 0 with its cause, and a city without an entry
	/// is ignored.
	/// </summary>
	public void ChangeOpinionOfCity(City city, OpinionAffectedBy affectedBy)
	{
		if (city == thisCity)
			return;

		float opinionAmount = 0f;

		if(opinionsOfOthers.ContainsKey(city))
		{
			switch (affectedBy)
			{
				case OpinionAffectedBy.BorderTransgression:
					opinionAmount = DiplomacyRules.GetBorderTransgressionPerDoctrine(thisCity.cProps.doctrine.currentDoctrine);
					break;
				case OpinionAffectedBy.PriestConverting:
					if (city.cProps.doctrine.currentDoctrine != thisCity.cProps.doctrine.currentDoctrine)
						opinionAmount = DiplomacyRules.GetPriestConvertingOpinionEffect();
					break;
				case OpinionAffectedBy.CreateAllianceCommandment:
					opinionAmount = DiplomacyRules.instance.opinionForCreateAllianceCommandment;
					break;
				case OpinionAffectedBy.BrokenAlliance:
					opinionAmount = DiplomacyRules.instance.opinionForBrokenAlliance;
					break;
				case OpinionAffectedBy.WageWarCommandment:
					opinionAmount = DiplomacyRules.instance.opinionForWarCommandment;
					break;
				case OpinionAffectedBy.WagedWarOnUs:
					opinionAmount = DiplomacyRules.instance.warVictimOpinionModifier;
					break;
				case OpinionAffectedBy.WagedWarOnAllies:
					opinionAmount = DiplomacyRules.instance.opinionForAttackingAnAlly;
					break;
				case OpinionAffectedBy.StopWarCommandment:
					opinionAmount = DiplomacyRules.instance.opinionForDestroyWarCommandment;
					break;
			}

			opinionsOfOthers[city].AddOpinionChange(opinionAmount, affectedBy);
		}
	}

	/// <summary>
	/// Returns null for a city without an entry, so callers must check, as
	/// CheckBorderTransgressions does.
	/// </summary>
	public CityOpinion GetOpinionByCity(City city)
	{
		if (opinionsOfOthers.ContainsKey(city))
		{
			return opinionsOfOthers[city];
		}
		else
			return null;
	}

	/// <summary>
	/// Opinions and inclinations are updated before this age's border transgressions are charged.
	/// </summary>
	public void AgeUpdate()
	{
		UpdateOpinions();
		CheckBorderTransgressions();
	}

	/// <summary>
	/// With agesPerPeriod = 3 the counter goes 1, 2, 3, 4. On the fourth age it exceeds 3, so
	/// UpdateOpinionWithCurrentModifiers runs for every entry and the counter returns to 0, which
	/// makes the period agesPerPeriod + 1 ages.
	/// </summary>
	public void UpdateOpinions()
	{
		ageCounter++;
		int agePeriod = GameTime.GetInstance().agesPerPeriod;

		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			if (ageCounter > agePeriod)
				opinion.UpdateOpinionWithCurrentModifiers();

			opinion.IncreaseReligionModifiers();
			ConcernPassiveIncrease(opinion);
			UpdateAlliances(opinion);
			UpdateWar(opinion);
		}

		// The reset comes after the loop, so every entry sees the same counter value.
		if (ageCounter > agePeriod)
			ageCounter = 0;
	}

	private void ConcernPassiveIncrease(CityOpinion opinion)
	{
		opinion.Concern += rules.concernIncreasePerAge;
	}

	/// <summary>
	/// Love and Like add the diplomacy expertise bonus (expertiseBonusInclination per level);
	/// Dislike and Hate do not, and Indifference adds nothing. After clamping to 0..100, a possible
	/// alliance sends an envoy unless one is already out; otherwise a breakable alliance is broken.
	/// </summary>
	private void UpdateAlliances(CityOpinion opinion)
	{
		DiplomacyRules rules = DiplomacyRules.instance;

		float expertiseBonus = rules.expertiseBonusInclination * thisCity.cProps.expertise.GetLevel(ExpertiseType.Diplomacy);
		CityFeelings feeling = opinion.GetCurrentFeeling();
		if (feeling == CityFeelings.Love)
		{
			opinion.allianceInclination += rules.allianceChangeWhenLove + expertiseBonus;
		}
		else if (feeling == CityFeelings.Like)
		{
			opinion.allianceInclination += rules.allianceChangeWhenLike + expertiseBonus;
		}
		else if (feeling == CityFeelings.Dislike)
		{
			opinion.allianceInclination += DiplomacyRules.instance.allianceChangeWhenDislike;
		}
		else if (feeling == CityFeelings.Hate)
		{
			opinion.allianceInclination += DiplomacyRules.instance.allianceChangeWhenHate;
		}

		// clamp
		opinion.allianceInclination = Mathf.Clamp(opinion.allianceInclination, 0f, 100f);

		if (DiplomacyRules.IsAlliancePossible(opinion))		// if we want to ally but have not done so already then send an envoy to establish alliance
		{
			if (!opinion.sendingDiplomat)
				opinion.ourCity.cProps.diplomacy.TrySendAllianceEnvoy(opinion);
		}
		else if (DiplomacyRules.IsAllianceBreakable(opinion))
		{
			BreakAlliance(opinion);
		}
	}

	/// <summary>
	/// Hate raises war inclination, Like and Indifference lower it, Love sets it to 0 and Dislike
	/// leaves it unchanged. War is tried at or above minWarInclinationNeeded, or, for a
	/// Hegemony-doctrine city, above the separate hegemony threshold. TryCreateWar decides whether
	/// a war actually starts.
	/// </summary>
	private void UpdateWar(CityOpinion opinion)
	{
		CityFeelings feeling = opinion.GetCurrentFeeling();
		if (feeling == CityFeelings.Hate)
		{
			opinion.warInclination += DiplomacyRules.instance.warInclinationIncreasePerAge;
		}
		else if (feeling == CityFeelings.Like || feeling == CityFeelings.Indifference)
		{
			opinion.warInclination -= DiplomacyRules.instance.warInclinationDecreasePerAge;
		}
		else if (feeling == CityFeelings.Love)
		{
			opinion.warInclination = 0f;
		}

		// clamp
		opinion.warInclination = Mathf.Clamp(opinion.warInclination, 0f, 100f);

		if (opinion.warInclination >= rules.minWarInclinationNeeded)
		{
			opinion.ourCity.cProps.diplomacy.TryCreateWar(opinion);
		}
		else if (opinion.warInclination > rules.minWarInclinationNeededHegemony && thisCity.cProps.doctrine.currentDoctrine == DoctrineType.Hegemony)
		{
			opinion.ourCity.cProps.diplomacy.TryCreateWar(opinion);
		}
	}

	/// <summary>
	/// Acts only when both sides are flagged allied. It then clears both flags and halves both
	/// inclinations, so 80 becomes 40 and the alliance must be rebuilt, before raising the event
	/// and playing the sound.
	/// </summary>
	public void BreakAlliance(CityOpinion opinion)
	{
		CityOpinion otherCityOpinion = opinion.theirCity.cityRelations.GetOpinionByCity(thisCity);
		if (opinion.allianceActive && otherCityOpinion.allianceActive)
		{
			opinion.allianceActive = false;
			opinion.allianceInclination = opinion.allianceInclination / 2f;

			otherCityOpinion.allianceActive = false;
			otherCityOpinion.allianceInclination = otherCityOpinion.allianceInclination / 2f;

			OnAllianceEnded();

			AudioClip clip = GlobalSFXStore.Store.eventAllianceEnded;
			SFXPlayer.Instance.PlayOneShot(clip, 1f);
		}
	}

	/// <summary>
	/// Acts only when neither side is allied. It sets both flags and both inclinations to 100,
	/// raises OnAllianceCreated and gives each city an Esteem action; a missing sound clip only
	/// logs a warning.
	/// </summary>
	public void CreateAlliance(City otherCity)
	{
		CityOpinion opinion = GetOpinionByCity(otherCity);
		CityOpinion theirOpinion = otherCity.cityRelations.GetOpinionByCity(thisCity);

		if (!opinion.allianceActive && !theirOpinion.allianceActive)
		{
			opinion.allianceActive = true;
			theirOpinion.allianceActive = true;

			opinion.allianceInclination = 100f;
			theirOpinion.allianceInclination = 100f;

			OnAllianceCreated(thisCity, otherCity);

			thisCity.needs.ActionDoneForAll(Need.Esteem, 1f);
			otherCity.needs.ActionDoneForAll(Need.Esteem, 1f);

			AudioClip clip = GlobalSFXStore.Store.eventAllianceStarted;
			if (clip)
			{
				SFXPlayer.Instance.PlayOneShot(clip, 1f);
			}
			else
			{
				Debug.LogWarning("Audioclip: eventAllianceStarted is missing");
			}
		}
	}

	/// <summary>
	/// Each follower of another city inside this city's influence is charged once per age. Allied
	/// cities and cities without an entry are skipped; the others get a BorderTransgression opinion
	/// change plus extra concern, so five such followers from one city charge it five times.
	/// </summary>
	public void CheckBorderTransgressions()
	{
		HashSet<Follower> followers = thisCity.influence.followers;

		foreach (Follower follower in followers)
		{
			if(follower.homeCity != thisCity)
			{
				CityOpinion opinion = GetOpinionByCity(follower.homeCity);

				if (opinion == null)
					continue;
				if (opinion.allianceActive)
					continue;

				ChangeOpinionOfCity(follower.homeCity, OpinionAffectedBy.BorderTransgression);

				opinion.Concern += rules.concernIncreaseBorderTransgression;
			}
		}
	}

	/// <summary>
	/// Returns false for an empty table.
	/// </summary>
	public bool IsCurrentlyAtWar()
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			if (opinion.atWar)
				return true;
		}
		return false;
	}

	public bool IsCurrentlySendingDiplomats()
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			if (opinion.sendingDiplomat)
				return true;
		}
		return false;
	}

	public void ResetAllWarInclinations()
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
			opinion.warInclination = 0f;
	}

	/// <summary>
	/// Appends without clearing the list. Non-friendly means not allied and feeling neither Love
	/// nor Like, which is the exact complement of GetAllFriendlyCities, so each entry lands in
	/// exactly one of the two.
	/// </summary>
	public void GetAllNonFriendlyCitiesNonAlloc(List<City> result)
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (!opinion.allianceActive && feeling != CityFeelings.Love && feeling != CityFeelings.Like)
				result.Add(opinion.theirCity);
		}
	}


	public void GetAllFriendlyCities(List<City> cityList)
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (opinion.allianceActive || feeling == CityFeelings.Love || feeling == CityFeelings.Like)
				cityList.Add(opinion.theirCity);
		}
	}

	/// <summary>
	/// Unlike GetAllFriendlyCities, an alliance alone does not qualify here; only Love or Like
	/// does.
	/// </summary>
	public void GetAllFriendlyOpinions(List<CityOpinion> opinionList)
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (feeling == CityFeelings.Love || feeling == CityFeelings.Like)
				opinionList.Add(opinion);
		}
	}

	/// <summary>
	/// Hostile means at war or feeling Dislike or Hate. GetAllHostileCities and GetHostileCityCount
	/// use the same test, and GetAllNonHostileCities is its complement.
	/// </summary>
	public void GetAllHostileOpinions(List<CityOpinion> opinionList)
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (opinion.atWar || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate)
				opinionList.Add(opinion);
		}
	}

	public void GetAllHostileCities(List<City> result)
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (opinion.atWar || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate)
				result.Add(opinion.theirCity);
		}
	}

	public int GetHostileCityCount()
	{
		int count = 0;
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (opinion.atWar || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate)
				count++;
		}
		return count;
	}

	public void GetAllNonHostileCities(List<City> cities)
	{
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			CityFeelings feeling = opinion.GetCurrentFeeling();
			if (!opinion.atWar && feeling != CityFeelings.Hate && feeling != CityFeelings.Dislike)
				cities.Add(opinion.theirCity);
		}
	}

	public void GetAllNonAllies(List<City> cityList)
	{
		// returns a list of cities that this city is not currently allied with
		foreach (CityOpinion opinion in opinionsOfOthers.Values)
		{
			if (!opinion.allianceActive)
				cityList.Add(opinion.theirCity);
		}
	}
}
