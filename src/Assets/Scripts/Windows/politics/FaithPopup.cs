/*
 * Shows how the non-razed cities on the map split into faithful, faithless and undecided, with
 * per-group counts, influence totals, the next-cycle reward and one row per city. While enabled,
 * it listens to city faith and follower-list events. Each event restarts a coroutine that waits
 * until the end of the frame before rebuilding, so several events in one frame produce one
 * rebuild. The toggle is set on when the popup is enabled and off when it is disabled, and
 * ToggleShow flips it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FaithPopup : MonoBehaviour {
    [SerializeField] private Map map;
    [SerializeField] RightWindows rightWindows;

    [Space]
    [SerializeField] private Toggle toggle;

    [Space]
    [SerializeField] private Text faithfulFollowersCount;
    [SerializeField] private Text faithlessFollowersCount;
    [SerializeField] private Text undecidedFollowersCount;

    [Space]
    [SerializeField] private CityFollowerCountUI cityFollowerCountPrefab;
    [SerializeField] private RectTransform faithfulCityFollowerCountsParent;
    [SerializeField] private RectTransform faithlessCityFollowerCountsParent;
    [SerializeField] private RectTransform undecidedCityFollowerCountsParent;

    [Space]
    [SerializeField] private Text influenceFaithfulCount;
    [SerializeField] private Text influenceFaithlessCount;

    [Space]
    [SerializeField] private Text nextCycleRewardCount;

    [Space]
    [SerializeField] private Color faithfulTextColor = Color.green;
    [SerializeField] private Color undecidedTextColor = Color.yellow;
    [SerializeField] private Color faithlessTextColor = Color.blue;

    public List<CityFollowerCountUI> FollowerCountUIs { get; private set; }

    private void Awake() {
        FollowerCountUIs = Memory.New<List<CityFollowerCountUI>>();
    }

    private void OnEnable() {
        UpdateUI();
        toggle.isOn = true;

        CityFaith.OnAnyCityFaithUnitsChanged += UpdateUI;
        City.OnCityFollowerListChanged += UpdateUI;
        // The tutorial flag stays set only while the popup is enabled and is cleared in OnDisable.
        TutorialFlags.Set(TutorialFlags.Flag.GlobalFaithShown);

        rightWindows.OnRightWindowOpened();
    }

    private void OnDisable() {
        toggle.isOn = false;

        CityFaith.OnAnyCityFaithUnitsChanged -= UpdateUI;
        City.OnCityFollowerListChanged -= UpdateUI;
        TutorialFlags.Clear(TutorialFlags.Flag.GlobalFaithShown);
    }

    /// <summary>
    /// These adapters let UpdateUI subscribe to events that pass one or two arguments, which are
    /// ignored.
    /// </summary>
    void UpdateUI<T1, T2>(T1 a, T2 __){
        UpdateUI();
    }
    void UpdateUI<T>(T a){
        UpdateUI();
    }

    private void UpdateUI() {
        // Restarting the coroutine drops a rebuild that is still pending, so only the latest
        // request runs.
        StopAllCoroutines();
        StartCoroutine(UpdateUIDelayed());
    }

    private IEnumerator UpdateUIDelayed() {
        yield return Memory.New<WaitForEndOfFrame>();

        // These queries are lazy, so each later Sum, Count and Select runs the filter over
        // map.cities again.
        var activeCities = map.cities.Where(city => !city.isRazed);

        var faithfulCities = activeCities.Where(city => Values.FeelingFromCity(city) == FaithFeeling.Faithful);
        var faithlessCities = activeCities.Where(city => Values.FeelingFromCity(city) == FaithFeeling.Faithless);
        var undecidedCities = activeCities.Where(city => Values.FeelingFromCity(city) == FaithFeeling.Undecided);

        // Influence is summed per group; the faithless and undecided sums are not mixed into the
        // faithful one.
        influenceFaithfulCount.text = InfluenceTextFormat(faithfulCities.Select(Values.InfluenceFromCity).Sum());
        influenceFaithlessCount.text = InfluenceTextFormat(faithlessCities.Select(Values.InfluenceFromCity).Sum());

        nextCycleRewardCount.text = Values.TotalInfluenceReward(map).ToString();

        faithfulFollowersCount.text = faithfulCities.Count().ToString();
        faithlessFollowersCount.text = faithlessCities.Count().ToString();
        undecidedFollowersCount.text = undecidedCities.Count().ToString();

        // The old rows are destroyed before the new ones are built. ToList forces all new rows to
        // be instantiated right away, in faithful, faithless, undecided order.
        FollowerCountUIs.ForEach(gui => Destroy(gui.gameObject));
        FollowerCountUIs.Clear();
        FollowerCountUIs =
        Enumerable.Empty<CityFollowerCountUI>()
            .Concat(faithfulCities.Select(city => InstantiateFollowerCountUI(cityFollowerCountPrefab, faithfulCityFollowerCountsParent, city, faithfulTextColor)))
            .Concat(faithlessCities.Select(city => InstantiateFollowerCountUI(cityFollowerCountPrefab, faithlessCityFollowerCountsParent, city, faithlessTextColor)))
            .Concat(undecidedCities.Select(city => InstantiateFollowerCountUI(cityFollowerCountPrefab, undecidedCityFollowerCountsParent, city, undecidedTextColor)))
            .ToList();
    }

    private static CityFollowerCountUI InstantiateFollowerCountUI(CityFollowerCountUI prefab, RectTransform parent, City city, Color textColor) {
        var ui = Instantiate(prefab, parent);
        ui.City = city;

        // Every Text under the row is tinted with the group colour, including nested children.
        foreach(var text in ui.GetComponentsInChildren<Text>()) {
            text.color = textColor;
        }

        return ui;
    }

    private static string InfluenceTextFormat(int influence) {
        // Non-negative values get a plus sign: 5 becomes "+5", 0 becomes "+0", and -3 stays "-3".
        return (influence >= 0 ? "+" : string.Empty) + influence;
    }

    private static string CountTextFormat(int count) {
        return "+" + count;
    }

    public void ToggleShow() {
        toggle.isOn = !toggle.isOn;
    }
}
