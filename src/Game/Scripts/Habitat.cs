/*
 * Holds one animal group's territory: its tiles, center tile, inhabitants, and recent birth and
 * death stamps, saved through protobuf. SetTiles replaces the tile list and marks the tiles
 * avoidable when the animal values ask for it. For herbivores, it also sets an immediate average
 * energy over edible tiles, then restarts a coroutine on Map.current that recomputes the value.
 * After loading, OnDeserialized rebuilds inhabitants if missing and reruns SetTiles. On each age
 * update, a habitat with inhabitants may migrate; a successful move reinitialises each
 * inhabitant's agent and clears the scared flag.
 */
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ProtoContract]
public class Habitat {
    [ProtoMember(1)]
    public Tile centerTile;
    [ProtoMember(2, AsReference = true)]
    List<Tile> tiles;

    [ProtoMember(9)]
    bool scared;
    /// <summary>
    /// Not saved; SetTiles stops it before the tiles change.
    /// </summary>
    Coroutine herbivoreFoodCalculation;

    /// <summary>
    /// Game-age stamps, pruned by RemoveOldEntries when stats are read.
    /// </summary>
    [ProtoMember(7, IsPacked = true)]
    List<int> recentBirths = Memory.New<List<int>>();
    [ProtoMember(8, IsPacked = true)]
    List<int> recentDeaths = Memory.New<List<int>>();

    [ProtoMember(4, AsReference = true)]
    public List<Animal> inhabitants;
    [ProtoMember(5)]
    public int moveTimer;
    [ProtoMember(6)]
    public AnimalType animalType;

    public Habitat() {
    }

    public Habitat(IEnumerable<Tile> tiles) {
        this.tiles = tiles.ToList();
        this.inhabitants = new List<Animal>(0); // small initial capacity since there are probably none during setup
    }

    public Island island {
        get {
            return centerTile.island;
        }
    }

    public bool IsScared {
        get {
            return scared;
        }
    }

    public float HerbivoreFood {
        get; private set;
    }

    public IEnumerable<Tile> Tiles {
        get {
            return tiles;
        }
    }

    public int TileCount {
        get {
            return tiles.Count;
        }
    }

    public Tile GetTile(int index) {
        return tiles[index];
    }

    public AnimalValues AnimalValues {
        get {
            return Values.AnimalTypeValues(animalType);
        }
    }
    
    public bool AnyInhabitants {
        get {
            return inhabitants.Count > 0;
        }
    }

    public void Init(AnimalType animalType) {
        this.animalType = animalType;
        this.inhabitants = Memory.New<List<Animal>>();
    }

    public void SetTiles(Tile setCenterTile, List<Tile> setTiles) {
        bool herbivore = animalType.IsHerbivore();

        // cancel food calc until tiles are updated
        if (herbivoreFoodCalculation != null) {
            Map.current.StopCoroutine(herbivoreFoodCalculation);
        }

        this.centerTile = setCenterTile;

        if (tiles == null) {
            this.tiles = Memory.New<List<Tile>>();
        } else {
            this.tiles.Clear();
        }
        this.tiles.AddRange(setTiles);

        if (this.AnimalValues.followersAvoidHabitat) {
            TileHelpers.SetTilesToAvoidable(tiles);
        }

        if (herbivore) {
            var grass = tiles.Where(t => global::AnimalValues.IsTileEdible(t.type, AnimalValues));
            var totalFood = grass.Select(t => t.Energy).Sum();
            var grassCount = grass.Count();
            // Example: edible tiles with energy 2, 4 and 6 give 4; no edible tiles give 0.
            this.HerbivoreFood = grassCount == 0 ? 0 : totalFood / grassCount;
            StartCalculateHerbivoreFood();
        }
    }

    void StartCalculateHerbivoreFood() {
        // Keeps the coroutine handle so the next SetTiles can stop it, and passes this method
        // itself as the second argument.
        herbivoreFoodCalculation = Map.current.StartCoroutine(CalculateHerbivoreFood(), StartCalculateHerbivoreFood);
    }

