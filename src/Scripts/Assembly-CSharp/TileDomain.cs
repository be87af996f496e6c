using System;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
[Serializable]
public class TileDomain
{
    #region Fields
    [ProtoMember(8)]
    private List<Tile> hutTiles;

    [ProtoMember(9)]
    private List<Tile> freeHutTiles;
    #endregion

    #region Constructor
    /// <summary>
    /// Used by protobuf; both lists stay null until deserialization fills them or OnDeserialized
    /// runs.
    /// </summary>
    public TileDomain()
    {
    }
    /// <summary>
    /// hutTiles keeps the caller's list itself, while freeHutTiles is a separate copy that shrinks
    /// as tiles are taken.
    /// </summary>
    public TileDomain(List<Tile> p_tiles)
    {
        hutTiles = p_tiles;
        freeHutTiles = new List<Tile>(p_tiles);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Determines whether there are any free housing tile zones in the current domain
    /// </summary>
    public bool AreThereAnyFreeHutTiles
    {
        get
        {
            return freeHutTiles.Count > 0;
        }
    }

    /// <summary>
    /// Gets the number of free hut tiles
    /// </summary>
    public int FreeHutTileCount
    {
        get
        {
            return freeHutTiles.Count;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// This code is executed as part of protobuff deserialization of instances of this class.
    /// </summary>
    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        // An empty list can come back null from a save, so free tiles get a default. hutTiles gets
        // no such default.
        if (freeHutTiles == null)
        {
            freeHutTiles = Memory.New<List<Tile>>();
        }
    }

    /// <summary>
    /// Gets the centers of the hut tiles in this domain
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<Tile> GetHutCenterTiles()
    {
        return hutTiles.AsReadOnly();
    }

    /// <summary>
    /// Takes a random free hut center tile
    /// If there are no more hut tiles then null is returned
    /// </summary>
    /// <returns>A hut center tile, or null if no more hut positions are available.</returns>
    public Tile TakeFreeHutTile()
    {
        if (freeHutTiles.Count == 0)
        {
            return null;
        }

        // The int Range excludes its upper bound, so the index is always valid.
        int randomIndex = UnityEngine.Random.Range(0, freeHutTiles.Count);

        return freeHutTiles.TakeAt(randomIndex);
    }

    /// <summary>
    /// Returns a new free hut tile to this domain
    /// If the hut tile is already in this domain then false is returned
    /// </summary>
    public bool ReturnFreeHutTile(Tile p_tile)
    {
        // Tile does not override Equals, so this is a reference check and a linear scan.
        if (!freeHutTiles.Contains(p_tile))
        {
            freeHutTiles.Add(p_tile);
            return true;
        }
        return false;
    }
    #endregion
}
