/*
 * Gives a city a harbour when enough coast lies within reach of its center. AttemptPlaceHarbour
 * collects Coast and CoastSeaEdge tiles from the city's influence. If CanPlaceHarbour passes,
 * InitAndSpawnBuildings claims those tiles and spawns up to four deck buildings on sea-edge tiles.
 * SetBoatTiles then uses the middle deck building for the dock tile and boat spawn point, and may
 * add water buildings that reposition city.boatPosition. claimedTiles records every tile flagged
 * here so DestroyHarbour can unflag them, and GetPathTo caches sea paths to other harbours.
 */
using Smooth.Collections;
using Smooth.Pools;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Harbour {

    public Harbour(City city) {
        this.city = city;
    }

    [NonSerialized] public City city;

    public bool usable { get; private set; }

    public Tile preferredDockTile;
    public GameObject harbourBuildingsParent;
    public Vector3 boatSpawnPosition;

    public List<Tile> seaDockingTiles = Memory.New<List<Tile>>();
    public List<Tile> claimedTiles = Memory.New<List<Tile>>();
    public List<HarbourBuilding> harbourBuildings = Memory.New<List<HarbourBuilding>>();
    public HarbourBuilding centerHarborBuilding;

    public List<Tile> harbourTiles;

    /// <summary>
    /// Cache of sea paths keyed by destination harbour. Entries are never removed in this class.
    /// </summary>
    Dictionary<Harbour, List<Vector2>> seaPaths = new Dictionary<Harbour, List<Vector2>>();

    /// <summary>
    /// Later calls return the cached list, so every caller shares the same List instance for a
    /// given target. Paths are searched from island to island with zero start and end offsets.
    /// </summary>
    public List<Vector2> GetPathTo(Harbour target) {
        List<Vector2> path;
        if (seaPaths.TryGetValue(target, out path)) {
            return path;
        }

        path = Memory.New<List<Vector2>>();

        World.GetInstance().FindSeaPath(city.island, Vector2.zero, target.city.island, Vector2.zero, path);

        seaPaths.Add(target, path);

        return path;
    }

    /// <summary>
    /// Borrows pooled lists and releases them at the end. This works because InitAndSpawnBuildings
    /// copies the tiles it keeps into the harbour's own lists.
    /// </summary>
    public static void AttemptPlaceHarbour(City city) {
        var map = Values.map;

        var coastTiles = ListPool<Tile>.Instance.Borrow();
        var coastCloseToSeaTiles = ListPool<Tile>.Instance.Borrow();

        var canPlaceHarbourTown = CanPlaceHarbour(city.centerTile, city.influence.tiles, coastTiles, coastCloseToSeaTiles);

        if (canPlaceHarbourTown) {
            city.harbour = new Harbour(city);
            city.harbour.InitAndSpawnBuildings(coastTiles, coastCloseToSeaTiles);
        }

        ListPool<Tile>.Instance.Release(coastTiles);
        ListPool<Tile>.Instance.Release(coastCloseToSeaTiles);
    }

    /// <summary>
    /// Needs strictly more Coast tiles than harbourSpawnMinTileCount, plus at least one
    /// CoastSeaEdge tile, within harbourMaxDistance of the center. For example, with a minimum of
    /// 3, exactly 3 coast tiles fail.
    /// </summary>
    public static bool CanPlaceHarbour(Tile centerTile, IEnumerable<Tile> influenceTiles) {
        var coastTilesCount = 0;
        var coastCloseToSeaTilesCount = 0;
        foreach (var tile in influenceTiles) {
            if (TileHelpers.RealDistance(tile, centerTile) <= Values.map.harbourMaxDistance) {
                if (tile.type == Tile.Type.Coast) coastTilesCount++;
                else if (tile.type == Tile.Type.CoastSeaEdge) {
                    coastCloseToSeaTilesCount++;
                }
            }
        }

        return coastTilesCount > Values.map.harbourSpawnMinTileCount && coastCloseToSeaTilesCount > 0;
    }

    /// <summary>
    /// List-filling variant. Its checks use the lists' Count, so the lists must arrive empty, or
    /// earlier contents count toward the limits.
    /// </summary>
    public static bool CanPlaceHarbour(Tile centerTile, IEnumerable<Tile> influenceTiles, IList<Tile> resultCoastTiles, IList<Tile> resultCoastCloseToSeaTiles) {
        foreach (var tile in influenceTiles) {
            if (TileHelpers.RealDistance(tile, centerTile) <= Values.map.harbourMaxDistance) {
                if (tile.type == Tile.Type.Coast) resultCoastTiles.Add(tile);
                else if (tile.type == Tile.Type.CoastSeaEdge) {
                    resultCoastCloseToSeaTiles.Add(tile);
                }
            }
        }
        return resultCoastTiles.Count > Values.map.harbourSpawnMinTileCount && resultCoastCloseToSeaTiles.Count > 0;
    }

    /// <summary>
    /// Flags every candidate tile as City and claimed before placing buildings. It then uses up the
    /// passed lists by removing tiles near each dock.
    /// </summary>
    public void InitAndSpawnBuildings(List<Tile> coastTiles, List<Tile> coastCloseToSeaTiles) {
        usable = true;

        harbourBuildingsParent = new GameObject("HarbourBuildings");
        harbourBuildingsParent.transform.SetParent(city.transform, false);

        if (coastTiles.Count > 0) {
            for (int j = 0; j < coastTiles.Count; j++) {
                coastTiles[j].SetFlag(Tile.Flag.City);
                coastTiles[j].isClaimed = true;
                claimedTiles.Add(coastTiles[j]);
            }
        }

        if (coastCloseToSeaTiles.Count > 0) {
            for (int j = 0; j < coastCloseToSeaTiles.Count; j++) {
                coastCloseToSeaTiles[j].SetFlag(Tile.Flag.City);
                coastCloseToSeaTiles[j].isClaimed = true;
                claimedTiles.Add(coastCloseToSeaTiles[j]);
            }
        }

        // Places at most four deck buildings. After each one, its tile and the neighbours within
        // radius 1 are removed from both lists. The next index therefore reads a shorter list, and
        // later docks land away from earlier ones.
        for (int i = 0; coastCloseToSeaTiles.Count > i && i < 4; i++) {
            var sea = coastCloseToSeaTiles[i];
            seaDockingTiles.Add(sea);

            var buildingPrefab = city.map.harbourBuildingDeckPrefabs.Random().value;
            var deckBuilding = PrefabHelper.Spawn<HarbourBuilding>(buildingPrefab, sea.point, Quaternion.identity, harbourBuildingsParent.transform);
            deckBuilding.tile = sea;

            // Faces the building along its horizontal offset from harbourBuildingsParent, which
            // sits at the city's origin, so docks look away from the city.
            var lookDir = new Vector3(deckBuilding.transform.localPosition.x, 0, deckBuilding.transform.localPosition.z).normalized;
            deckBuilding.transform.rotation = Quaternion.LookRotation(lookDir);

            harbourBuildings.Add(deckBuilding);

            var tiles = Memory.New<List<Tile>>();
            IslandGetters.GetFilledCircle(city.island, tiles, sea.x, sea.y, 1);

            foreach (var t in tiles) {
                coastTiles.Remove(t);
            }

            foreach (var t in tiles) {
                coastCloseToSeaTiles.Remove(t);
            }
        }

        var landBuildingCount = 0;

        if (landBuildingCount > 0) {
            for (int i = 0; i < landBuildingCount; i++) {
                var origin = harbourBuildings.Random().value.tile;

                var itemPrefab = city.map.harbourBuildingSimplePrefabs.Random().value;
                var harborBuilding = PrefabHelper.Spawn<HarbourBuilding>(itemPrefab, origin.point, Quaternion.identity, harbourBuildingsParent.transform);
                harborBuilding.tile = origin;
                harborBuilding.tile.SetFlag(Tile.Flag.City);
                harborBuilding.tile.isClaimed = true;
                harborBuilding.transform.rotation = itemPrefab.transform.rotation;
                harborBuilding.transform.Rotate(Vector3.up, 90 * UnityEngine.Random.Range(0, 4));

                harbourBuildings.Add(harborBuilding);

                coastTiles.Remove(origin);
            }
        }

        SetBoatTiles();
    }

    /// <summary>
    /// The middle building, at index Count / 2 (1 of 3, or 2 of 4), supplies the dock tile, the
    /// center building and the boat spawn point. SetOffSetPos must run first because
    /// boatSpawnPosition reads offsetPosition.
    /// </summary>
    private void SetBoatTiles() {
        if(harbourBuildings.Count > 0) {
            int preferredDepositiIndex = harbourBuildings.Count / 2;
            preferredDockTile = harbourBuildings[preferredDepositiIndex].tile;

            for (int i = 0; i < harbourBuildings.Count; i++) {
                harbourBuildings[i].SetOffSetPos();
            }

            int centerIndex = harbourBuildings.Count / 2;
            centerHarborBuilding = harbourBuildings[centerIndex];

            boatSpawnPosition = harbourBuildings[harbourBuildings.Count / 2].offsetPosition;
            city.boatPosition = boatSpawnPosition;

            if (Map.current.spawnIndividualWaterBuildings) {
                SpawnWaterBuildingPrefabs();
            }
        }
        else {
            Debug.Log("Harbour town with no harbour buildings. Yarr matey! This should not happen!");
        }
    }

    /// <summary>
    /// Adds one water building as a child of each deck building and moves it along the deck's
    /// forward axis by a random mooring offset. With two or more deck buildings, the second one's
    /// water building replaces city.boatPosition, placed 20 units further along world forward.
    /// </summary>
    private void SpawnWaterBuildingPrefabs() {
        int wharfBuildingCount = harbourBuildings.Count;

        Debug.Log("Harbourbuildings: " + harbourBuildings.Count);
        if (wharfBuildingCount > 0) {
            for (int i = 0; i < wharfBuildingCount; i++) {
                Vector3 deckBuildingWorldPos = harbourBuildings[i].tile.point;

                var itemPrefab = city.map.harbourBuildingWaterPrefabs.Random().value;

                var waterBuilding = PrefabHelper.Spawn<HarbourBuilding>(itemPrefab, deckBuildingWorldPos, Quaternion.identity, harbourBuildings[i].transform);

                waterBuilding.transform.localPosition = Vector3.zero;
                waterBuilding.transform.localRotation = harbourBuildings[i].transform.localRotation;
                waterBuilding.transform.localPosition += Vector3.forward * Values.map.harbourMooringOffset.RandomValue();

                if (i == 1) {
                    city.boatPosition = waterBuilding.transform.position;
                    city.boatPosition += Vector3.forward * 20;
                }
            }
        }
    }

    void Update() {
        if (seaDockingTiles.Count > 0 && preferredDockTile == null && boatSpawnPosition == Vector3.zero) {
            SetBoatTiles();
        }
    }

    /// <summary>
    /// Passes the state to each building so it shows either its usable or its destroyed visual.
    /// </summary>
    public void SetUsable(bool usable = true) {
        this.usable = usable;
        
        foreach (var hb in harbourBuildings) {
            hb.SetUsable(usable);
        }
    }

    /// <summary>
    /// Unflags the building tiles and every claimed tile. Buildings without a tile are not
    /// destroyed one by one, but destroying harbourBuildingsParent removes them as its children.
    /// </summary>
    public void DestroyHarbour() {
        usable = false;

        foreach (var item in harbourBuildings) {
            if (item.tile != null) {
                item.tile.ClearFlag(Tile.Flag.City);
                item.tile.isClaimed = false;
                GameObject.Destroy(item.gameObject);
            }
        }

        foreach (var t in claimedTiles) {
            t.ClearFlag(Tile.Flag.City);
            t.isClaimed = false;
        }

        claimedTiles.Clear();
        harbourBuildings.Clear();
        seaDockingTiles.Clear();

        GameObject.Destroy(harbourBuildingsParent);
        harbourBuildingsParent = null;
    }
}
