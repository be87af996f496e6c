using System;
using UnityEngine;

/// <summary>
/// The building of an expertise a city has acquired. It is raised tier by tier with metal; each finished tier
/// lets the city's expertise grow one level further.
/// </summary>
public class ExpertiseBuilding : SelectableObject
{
    public ExpertiseType expertiseType = ExpertiseType.None;

    /// <summary>
    /// SetTier activates only the model at the tier index and deactivates every other one.
    /// </summary>
    [Tooltip("Tier 0 is the building site, the last tier the finished building")]
    [SerializeField]
    GameObject[] tierModels;

    [Tooltip("How much metal each tier costs to build (index 0 builds tier 1)")]
    [SerializeField]
    int[] tierMetalCosts = { 40, 80, 120 };

    public event Action<ExpertiseType> onTierFinished = a => { };

    public Tile centerTile { get; private set; }

    public int CurrentTier { get; private set; }

    public BuildingProject BuildingProject { get; private set; }

    /// <summary>
    /// Starts at tier 0 and shows the building-site model.
    /// </summary>
    public void Initialize(Tile centerTile, City city)
    {
        this.centerTile = centerTile;
        name = string.Format("{0} building ({1})", expertiseType, city.CityName);
        SetTier(0);
    }

    /// <summary>
    /// AddProjectCost only adds a cost if the new project already counts as complete and
    /// CurrentTier is below the number of tier costs.
    /// </summary>
    public void CreateProject()
    {
        SetProject(new BuildingProject());
        AddProjectCost();
    }

    public void SetProject(BuildingProject project)
    {
        BuildingProject = project;
        if (project != null)
        {
            project.onProjectComplete += OnProjectComplete;
        }
    }

    public void SetTier(int tier)
    {
        CurrentTier = tier;
        for (int i = 0; i < tierModels.Length; i++)
        {
            tierModels[i].SetActive(i == tier);
        }
    }

    /// <summary>
    /// Puts the cost of the next tier on the project once the last one is paid, and opens a building site.
    /// </summary>
    public void AddProjectCost()
    {
        // Nothing is added while the current tier is still unpaid, or once every tier cost has
        // been used.
        if (!BuildingProject.IsComplete || CurrentTier >= tierMetalCosts.Length)
            return;

        // Old costs are cleared first, so each tier's metal cost replaces the previous one rather
        // than adding to it. Example: tier 1 costs 80, not 40 + 80.
        BuildingProject.ClearAllCosts();
        BuildingProject.AddResourceCost(Resource.Metal, tierMetalCosts[CurrentTier]);

        Map map = Map.current;
        ConstructionSite site = PrefabHelper.Spawn<ConstructionSite>(map.constructionSitePrefab, map.constructionSiteFolder);
        site.Initialize(centerTile, ConstructionSite.Type.Expertise);
        site.AddDefaultDecorationTiles(centerTile.island);
        site.Decorate(Values.follower.expertiseBuildTime);
        BuildingProject.constructionSite = site;
    }

    /// <summary>
    /// Advances exactly one tier per completed project. It does not queue the next cost;
    /// AddProjectCost must be called for that.
    /// </summary>
    void OnProjectComplete()
    {
        if (BuildingProject.constructionSite)
        {
            Destroy(BuildingProject.constructionSite.gameObject);
            BuildingProject.constructionSite = null;
        }

        SetTier(CurrentTier + 1);
        onTierFinished(expertiseType);
    }

    public override void Select()
    {
        base.Select();
        // Recorded for the LatestExpertiseBuilding tutorial target before the popup opens.
        DynamicTargetFinder.instance.SetExpertiseBuilding(gameObject);
        SelectPopup.instance.Open(this, SelectPopup.Mode.ExpertiseBuilding);
    }
}