    /// <summary>
    /// Each group of edible-tile energies adds its sum to foodAcc and 2 to countAcc; the final
    /// callback stores foodAcc / countAcc as HerbivoreFood.
    /// </summary>
    IEnumerator CalculateHerbivoreFood() {
        int interval = 2;
        float foodAcc = 0f;
        int countAcc = 0;
        return tiles.Where(t => global::AnimalValues.IsTileEdible(t.type, AnimalValues)).Select(t => t.Energy).Group(interval).Do(
            xs => {
                foodAcc += xs.Sum();
                countAcc += interval;
            },
            () => {
                HerbivoreFood = countAcc == 0f ? 0f : foodAcc / countAcc;
            }).GetEnumerator();
    }

    [ProtoAfterDeserialization]
    void OnDeserialized() {
        if (inhabitants == null) {
            this.inhabitants = Memory.New<List<Animal>>();
        }

        // SetTiles clears tiles before adding from its argument, so passing tiles itself would
        // empty it; a pooled copy is passed instead.
        var localTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        localTiles.AddRange(tiles); // avoid re-entrancy
        SetTiles(centerTile, localTiles);
        Smooth.Pools.ListPool<Tile>.Instance.Release(localTiles);
    }

    public void RegisterBirth() {
        recentBirths.Add(GameTime.GetInstance().totalAges);
    }

    public void RegisterDeath() {
        recentDeaths.Add(GameTime.GetInstance().totalAges);
    }

    /// <summary>
    /// Lazily gathers animals from other species' habitats on this island whose center tile lies
    /// within this species' habitat radius of this center tile.
    /// </summary>
    public IEnumerable<Animal> IntrudingAnimals() {
        var map = Map.current;
        return
            map.antelopeHabitats
            .Concat(map.ostrichHabitats)
            .Concat(map.lionHabitats)
            .Concat(map.hyenaHabitats)
            .Concat(map.hippoHabitats)
            .Where(h => h.island == island && h.animalType != animalType)
            .SelectMany(h => h.inhabitants)
            .Where(a => TileHelpers.RealDistance(a.centerTile, centerTile) <= Values.AnimalTypeValues(animalType).habitatRadius);
    }

    public IEnumerable<Follower> IntrudingFollowers() {
        return
            Map.current.cities
            .Where(c => c.island == island)
            .SelectMany(c => c.followers)
            .Where(f => TileHelpers.RealDistance(f.centerTile, centerTile) <= Values.AnimalTypeValues(animalType).habitatRadius);
    }

    void RemoveOldEntries(List<int> list) {
        // i-- after RemoveAt re-checks the element that slid into the removed slot. Example:
        // totalAges 50 and span 10 drop stamps below 40 and keep 40.
        for (int i = 0; i < list.Count; i++) {
            if (list[i] < GameTime.GetInstance().totalAges - Values.calendar.animalsRecentAgeSpan) {
                list.RemoveAt(i--);
            }
        }
    }

    public void CalculateAndGetRecentBirthDeathStats(out float ratio, out int diff) {
        RemoveOldEntries(recentBirths);
        RemoveOldEntries(recentDeaths);
        // With no recent deaths the ratio is 0 even if births exist; 3 births and 2 deaths give
        // 1.5 and diff 1.
        ratio = recentDeaths.Count > 0 ? recentBirths.Count / (float)recentDeaths.Count : 0f;
        diff = recentBirths.Count - recentDeaths.Count;
    }

    public void SnapTo() {
        centerTile.SnapTo();
    }

    public void OnAgeUpdate() {
        MigrationCheck();
    }

    void MigrationCheck() {
        var reason = MigrationReason.None;
        if (AnyInhabitants && AnimalMigration.CheckMigration(this, out reason)) {
            bool success = AnimalMigration.MoveHabitat(this);
            if (success) {
                for (int i = 0; i < inhabitants.Count; i++) {
                    inhabitants[i].agent.CancelAllOrders();
                    inhabitants[i].agent.Init();
                }

                scared = false;
            }
        }
    }

    public void ScareAway() {
        // Only a successful migration in MigrationCheck resets this flag.
        this.scared = true;
    }

    public enum MigrationReason {
        None,
        LackOfFood,
        Predators,
        Hunted,
        Scared
    }
}
