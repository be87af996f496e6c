/*
 * Scatters decorative huts on free tiles in a ring around a city centre, and groups each hut under
 * its nearest obstruction tile. Callers can then show, hide or destroy the huts of one obstruction
 * tile or of all of them. SpawnHuts rebuilds everything: it destroys the old groups, makes an
 * empty group per obstruction tile, then spawns hidden huts on randomly taken free tiles and
 * registers each of those tiles as a city obstruction. Groups are protobuf contracts, so their
 * huts, tiles and active flag can be serialized.
 */
using System.Collections.Generic;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;
using ProtoBuf;


public class FillerHuts : MonoBehaviour
{
    [SerializeField] Transform fillerParent;
    [SerializeField] List<GameObject> fillerHutVariants = new List<GameObject>();

    [ProtoContract(AsReferenceDefault = true)]
    class FillerHutTileGroup
    {
        [ProtoMember(1)] public List<GameObject> fillerHuts = new List<GameObject>();
        [ProtoMember(2)] public List<Tile> tiles = new List<Tile>();
        [ProtoMember(3)] public bool active;

        public void HideHuts(bool p_hide = true)
        {
            // active is true only when the group has huts and is being shown.
            active = (fillerHuts.Count > 0 && !p_hide);
            for (int i = 0; i < fillerHuts.Count; i++)
            {
                fillerHuts[i].SetActive(!p_hide);
            }
        }

        public void DestroyHuts()
        {
            active = false;

            for (int i = 0; i < fillerHuts.Count; i++)
            {
                Destroy(fillerHuts[i]);
            }

            // Destroy takes effect at the end of the frame; clearing the list drops the references
            // right away.
            fillerHuts.Clear();
        }
    }

    ProtoWrap.Dictionary<Tile, FillerHutTileGroup> tileGroups = new ProtoWrap.Dictionary<Tile, FillerHutTileGroup>();

    public City city;

    public void SpawnHuts(Tile centerTile, List<Tile> obstructionTiles)
    {
        var map = Values.map;
        var island = city.island;
        
        // Old huts are destroyed before the groups are cleared, so none are left without a group.
        RemoveFillerGroups();
        
        for (int i = 0; i < obstructionTiles.Count; i++)
        {
            tileGroups.Add(obstructionTiles[i], new FillerHutTileGroup());

        }

        List<Tile> availableTiles = ListPool<Tile>.Instance.Borrow();

        // Collects tiles between the centre clearance distance and the city circle minus the
        // spawn-area reduction.
        IslandGetters.GetDonut(island, availableTiles, centerTile.x, centerTile.y, map.fillerHutClearDistanceCenter, map.cityBoundariesCircle - map.fillerHutSpawnAreaReduction);
        
        for (int i = 0; i < availableTiles.Count; i++)
        {
            Tile t = availableTiles[i];
            if (t.isObstructed)
            {
                // The i-- rechecks the tile that shifts into slot i after a removal.
                availableTiles.RemoveAt(i--);
            }
        }

        // The count is truncated: 40 free tiles at saturation 0.25 give 10 huts, while 3 tiles
        // give 0.
        int desiredFillerHutCount = (int)(availableTiles.Count * map.fillerHutSaturation);

        if(desiredFillerHutCount > 0) {

            for (int i = 0; i < desiredFillerHutCount; i++) {
                Tile t1 = availableTiles.TakeRandom();
                SpawnRandomFillerHutAtTile(t1, false);

                city.obstructions.AddObstructionTile(t1);
            }
        }

        ListPool<Tile>.Instance.Release(availableTiles);
    }

    public void ActivateFillerHutGroupByParentTile(Tile parentTile, bool activate)
    {
        if (tileGroups.ContainsKey(parentTile))
        {
            tileGroups[parentTile].HideHuts(!activate);
        }
    }

    public void SpawnRandomFillerHutAtTile(Tile p_tile, bool p_activeFromStart)
    {
        GameObject prefab = fillerHutVariants.Random().value;

        GameObject go = Instantiate(prefab, fillerParent, false);
        go.name = string.Format("FillerHut ({0}, {1})", p_tile.x, p_tile.y);
        go.transform.position = p_tile.point;
        go.transform.rotation = prefab.transform.rotation;
        // Random.Range with ints excludes the upper bound, so the extra yaw is 0, 90, 180 or 270
        // degrees.
        go.transform.Rotate(Vector3.up, 90f * Random.Range(0, 4));

        // This needs at least one group: with tileGroups empty, the lookup key is default(Tile).
        tileGroups[GetClosestObstructionParent(p_tile)].fillerHuts.Add(go);
        go.SetActive(p_activeFromStart);
    }

    Tile GetClosestObstructionParent(Tile tile)
    {
        var returnValue = default(Tile);
        var closestDistance = float.MaxValue;

        foreach (var entry in tileGroups)
        {
            var distance = Vector3.Distance(entry.Key.point, tile.point);
            // Strict less-than keeps the first enumerated tile when distances are equal.
            if (distance < closestDistance)
            {
                closestDistance = distance;
                returnValue = entry.Key;
            }
        }

        return returnValue;
    }

    public void HideAllHuts(bool p_hide = true)
    {
        foreach (var entry in tileGroups) {
            entry.Value.HideHuts(p_hide);
        }
    }

    public void DestroyAllHuts()
    {
        foreach (var entry in tileGroups)
        {
            entry.Value.DestroyHuts();
        }
    }

    void RemoveFillerGroups()
    {
        DestroyAllHuts();
        tileGroups.Clear();
    }
}
