/*
 * Shows diplomatic relations as coloured lines between cities. The toggle stays disabled until the
 * map has more than one unrazed city, and it is enabled at most once per instance. While the view
 * is showing, Update redraws every frame. Each city draws its own half-line toward each city it
 * holds an opinion of, so a pair of cities gets two lines, one per direction. Lines are cached in
 * allLines and reused for the same ordered pair. Hiding the view deactivates them, and lines
 * touching a razed city are destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Pools;
using UnityEngine;
using UnityEngine.UI;

public class DiplomacyRelationsDrawer : MonoBehaviour {
    [SerializeField]
    Toggle toggle;

    public DiplomacyUIController diplomacyUIController;
    public List<City> allCities;

    public List<DiplomacyRelationsLine> allLines;

    public GameObject diplomacyLinePrefab;

    public float heightAboveGround;

    public Color unknownColor;
    public Color indifferentColor;
    public Color likeColor;
    public Color loveColor;
    public Color dislikeColor;
    public Color hateColor;
    public Color allianceColor;
    public Color warColor;

    public Sprite unknownSprite;
    public Sprite indifferentSprite;
    public Sprite likeSprite;
    public Sprite dislikeSprite;
    public Sprite warSprite;
    public Sprite allianceSprite;

    public GameObject cameraNeck;

    private bool activated = false;
    private bool isShowing;

    /// <summary>
    /// Keeps the toggle disabled until CheckActivation decides there are enough cities.
    /// </summary>
    private void Awake() {
        if (toggle != null) {
            toggle.interactable = false;
        } else {
            Debug.LogError("Disposition Button reference missing. Add DispositionButton to Feedback->DiplomacyRelationsDrawer.");
        }
    }

    private void Start() {
        // Subscribes before the coroutine starts, so cities created while waiting also trigger the
        // check.
        Map.current.OnCityCreated += OnCityCreated; 
        StartCoroutine(InitialCheck());
    }

    private System.Collections.IEnumerator InitialCheck() {
        // Waits one frame at a time until at least one unrazed city exists.
        while(Map.current.GetUnrazedCityCount() == 0) {
            yield return null;
        }
		    CheckActivation();
    }

    private void OnDestroy() {
        // Removing a handler that was already removed by CheckActivation has no effect in C#.
        if (Map.current != null) {
            Map.current.OnCityCreated -= OnCityCreated;
        }
    }

    private void OnCityCreated(City city) {
        CheckActivation();
    }

    private void CheckActivation() {
        int count = Map.current.GetUnrazedCityCount();
        // Activates only when more than one unrazed city exists and the toggle is not yet
        // interactable, then unsubscribes so activation happens once.
        if(!toggle.interactable && ( count > 1)) {
            Activate();
            Map.current.OnCityCreated -= OnCityCreated;
        }
    }

    /// <summary>
    /// Activate(false) disables the toggle, and ShowDiplomacy will then refuse to show.
    /// </summary>
    public void Activate(bool activate = true) {
        activated = activate;
        toggle.interactable = activate;
    }

    private void Update() {
        if (isShowing == false) {
            return;
        }

        // hack to figure out if cities ave been crushed.
        int cityCount = Map.current.GetUnrazedCityCount();
        // Compares the cached list against the current unrazed count. On a mismatch the list is
        // rebuilt and all lines are hidden, which also destroys lines touching razed cities,
        // before redrawing.
        if (allCities.Count != cityCount) {
            allCities = Map.current.cities.WhereNot(city => city.isRazed).ToList();
            DisableDiplomacyView();
        }

        // Lines are drawn only while the diplomacy window is active in the hierarchy.
        if (diplomacyUIController.gameObject.activeInHierarchy) {
            DrawAllRelations();
        }
    }

    public void ShowDiplomacy(bool show) {
        // Showing requires activation; a request made before activation leaves the view hidden.
        isShowing = activated && show;

        if (isShowing) {
            DrawAllRelations();
            diplomacyUIController.ToggleWindow(true);
        } else {
            DisableDiplomacyView();
            diplomacyUIController.ToggleWindow(false);
        }

        // Keeps the toggle's state in line with what is actually shown.
        toggle.isOn = isShowing;
    }

    public void ToggleShow() {        
        if (activated) {
            // Uses the toggle's current state rather than isShowing to decide which way to switch.
            ShowDiplomacy(!toggle.isOn);
        }
    }

    public void DrawAllRelations() {
        foreach (City city in allCities) {
            // Each opinion is one direction, so A→B and B→A are drawn as separate lines.
            foreach(CityOpinion opinion in city.cityRelations.opinionsOfOthers.Values) {
                if(IsRelationsLineAllowed(city, opinion.theirCity)) {
                    DrawCityRelations(city, opinion.theirCity);
                }
            }
        }
    }

    /// <summary>
    /// Turns all the line renderers off.
    /// </summary>
    public void DisableDiplomacyView() {
        for (int i = 0; i < allLines.Count; i++) {
            DiplomacyRelationsLine line = allLines[i];
            // Unity objects that have been destroyed compare equal to null and are dropped.
            // Decrementing i after RemoveAt keeps the loop on the element that shifted into this
            // index.
            if (line == null) {
                allLines.RemoveAt(i);
                i--;
            } else if (line.ourCity.isRazed || line.theirCity.isRazed) {
                // In situations where cities in Cradle are destroyed at runtime
                if(line.gameObject) {
                    Destroy(line.gameObject);
                }
                allLines.RemoveAt(i);
                i--;
            } else {
                // Lines between living cities are hidden but kept, so they can be reused when the
                // view opens again.
                line.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Determines if the relations line between two cities should be drawn.
    /// </summary>
    /// <param name="city"></param>
    /// <param name="otherCity"></param>
    /// <returns></returns>
    private bool IsRelationsLineAllowed(City city, City otherCity) {
        // Same island, or both cities have a harbor, matching the reachability test in trade.
        return city.isRazed == false && otherCity.isRazed == false &&
               (city.island == otherCity.island || (city.HasHarbor && otherCity.HasHarbor));
    }

    /// <summary>
    /// Figures out how the relations between two cities progresses and adjusts the rendering.
    /// </summary>
    /// <param name="thisCity"></param>
    /// <param name="otherCity"></param>
    private void DrawCityRelations(City thisCity, City otherCity) {
        List<DiplomacyRelationsLine> diplomacyLinesToRemove = ListPool<DiplomacyRelationsLine>.Instance.Borrow();

        // Reactivates every line between unrazed cities and collects null entries. They are
        // removed after the loop because allLines cannot change during foreach.
        foreach (DiplomacyRelationsLine line in allLines) {
            if(line != null) {
                if (line.theirCity.isRazed == false && line.ourCity.isRazed == false) {
                    line.gameObject.SetActive(true);
                }
            } else {
                diplomacyLinesToRemove.Add(line);
            }            
        }

        foreach (DiplomacyRelationsLine diplomacyLine in diplomacyLinesToRemove) {
            allLines.Remove(diplomacyLine);
        }

        ListPool<DiplomacyRelationsLine>.Instance.Release(diplomacyLinesToRemove);

        // If a line for this ordered pair already exists, its positions are reused and only its
        // look is refreshed.
        foreach (DiplomacyRelationsLine diplomacyLine in allLines) {
            if (diplomacyLine.ourCity == thisCity && diplomacyLine.theirCity == otherCity) {
                UpdateLine(diplomacyLine, diplomacyLine.ourCity, diplomacyLine.theirCity, 
                    diplomacyLine.thisLineRenderer.GetPosition(0), diplomacyLine.thisLineRenderer.GetPosition(1));
                return;
            }
        }

        // Stop rendering massive amounts of lines for razed cities. I think this could be solved more elegantly.
        if (thisCity.isRazed == false && otherCity.isRazed == false) {
            // A new line is created only when no cached line exists for this pair.
            DrawLine(thisCity, otherCity);
        }
    }

    /// <summary>
    /// Initializes the prefab and populates the diplomacy line object with information.
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="towards"></param>
    private void DrawLine(City origin, City towards) {
        GameObject diploLineInstance = Instantiate(diplomacyLinePrefab, origin.centerTile.point, Quaternion.identity, origin.transform);
        DiplomacyRelationsLine diploLine = diploLineInstance.GetComponent<DiplomacyRelationsLine>();

        diploLine.ourCity = origin;
        diploLine.theirCity = towards;
        diploLine.ourPosition = origin.centerTile.point;
        diploLine.theirPosition = towards.centerTile.point;

        Vector3 difference = diploLine.ourPosition - diploLine.theirPosition;
        diploLine.thisLineRenderer.positionCount = 2;
        Vector3 ourPos = diploLine.ourPosition;
        // Ends the line slightly short of the midpoint so the two directional lines leave a gap.
        // For example, cities at x = 0 and x = 21 give an end point at x = 10.
        Vector3 theirPos = diploLine.ourPosition - difference / 2.1f;
        diploLine.thisLineRenderer.SetPosition(0, new Vector3(ourPos.x, ourPos.y + heightAboveGround, ourPos.z));
        diploLine.thisLineRenderer.SetPosition(1, new Vector3(theirPos.x, theirPos.y + heightAboveGround, theirPos.z));

        UpdateLine(diploLine, origin, towards, ourPos, theirPos);

        allLines.Add(diploLine);
    }

    private void UpdateLine(DiplomacyRelationsLine line, City origin, City towards, Vector3 pos1, Vector3 pos2) {
        // Remove the line if the city has been destroyed.
        if (origin.isRazed || towards.isRazed) {
            // The destroyed line stays in allLines until a later null check removes it.
            Destroy(line.gameObject);
            return;
        }

        SetLineRendererGraphics(line, origin, towards, pos1, pos2);        
    }

    /// <summary>
    /// Determines the relevant colors for how cities like or dislike each other.
    /// Travels from begin to end.
    /// </summary>
    /// <param name="line"></param>
    /// <param name="origin"></param>
    /// <param name="towards"></param>
    /// <param name="pos1"></param>
    /// <param name="pos2"></param>
    private void SetLineRendererGraphics(DiplomacyRelationsLine line, City origin, City towards, Vector3 pos1, Vector3 pos2) {
        CityOpinion opinion = origin.cityRelations.GetOpinionByCity(towards);
        CityFeelings feeling = opinion.GetCurrentFeeling();
        Color setColor = Color.black;

        // Like and Love share a sprite, as do Dislike and Hate; only the colour tells them apart.
        // A feeling not listed keeps black and the current sprite.
        switch (feeling) {
            case CityFeelings.Indifference:
                line.SetSprite(indifferentSprite);
                setColor = indifferentColor;
                break;
            case CityFeelings.Like:
                line.SetSprite(likeSprite);
                setColor = likeColor;
                break;
            case CityFeelings.Love:
                line.SetSprite(likeSprite);
                setColor = loveColor;
                break;
            case CityFeelings.Dislike:
                line.SetSprite(dislikeSprite);
                setColor = dislikeColor;
                break;
            case CityFeelings.Hate:
                line.SetSprite(dislikeSprite);
                setColor = hateColor;
                break;
        }

        // War overrides any feeling colour. An alliance applies only when the cities are not at
        // war.
        if (opinion.atWar) {
            setColor = warColor;
        } else if (opinion.allianceActive) {
            setColor = allianceColor;
        }

        line.thisLineRenderer.startColor = setColor;
        line.thisLineRenderer.endColor = setColor;
        // Passes 0 as the progress value and then places the end icon in the same colour.
        line.SetProgress(pos1, pos2, 0f);
        line.SetLineEndIcon(pos1, pos2, towards.centerTile.point, setColor, line.thisLineRenderer);
    }
}
