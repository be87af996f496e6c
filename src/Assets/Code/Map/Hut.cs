/*
 * Decorates a follower's home. Init names the hut, picks child tiles around the home, and shuffles
 * the district buildings among their authored positions, storing the result so OnDeserialized can
 * restore the same layout. Highlight requests are tracked per source, so the selection marker
 * stays on until every source releases it. Doctrine decor sets are switched on or off as whole
 * arrays. TakeBabyTile hands out baby tiles and ReturnBabyTile takes them back, with the home tile
 * as the fallback.
 */
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Hut : MonoBehaviour, ITarget, IClaimable {


    [SerializeField] private ParticleSystem smoke;
    [SerializeField] private GameObject selectNotification;
    [System.NonSerialized]
    public Follower follower;

    [Header("District buildings")]

    [SerializeField] private GameObject[] districtBuildings;

    [Header("Doctrine decorations")]

    [SerializeField] private GameObject[] hegemonyDecor = null;
    [SerializeField] private GameObject[] profiteersDecor = null;
    [SerializeField] private GameObject[] unitedDecor = null;
    [SerializeField] private GameObject[] maintainersDecor = null;
    [SerializeField] private GameObject[] flexibleDecor = null;
    [SerializeField] private GameObject[] preserversDecor = null;

    [ProtoMember(1)] public bool isClaimed { get; set; }

    [ProtoMember(2)] private List<Tile> babyTiles;

    [ProtoMember(3)] private List<BuildingPlacement> buildingPlacements;

    /// <summary>
    /// Sources currently highlighting the hut. The marker is hidden only when this list becomes
    /// empty.
    /// </summary>
    private List<HighlightedBy> highlightedByObjects = Memory.New<List<HighlightedBy>>();

    public enum HighlightedBy {
        WordHighlight = 0,
        FollowerSelection = 1,
        Tutorial = 2
    }

    [ProtoContract]
    public class BuildingPlacement {
        [ProtoMember(1)] public Vector3 pos;
        [ProtoMember(2)] public Quaternion rot;

        public BuildingPlacement() { }
        public BuildingPlacement(Vector3 pos, Quaternion rot) {
            this.pos = pos;
            this.rot = rot;
        }
    }

    /// <summary>
    /// Reads the follower's home tile, so follower must be set before Init or any baby-tile call.
    /// </summary>
    public Tile centerTile
    {
        get { return follower.homeTile; }
    }

    public bool IsHighlighted => selectNotification.activeSelf;

    public void Init() {
        name = "Hut for " + follower.name;
        babyTiles = Memory.New<List<Tile>>();
        CreateBabyTiles();
        RandomizeBuildingPlacement();
    }

    /// <summary>
    /// Restores the saved layout instead of shuffling again. babyTiles is created empty if none was
    /// restored.
    /// </summary>
    public void OnDeserialized() {
        name = "Hut for " + follower.name;
        if (babyTiles == null) {
            babyTiles = Memory.New<List<Tile>>();
        }

        SetBuildingPlacements();
    }

    /// <summary>
    /// Collects each district building's authored local transform, shuffles the list and reassigns
    /// it, so the buildings swap places with one another.
    /// </summary>
    private void RandomizeBuildingPlacement() {
        buildingPlacements = Memory.New<List<BuildingPlacement>>();

        for (int i = 0; i < districtBuildings.Length; i++) {
            var b = districtBuildings[i];
            buildingPlacements.Add(new BuildingPlacement(b.transform.localPosition, b.transform.localRotation));
        }

        buildingPlacements.Shuffle();

        SetBuildingPlacements();
    }

    /// <summary>
    /// Indexes buildingPlacements by building, so it needs at least as many entries as
    /// districtBuildings.
    /// </summary>
    private void SetBuildingPlacements() {
        for (int i = 0; i < districtBuildings.Length; i++) {
            var b = districtBuildings[i];
            b.transform.localPosition = buildingPlacements[i].pos;
            b.transform.localRotation = buildingPlacements[i].rot;
        }
    }

    /// <summary>
    /// Factory used during loading. It spawns a fresh hut prefab taken from the map in the save
    /// context.
    /// </summary>
    public static Hut Create(SerializationContext context) {
        SaveDataContext hc = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Hut>(hc.map.followerHutPrefab);
    }

    public void EnableSmoke() {
        smoke.Play();
    }

    public void DisableSmoke() {
        smoke.Stop();
    }

    public void Select() {
        selectNotification.SetActive(true);
    }

    public void Deselect() {
        selectNotification.SetActive(false);
    }

    /// <summary>
    /// For example, if WordHighlight and Tutorial both highlight the hut, releasing WordHighlight
    /// keeps the marker, and then releasing Tutorial hides it. A repeated request from the same
    /// source is ignored.
    /// </summary>
    public void HighlightHut(HighlightedBy highlightingObject, bool p_highlight = true) {

        if (!p_highlight) {
            highlightedByObjects.Remove(highlightingObject);

            if (highlightedByObjects.Count == 0) {
                Deselect();
            }
        }
        else {
            if (!highlightedByObjects.Contains(highlightingObject)) {
                highlightedByObjects.Add(highlightingObject);
                Select();
            }
        }
    }

    public void DisableAllDecor() {
        EnableEntireGameObjectArray(hegemonyDecor, false);
        EnableEntireGameObjectArray(profiteersDecor, false);
        EnableEntireGameObjectArray(unitedDecor, false);
        EnableEntireGameObjectArray(maintainersDecor, false);
        EnableEntireGameObjectArray(flexibleDecor, false);
        EnableEntireGameObjectArray(preserversDecor, false);
    }

    void EnableEntireGameObjectArray(GameObject[] array, bool enable = true) {
        for (int i = 0; i < array.Length; i++) {
            array[i].SetActive(enable);
        }
    }

    /// <summary>
    /// Only enables one set and leaves the other sets as they are, so call DisableAllDecor first
    /// when switching doctrine.
    /// </summary>
    public void ActivateDecorByDoctrineType(DoctrineType p_type) {
        switch (p_type) {
            case DoctrineType.Hegemony:
                EnableEntireGameObjectArray(hegemonyDecor);
                break;
            case DoctrineType.Profiteers:
                EnableEntireGameObjectArray(profiteersDecor);
                break;
            case DoctrineType.United:
                EnableEntireGameObjectArray(unitedDecor);
                break;
            case DoctrineType.Maintainers:
                EnableEntireGameObjectArray(maintainersDecor);
                break;
            case DoctrineType.Flexible:
                EnableEntireGameObjectArray(flexibleDecor);
                break;
            case DoctrineType.Preservers:
                EnableEntireGameObjectArray(preserversDecor);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes and returns a random baby tile. When none remain, it returns the home tile instead,
    /// without taking it from anywhere.
    /// </summary>
    public Tile TakeBabyTile() {
        if (babyTiles == null || babyTiles.Count == 0) {
            return centerTile;
        }

        return babyTiles.TakeAt(Random.Range(0, babyTiles.Count));
    }

    /// <summary>
    /// Skips the home tile so the fallback from TakeBabyTile never enters the list.
    /// </summary>
    public void ReturnBabyTile(Tile tile) {
        if (tile != centerTile) {
            babyTiles.Add(tile);
        }
    }

    public void CreateBabyTiles() {
        babyTiles.Clear();
        CreateChildDomain(centerTile, babyTiles);
    }

    /// <summary>
    /// Samples the circle of radius childDistanceFromHut evenly by index. For example, 12 circle
    /// tiles and childrenMax 4 give step 3 and pick indices 0, 3, 6 and 9. An empty circle adds
    /// nothing.
    /// </summary>
    static void CreateChildDomain(Tile centerTile, List<Tile> list) {
        var fv = Values.follower;
        var is_ = centerTile.island;

        var tiles = ListPool<Tile>.Instance.Borrow();
        is_.GetCircle(tiles, centerTile.x, centerTile.y, fv.childDistanceFromHut);

        var childCount = Mathf.Min(fv.childrenMax, tiles.Count);

        list.Reserve(childCount);

        var step = childCount > 0 ? tiles.Count / childCount : 0;
        for (int i = 0; i < childCount; i++) {
            list.Add(tiles[i * step]);
        }

        ListPool<Tile>.Instance.Release(tiles);
    }
}
