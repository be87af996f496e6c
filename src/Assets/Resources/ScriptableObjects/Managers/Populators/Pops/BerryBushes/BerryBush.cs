using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Smooth.Pools;
using ProtoBuf;

/// <summary>
/// Serialized as a reference, so several holders of the same bush load back as one instance; Create
/// supplies the instance from the prefab.
/// </summary>
[System.Serializable, ProtoContract(AsReferenceDefault = true)]
public class BerryBush : GameTimeSystem, ITarget, IAgeUpdate, IDangerous, IClaimable
{
    [ProtoMember(1)]
    public Tile centerTile {
        get; private set;
    }

    [ProtoMember(2)]
    public bool isClaimed {
        get;
        set;
    }

    [ProtoMember(3)]
    public int Food {
        get; private set;
    }

    [ProtoMember(4)]
    int currentAge;

    [ProtoMember(5)]
    int agesAsWithered;

    [ProtoMember(6)]
    int currentModelIndex;

    [ProtoMember(7)]
    int berryGrowth;

    [ProtoMember(8)]
    int threat;

    [SerializeField]
    GameObject[] models;

    /// <summary>
    /// This is the berry mesh that is deactivated when food = 0;
    /// </summary>
    [SerializeField, Space]
    GameObject berryMesh;

    /// <summary>
    /// All the tiles that are drained for energy while the tree is growing.
    /// Includes .drainRadius from the tree.
    /// </summary>
    List<Tile> drainTiles = new List<Tile>();

    public bool IsSeed => currentAge < Values.berries.agesToGrowFromPlanting;
    /// <summary>
    /// Needs exact equality, so currentAge must stop at AgesToFullyGrow. With 3 ages from planting
    /// and 5 to grow berries, that is age 8.
    /// </summary>
    public bool IsFullyGrown => currentAge == AgesToFullyGrow && !IsWithered;
    public bool IsWithered { get; private set; }

    public int AgesToFullyGrow => Values.berries.agesToGrowFromPlanting + Values.berries.agesToGrowBerries;

    public bool IsDangerous => threat > 0;

    public static BerryBush Create(SerializationContext context)
    {
        // Assumes the serialization context carries a SaveDataContext holding the map.
        SaveDataContext saveContext = context.Context as SaveDataContext;
        return PrefabHelper.Spawn<BerryBush>(saveContext.map.berryBushPrefab);
    }

    public void OnDeserialized() {
        SwitchModel(currentModelIndex);
        SetDrainTiles();

        transform.SetParent(Map.current.berryBushFolder);
        transform.position = centerTile.point;
        transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f);

