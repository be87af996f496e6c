/*
 * Shows the diplomacy window as one UI group per non-razed city. The list is rebuilt in full
 * whenever a city is created, razed or unrazed, or a war starts or ends. ToggleWindow activates
 * the object, whose OnEnable subscribes to those events, and then builds the list. OnDisable
 * unsubscribes and clears the tutorial flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiplomacyUIController : MonoBehaviour
{
    [SerializeField]
    GameObject cityGroupPrefab;

    [SerializeField]
    Transform tabletSurface;

    [Space(10)]
    [SerializeField]
    RightWindows rightWindows;
    [SerializeField]
    EscapeMenuItem escapeMenu;

    public bool isOn { get; private set; }

    void OnEnable()
    {
        Map.current.OnCityCreated += OnCitiesChanged;
        Map.current.OnCityRaized += OnCitiesChanged;
        Map.current.OnCityUnraized += OnCitiesChanged;

        War.OnWarStarted += OnDispositionChanged;
        War.OnWarEnded += OnDispositionChanged;
        TutorialFlags.Set(TutorialFlags.Flag.DiplomacyShown);
        rightWindows.OnRightWindowOpened();
    }

    void OnDisable()
    {
        // Map.current is null-checked here because it can be null at this point. The static War
        // events need no such check.
        if (Map.current != null)
        {
            Map.current.OnCityCreated -= OnCitiesChanged;
            Map.current.OnCityRaized -= OnCitiesChanged;
            Map.current.OnCityUnraized -= OnCitiesChanged;
        }

        War.OnWarStarted -= OnDispositionChanged;
        War.OnWarEnded -= OnDispositionChanged;
        TutorialFlags.Clear(TutorialFlags.Flag.DiplomacyShown);
    }

    public void ToggleWindow(bool isOn)
    {
        this.isOn = isOn;
        // Activating the object runs OnEnable before BuildUI, so the window is already subscribed
        // when it builds.
        this.gameObject.SetActive(isOn);
        escapeMenu.SetState(isOn);

        if (isOn)
            BuildUI();
    }

    void BuildUI()
    {
        // Destroy takes effect at the end of the frame. Until then childCount stays fixed during
        // this loop, and the old groups coexist with the new ones.
        for (int i = 0; i < tabletSurface.transform.childCount; i++)
            Destroy(tabletSurface.transform.GetChild(i).gameObject);

        foreach (var city in Map.current.cities)
        {
            if (city.isRazed)
                continue;

            var group = PrefabHelper.Spawn<DiplomacyCityGroupUI>(cityGroupPrefab, tabletSurface);
            group.Initialize(city);
        }
    }

    void OnDispositionChanged(War.Instance instance)
    {
        BuildUI();
    }

    void OnCitiesChanged(City city)
    {
        BuildUI();
    }
}
