/*
 * Resolves a tutorial target, chosen by enum value, to a scene or UI GameObject. Some targets are
 * searched live from the map, world or UI each time they are asked for. Others are references
 * stored earlier through the Set methods and returned as they are. A single instance registers
 * itself in Awake so other code can feed it objects and query it. The associated-tablet-item
 * targets share one cached item, which is checked again on every query.
 */
using Smooth.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DynamicTargetFinder : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake and set to null in OnDestroy, so it is null whenever no finder is alive.
    /// </summary>
    public static DynamicTargetFinder instance { get; private set; }
    /// <summary>
    /// Unity serializes enum fields by their integer value, for example ChainItem.dynamicTarget, so
    /// new members go at the end; reordering or inserting would change which target stored data
    /// points to.
    /// </summary>
    public enum DynamicTarget {
        Unassigned = 0,
        PredominantBiomeWord = 1,
        BerriesWord,
        ProduceVerb,
        AnyHighlightedHut,
        LatestFreeWill,
        LatestDeathHut,
        LatestSelectedMonument,
        LatestTabletItem,
        LatestAssociationGeneral,
        LatestWarrior,
        LatestCity,
        LatestFollowCmd,
        LatestPriest,
        LatestExpertiseBuilding,
        LatestManyBabiesCity,
        FirstIslandAnimal,
        SelectedCity,
        LatestDiscoveryProgress,
        AssociatedTabletItemGeneral,
        AssociatedTabletItemEnergy,
        AssociatedTabletItemExpand,
        LatestAssociationBless,
        LatestDoctrinedCity,
        Chronicler,
        AnAdvisor,
        AnAdvisorBubble,
        ProgressedUnexploredWord,
        MigrateVerb,
        LatestExpertiseCity,
        AnyHarbourBuilding,
        ConsumeVerb,
        AnyLockedTreeWord,
        AssociatedTabletItemBless,
        DistributeVerb,
        FirstIslandBerryBush,
        FirstOverviewCityUI,
        AssociatedTabletItemCondemn,
        LatestAssociationCondemn,
    }

    /// <summary>
    /// Inspector references to the UI that some targets are looked up in; GetDynamicTarget uses
    /// them without null checks.
    /// </summary>
    [SerializeField] private WordArray wordTabletWordArray;
    [SerializeField] private VerbArray wordTabletVerbArray;
    [SerializeField] private CityPopup cityPopup;
    [SerializeField] private TabletGUI tabletGUI;
    [SerializeField] private WordTreeUI wordTreeUI;
    [SerializeField] private WorldOverviewUI worldOverviewUI;

    /// <summary>
    /// These hold the most recent object passed to the matching Set method and are returned
    /// unchanged. They stay null until that setter runs, and they are not cleared when the object
    /// goes away.
    /// </summary>
    GameObject latestFreeWill;
    GameObject latestDeathHut;
    GameObject latestSelectedMonument;

    TabletItem latestTabletItem;
    GameObject latestWarrior;
    GameObject latestCity;
    GameObject latestFollowCmd;
    GameObject latestPriest;
    GameObject latestExpertiseBuilding;
    GameObject latestExpertiseCity;
    GameObject latestManyBabiesCity;
    GameObject latestDiscoveryProgress;
    /// <summary>
    /// Cache filled by UpdateAssociatedTabletItem and shared by every AssociatedTabletItem target.
    /// </summary>
    TabletItem associatedTabletItem;
    AssociationGraphic latestAssociation;
    GameObject latestDoctrinedCity;

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Each case either searches current game state, returns a stored reference, or asks a UI
    /// component. Most cases return null when nothing suitable exists. Unassigned has no case and
    /// falls to the logged default.
    /// </summary>
    public GameObject GetDynamicTarget(DynamicTarget target) {
        switch (target) {
            case DynamicTarget.PredominantBiomeWord:
                // Takes the first city in Map.current.cities order that is not razed, and expects
                // one to exist, because its biome is read without a null check.
                City city = null;
                foreach (var searchCity in Map.current.cities) {
                    if (!searchCity.isRazed) {
                        city = searchCity;
                        break;
                    }
                }
                return wordTabletWordArray.GetGameObjectByWordFromSorted(city.GetProminentBiome());
            case DynamicTarget.BerriesWord:
                return wordTabletWordArray.GetGameObjectByWordFromSorted(Word.Berries);
            case DynamicTarget.ProduceVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Produce);
            case DynamicTarget.ConsumeVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Consume);
            case DynamicTarget.DistributeVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Distribute);
            case DynamicTarget.MigrateVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Migrate);
            case DynamicTarget.AnyHighlightedHut:
                // Finds the first follower, across all cities in order, whose home hut is
                // highlighted.
                Follower follower = null;
                foreach (var city2 in Map.current.cities) {
                    foreach (var f in city2.followers) {
                        if (f.homeHut.IsHighlighted) {
                            follower = f;
                            break;
                        }
                    }
                    // A break only leaves the inner loop, so the outer loop must check whether a
                    // follower was found to stop searching further cities.
                    if (follower != null)
                        break;
                }
                if (follower == null)
                    return null;
                return follower.homeHut.gameObject;
            case DynamicTarget.LatestFreeWill: return latestFreeWill;
            case DynamicTarget.LatestDeathHut: return latestDeathHut;
            case DynamicTarget.LatestSelectedMonument: return latestSelectedMonument;
            // These three cases point at different focus children of the same stored association
            // graphic.
            case DynamicTarget.LatestAssociationGeneral: return latestAssociation != null ? latestAssociation.generalFocus.gameObject : null;
            case DynamicTarget.LatestAssociationBless: return latestAssociation != null ? latestAssociation.blessFocus.gameObject : null;
            case DynamicTarget.LatestAssociationCondemn: return latestAssociation != null ? latestAssociation.condemnFocus.gameObject : null;
            case DynamicTarget.LatestTabletItem: return latestTabletItem != null ? latestTabletItem.generalFocus.gameObject : null;
            // Refreshes the cache first, so an item whose commandment has lost its associations is
            // replaced before its focus is returned.
            case DynamicTarget.AssociatedTabletItemBless:
                UpdateAssociatedTabletItem();
                return associatedTabletItem == null ? null : associatedTabletItem.blessFocus.gameObject;
            case DynamicTarget.AssociatedTabletItemCondemn:
                UpdateAssociatedTabletItem();
                return associatedTabletItem == null ? null : associatedTabletItem.condemnFocus.gameObject;
            case DynamicTarget.LatestWarrior: return latestWarrior;
            case DynamicTarget.LatestCity: return latestCity;
            case DynamicTarget.LatestFollowCmd: return latestFollowCmd;
            case DynamicTarget.LatestPriest: return latestPriest;
            case DynamicTarget.LatestExpertiseBuilding: return latestExpertiseBuilding;
            case DynamicTarget.LatestManyBabiesCity: return latestManyBabiesCity;
            case DynamicTarget.FirstIslandAnimal:
                var animals = Smooth.Pools.ListPool<Animal>.Instance.Borrow();
                // Only islands[0] is considered. Animals from every habitat of every AnimalType on
                // that island are gathered, and one of them is picked at random rather than the
                // first.
                var island = World.GetInstance().islands[0];
                for (int t = 0; t < (int)AnimalType.Count; t++) {
                    AnimalType type = (AnimalType)t;
                    foreach (var habitat in Map.current.GetHabitatsByAnimalType(type)) {
                        if (habitat.island != island) continue;
                        foreach (var animal in habitat.inhabitants) {
                            animals.Add(animal);
                        }
                    }
                }
                Animal chosenAnimal = null;
                if (animals.Count > 0) {
                    // Random() returns a wrapper around the chosen element, and .value unwraps it.
                    // It is called only on a non-empty list.
                    chosenAnimal = animals.Random().value;
                }
                // Released after the choice but before the return, so the chosen animal outlives
                // the pooled list.
                Smooth.Pools.ListPool<Animal>.Instance.Release(animals);
                return chosenAnimal == null ? null : chosenAnimal.gameObject;
            case DynamicTarget.FirstIslandBerryBush:
                var bushes = Smooth.Pools.ListPool<BerryBush>.Instance.Borrow();
                var bushIsland = World.GetInstance().islands[0];
                foreach (var bush in Map.current.berryBushes) {
                    if (bush.centerTile.island != bushIsland) continue;
                    bushes.Add(bush);
                }
                BerryBush chosenBush = null;
                if (bushes.Count > 0) {
                    chosenBush = bushes.Random().value;
                }
                Smooth.Pools.ListPool<BerryBush>.Instance.Release(bushes);
                return chosenBush == null ? null : chosenBush.gameObject;
            // Follows whatever city the city popup is showing at call time, not a stored
            // reference.
            case DynamicTarget.SelectedCity: return cityPopup.currentCity != null ? cityPopup.currentCity.gameObject : null;
            case DynamicTarget.LatestDiscoveryProgress: return latestDiscoveryProgress;
            case DynamicTarget.AssociatedTabletItemGeneral:
                UpdateAssociatedTabletItem();
                return associatedTabletItem == null ? null : associatedTabletItem.generalFocus.gameObject;
            case DynamicTarget.AssociatedTabletItemEnergy:
                UpdateAssociatedTabletItem();
                return associatedTabletItem == null ? null : associatedTabletItem.energyBarFocus.gameObject;
            case DynamicTarget.AssociatedTabletItemExpand:
                UpdateAssociatedTabletItem();
                return associatedTabletItem == null ? null : associatedTabletItem.expandToggleFocus.gameObject;
            case DynamicTarget.LatestDoctrinedCity: return latestDoctrinedCity;
            // These cases depend on ChroniclerAnimator.instance and AdvisorFeedback.latest being
            // set; they are dereferenced without null checks.
            case DynamicTarget.Chronicler: return ChroniclerAnimator.instance.tutorialFocus.gameObject;
            case DynamicTarget.AnAdvisor: return AdvisorFeedback.latest.focusTarget.gameObject;
            case DynamicTarget.AnAdvisorBubble: return AdvisorFeedback.latest.speechBubbleTarget.gameObject;
            // Listed as a case so it returns null without the error that the default logs.
            case DynamicTarget.ProgressedUnexploredWord: return null;
            case DynamicTarget.LatestExpertiseCity:
                return latestExpertiseCity;
            case DynamicTarget.AnyHarbourBuilding:
                City harbourCity = null;
                foreach (var searchCity in Map.current.cities) {
                    // Picks the first city that is both unrazed and has a harbour, and returns
                    // that harbour's center building.
                    if (!searchCity.isRazed && searchCity.HasHarbor) {
                        harbourCity = searchCity;
                        break;
                    }
                }
                return harbourCity == null ? null : harbourCity.harbour.centerHarborBuilding.gameObject;
            case DynamicTarget.AnyLockedTreeWord:
                // The choice of a locked word is left entirely to WordTreeUI.
                return wordTreeUI.GetAnyLockedWordBackground();
            case DynamicTarget.FirstOverviewCityUI:
                var cityUIs = worldOverviewUI.CityInfoUIs;
                // Returns the tutorial focus of the first city entry in the world overview, or
                // null when that list is empty.
                if (cityUIs.Count > 0) {
                    return (cityUIs[0].tutorialFocus);
                }
                else {
                    return null;
                }
            default:
                // Reached by Unassigned and by any integer cast to this enum that has no named
                // member.
                Debug.LogErrorFormat("Dynamic Target type is not implemented: {0}", target);
                return null;
        }
    }
    public void SetFreeWill(GameObject freeWill) {
        latestFreeWill = freeWill;
    }
    public void SetDeathHut(GameObject hut) {
        latestDeathHut = hut;
    }
    public void SetSelectedMonument(GameObject monument) {
        latestSelectedMonument = monument;
    }
    public void SetAssociation(AssociationGraphic association) {
        latestAssociation = association;
    }
    public void SetTabletItem(TabletItem tabletItem) {
        latestTabletItem = tabletItem;
    }
    public void SetWarrior(GameObject warrior) {
        latestWarrior = warrior;
    }
    public void SetCity(GameObject city) {
        latestCity = city;
    }
    public void SetFollowsCommandment(GameObject follow) {
        latestFollowCmd = follow;
    }
    public void SetPriest(GameObject priest) {
        latestPriest = priest;
    }
    public void SetExpertiseBuilding(GameObject building) {
        latestExpertiseBuilding = building;
    }
    public void SetExpertiseCity(GameObject city) {
        latestExpertiseCity = city;

        // Each call either sets or clears the flag, so the flag tracks only the most recent city
        // passed in, compared against the popup's current city.
        if(cityPopup.currentCity == city)
            TutorialFlags.Set(TutorialFlags.Flag.ExpertiseCityIsSelected);
        else
            TutorialFlags.Clear(TutorialFlags.Flag.ExpertiseCityIsSelected);
    }
    public void SetManyBabiesCity(GameObject city) {
        latestManyBabiesCity = city;
    }
    public void SetDiscoveryProgressed(GameObject follower) {
        latestDiscoveryProgress = follower;
    }
    /// <summary>
    /// Keeps the cached item as long as its commandment still has associations. Otherwise it
    /// rescans tabletGUI.items in order and takes the first one that has associations, or leaves
    /// null when none does.
    /// </summary>
    void UpdateAssociatedTabletItem() {
        if (associatedTabletItem != null && associatedTabletItem.currentCommandment.HasAssociations)
            return;
        // Cleared before the scan, so the cache ends up null rather than stale when no item
        // qualifies.
        associatedTabletItem = null;
        foreach (var item in tabletGUI.items) {
            if (item.currentCommandment.HasAssociations) {
                associatedTabletItem = item;
                break;
            }
        }
    }
    public void SetDoctrinedCity(GameObject city) {
        latestDoctrinedCity = city;

        // Same rule as for the expertise city: each call sets or clears the doctrine flag.
        if(cityPopup.currentCity == city)
            TutorialFlags.Set(TutorialFlags.Flag.DoctrineCityIsSelected);
        else
            TutorialFlags.Clear(TutorialFlags.Flag.DoctrineCityIsSelected);
    }
}