        if (!IsWithered) {
            // Seeds keep model index -1 (nothing shown), so scale model 1, which appears once the
            // seed stage ends.
            IncreaseScaleWhileGrowing(currentModelIndex >= 0 ? currentModelIndex : 1);
        }
        else {
            DecreaseScaleWhileWithered();
        }
    }

    public void Initialize(Tile centerTile) {
        var bushValues = Values.berries;
        this.centerTile = centerTile;
        currentAge = 0;
        agesAsWithered = 0;
        // Index -1 hides every model while the bush is a seed.
        SwitchModel(-1);
        IncreaseScaleWhileGrowing(1);
        Food = 0;
        berryGrowth = 0;
        transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f);
        SetDrainTiles();

        // Sets this tile as avoid for walking since its grown
        centerTile.SetFlag(Tile.Flag.Avoid);
        ChangeAvoidFlagOnNeighbors(true);
    }

    /// <summary>
    /// Appends without clearing, so it must run once per instance or tiles get counted twice.
    /// Mountain tiles never join the drain set.
    /// </summary>
    void SetDrainTiles() {
        var drain = ListPool<Tile>.Instance.Borrow();
        IslandGetters.GetFilledCircle(centerTile.island, drain, centerTile.x, centerTile.y, Values.berries.drainRadius);
        foreach (Tile t in drain) {
            if (t.type != Tile.Type.Mountain && t.type != Tile.Type.MountainEdge) {
                drainTiles.Add(t);
            }
        }
        ListPool<Tile>.Instance.Release(drain);
    }

    public void SetToFullyGrown() {
        // Food is set before SwitchModel so the berry mesh turns on.
        Food = Values.berries.startFood.RandomValue();
        currentAge = AgesToFullyGrow;
        SwitchModel(0);
        agesAsWithered = 0;
        IncreaseScaleWhileGrowing(1);
        berryGrowth = 0;
    }

    public void SetToGrowing() {
        Food = 0;
        currentAge = 0;
        agesAsWithered = 0;
        SwitchModel(1);
        IncreaseScaleWhileGrowing(1);
        berryGrowth = 0;
    }

    public void SetToWithering() {
        if (IsFullyGrown) {
            SwitchModel(2);
        }
        else {
            SwitchModel(3);
            // The grown model is bigger than the withered (stump), so we set the scale for the withered to
            // be as if the model where the same size
            var scale = models[1].transform.localScale;
            models[3].transform.localScale = scale;
        }

        Food = 0;
        IsWithered = true;
		TutorialFlags.Set(TutorialFlags.Flag.BerryBushWithered);
    }

    /// <summary>
    /// Tries to take a number of food from the bush. 
    /// Returns the removed amount. Can be less than requested amount if the food available was fewer.
    /// </summary>
    public int TakeFood(int amount) {
        int startFood = Food;
        Food -= amount;
        // Clamps Food at 0. With 3 food and 5 requested, Food becomes 0 and 3 is returned.
        Food = Mathf.Max(Food, 0, Food);
        if (Food == 0) {
            berryMesh.SetActive(false);
        }
        return startFood - Food;
    }

    public void AgeUpdate() {
        var values = Values.berries;

        // First we check how much energy the tiles around us have, if its too low we can not grow.
        // Never die if its a seed tho
        if (!CheckAvailableEnergy() && !IsWithered) {
            SetToWithering();
        }

        // A bush that withered just above also takes its first withered age here.
        if (IsWithered) {
            UpdateWithered();
        }
        else if (IsSeed) {
            currentAge++;
            if (currentAge == Values.berries.agesToGrowFromPlanting) {
                SwitchModel(1);
            }
        }
        else {
            if (!IsFullyGrown) {
                UpdateGrowing();
            }
            if (IsFullyGrown && Food == 0) { 
                GrowBerries();
            }
            // Threat counts down only on ages where the bush is neither seed nor withered.
            UpdateThreat();
        }
    }

    /// <summary>
    /// Growing from seed to full grown.
    /// </summary>
    void UpdateGrowing() {
        DrainEnergy();
        currentAge++;
        IncreaseScaleWhileGrowing(1);
        if (IsFullyGrown) {
            SetToFullyGrown();
        }
    }

    /// <summary>
    /// Update when withered.
    /// </summary>
    void UpdateWithered() {
        agesAsWithered++;
        DecreaseScaleWhileWithered();
        if (agesAsWithered >= Values.berries.agesWitheredBeforeRemoved) {
            // Remove avoid flag for walking since its gone.
            centerTile.ClearFlag(Tile.Flag.Avoid);
            ChangeAvoidFlagOnNeighbors(false);

            Map.current.RemoveBerryBush(this);
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Growing from berry picked to next picking.
    /// </summary>
    void GrowBerries() {
        DrainEnergy();

        berryGrowth++;
        // Half way there we can switch back to full grown Tree-mesh
        if (currentModelIndex != 1 && berryGrowth >= Values.berries.agesToRegrowBerries / 2) {
            SwitchModel(1);
        }
        // When we have grown fully, we can make it so that it has berries.
        if (berryGrowth > Values.berries.agesToRegrowBerries) {
            SetToFullyGrown();
        }
    }

    bool CheckAvailableEnergy() {
        // With no drain tiles this is 0/0, giving NaN, so the check fails and the bush withers.
        float avgEn = drainTiles.Sum(t => t.Energy) / drainTiles.Count;
        return avgEn >= Values.berries.minEnergyToLive;
    }

    void DrainEnergy() {
        // The share is computed over all drain tiles, though only the filtered subset is passed
        // on.
        float drain = Values.berries.energyDrain / drainTiles.Count;

        // This makes it so that not all tiles are drained equaly.
        List<Tile> filteredTiles = ListPool<Tile>.Instance.Borrow();
        for (int i = 0; i < drainTiles.Count; i++) {
            // Calculate the p value:
            float p = (float)i / (float)drainTiles.Count;
            // p is 0 when i is 0 (beginning). And 1 when i is at the end of the array
            p = p * 100f;
            // Depends only on i and the tile count, so the same tiles are picked every age.
            float noise = Mathf.PerlinNoise(p, p);
            if (noise >= 0.5f) {
                filteredTiles.Add(drainTiles[i]);
            }
        }

        centerTile.island.water.SpendEnergyFrom(filteredTiles, drain);
        ListPool<Tile>.Instance.Release(filteredTiles);
    }

    void SwitchModel(int index) {
        // Deactivate all models.
        foreach (var model in models) {
            model.gameObject.SetActive(false);
        }
        // Activate the one model
        if (index >= 0) {
            models[index].SetActive(true);
        }

        // Berry mesh follows Food, so callers must set Food before switching models.
        bool berryMeshactivation = Food == 0 ? false : true;
        berryMesh.SetActive(berryMeshactivation);

        currentModelIndex = index;
    }

    /// <summary>
    /// Increases the scale of the current model. Starts when the bush is planted.
    /// </summary>
    void IncreaseScaleWhileGrowing(int modelIndex) {
        var values = Values.berries;
        int agesToGrow = values.agesToGrowBerries;
        // With 3 planting and 5 growth ages, age 5 gives t = 0.4. Lerp clamps t, so seed ages stay
        // at startScale.
        float t = (float)(currentAge - values.agesToGrowFromPlanting) / (float)(agesToGrow);
        models[modelIndex].transform.localScale = Vector3.Lerp(Vector3.one * values.startScale, Vector3.one, t);
    }

    /// <summary>
    /// Decreases the scale of the model while its withering.
    /// </summary>
    void DecreaseScaleWhileWithered() {
        var values = Values.berries;
        float t = (float)agesAsWithered / (float)values.agesWitheredBeforeRemoved;

        // Lerps from the current scale, not the original, so the shrink compounds each age. It
        // reaches zero when t hits 1.
        Vector3 startScale = models[currentModelIndex].transform.localScale;
        Vector3 endTarget = Vector3.zero;
        models[currentModelIndex].transform.localScale = Vector3.Lerp(startScale, endTarget, t);
    }

    /// <summary>
    /// Changes the avoid flag of all neighbors (in a radius).
    /// </summary>
    void ChangeAvoidFlagOnNeighbors(bool setToAvoid) {
        List<Tile> neighbors = ListPool<Tile>.Instance.Borrow();
        IslandGetters.GetCloseNeighbors(centerTile.island, neighbors, centerTile.x, centerTile.y);
        foreach (var tile in neighbors) {
            if (setToAvoid) {
                tile.SetFlag(Tile.Flag.Avoid);
            }
            else {
                tile.ClearFlag(Tile.Flag.Avoid);
            }
        }
        ListPool<Tile>.Instance.Release(neighbors);
    }


    public void SetAsThreat() {
        // Counts down one per age in UpdateThreat; IsDangerous holds until it reaches 0.
        threat = Values.follower.scaredForAges;
    }

    public void UpdateThreat() {
        threat = Mathf.Max(threat - 1, 0);
    }
}
