/*
 * Holds one triangular terrain tile of an island: grid coordinates, mesh location, corner
 * vertices, type, flags, height and ore, with protobuf-net member numbers for island saves. The
 * setters for type and flags also write through to the owning island's tileTypes and tileFlags
 * arrays at index, keeping both copies in step. Energy, water distance and dirty marking are
 * forwarded to island and island.water, so island must be assigned before those members are used.
 */
using UnityEngine;

using ProtoBuf;
using System;

/// <summary>
/// AsReferenceDefault makes protobuf-net write each Tile once and refer to it elsewhere, so lists
/// that share a tile still share it after loading.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
[Serializable]
public class Tile : ITarget, IDangerous, IClaimable
{

    // Tile is saved in Island save files using ProtoBuf
    [ProtoMember(13)]
    public bool terraformed;
    [ProtoMember(14)]
    public float distanceFromAreaCenter;
    [ProtoMember(15)]
    public float areaWidth;
    [ProtoMember(16)]
    public Type adjacentTileType;


    /// <summary>
    /// Not serialized; this is the tile's position in the island's tileTypes and tileFlags arrays.
    /// </summary>
    public int index;
    [ProtoMember(1)]
    public int x;
    [ProtoMember(2)]
    public int y;
    /// <summary>
    /// Not serialized; it must be set before Energy or any other member that forwards to the island
    /// is used.
    /// </summary>
    public Island island;
    [ProtoMember(3)]
    public int meshIndex;
    [ProtoMember(4)]
    public int vertexIndex;
    public const int VERTEX_COUNT = 3;
    public Vector3 a, b, c;

    public Vector3 point;
    [ProtoMember(5)]
    private Type _type;

    [Flags]
    public enum Flag
    {
        Ore = 1,
        Avoid = 2,
        City = 4,
        River = 8,
        Lake = 16
    }

    [ProtoMember(22)]
    private Flag _flags;

    /// <summary>
    /// A tile is its own centre, so code asking for a centre tile gets this tile back.
    /// </summary>
    public Tile centerTile
    {
        get
        {
            return this;
        }
    }

    /// <summary>
    /// Values are not in declaration order (Jungle is 17), and Enum.GetValues returns them sorted
    /// by value rather than in this order.
    /// </summary>
    public enum Type
    {
        None = 0,
        Desert = 1,
        Savannah = 2,
        DryJungle = 3,
        Jungle = 17,
        Farm = 4,
        FarmExtra = 11,
        MineFloor = 5,
        MineWall = 6,
        Mountain = 10,
        MountainEdge = 12,
        Ocean = 13,
        Coast = 14,
        CoastSeaEdge = 15,
        Volcanic = 16
    }

    public Type type
    {
        get
        {
            return _type;
        }
    }

    public Flag flags
    {
        get
        {
            return _flags;
        }
    }

    public bool isBiomeType
    {
        get
        {
            return type == Type.Savannah
                   || type == Type.DryJungle
                   || type == Type.Jungle
                   || type == Type.Desert;
        }
    }

    public float Energy
    {
        get
        {
            return island.water.GetEnergyFor(this);
        }
    }

    public float EnergyCap
    {
        get
        {
            return island.water.GetEnergyCapFor(this);
        }
    }

    public int DistanceFromWater
    {
        get
        {
            return island.water.GetDistanceFromWaterFor(this);
        }
    }

    public float SpendEnergy(float amount)
    {
        return island.water.SpendEnergyFrom(this, amount);
    }

    public void AddEnergy(float amount)
    {
        island.water.AddEnergyTo(this, amount);
    }

    public void SetDirty(Island.DirtyMode dirty = Island.DirtyMode.All)
    {
        island.SetDirty(this, dirty);
    }

    [ProtoMember(10)]
    public bool isClaimed { get; set; }
    [ProtoMember(21)]
    public bool isObstructed { get; set; }

    public bool OnMainLand
    {
        get
        {
            return island.TileIsOnMainLand(this);
        }
    }

    public enum Overgrowth
    {
        None = 0,
        Slight = 1,
        Moderate = 2,
        Extreme = 3
    }

    public enum Height
    {
        BelowSea = -1,
        Lowland = 0,
        Highland = 1, 
        Mountain = 2
    }

    [ProtoMember(20)]
    public OreType hasOreType;

    public Overgrowth overgrowth
    {
        get
        {
            // Savannah gives Slight, DryJungle gives Moderate, any type TileHelpers.IsJungle
            // accepts gives Extreme, and every other type gives None.
            if (type == Type.Savannah)            return Overgrowth.Slight;
            if (type == Type.DryJungle)           return Overgrowth.Moderate;
            if (TileHelpers.IsJungle(type))       return Overgrowth.Extreme;
            if (type == Type.Volcanic)            return Overgrowth.None;

            return Overgrowth.None;
        }
    }

    [ProtoMember(6)]
    public Height height;

    public override string ToString()
    {
        return string.Format("Tile ({0},{1})({2}, {3})", x, y, type, island.name);
    }

    [ProtoMember(23)]
    public int isleIndex; // This islands index

    /// <summary>
    /// Returns true only when the type actually changed; an unchanged type writes nothing to the
    /// island.
    /// </summary>
    public bool SetType(Type type)
    {
        if (_type != type)
        {
            _type = type;
            // This is Unity's object test, so a missing or destroyed island skips the mirror
            // write.
            if (island)
            {
                island.tileTypes[index] = type;
            }
            return true;
        }
        return false;
    }

    public void SetFlag(Flag flag)
    {
        // OR adds the given bits and keeps the others; for example, River (8) set on Ore (1) gives
        // 9.
        _flags |= flag;
        if (island)
        {
            island.tileFlags[index] = _flags;
        }
    }

    public void ClearFlag(Flag flag)
    {
        // AND with the complement removes only the given bits.
        _flags &= ~flag;
        if (island)
        {
            island.tileFlags[index] = _flags;
        }
    }

    public void ClearAllFlags()
    {
        _flags = 0;
        if (island)
        {
            island.tileFlags[index] = _flags;
        }
    }

    /// <summary>
    /// The two tests differ for a combined mask: with flags City only, the mask City|Ore gives All
    /// false and Any true.
    /// </summary>
    public bool HasFlagAll(Flag flag)
    {
        return (_flags & flag) == flag;
    }

    public bool HasFlagAny(Flag flag)
    {
        return (_flags & flag) != 0;
    }

    public bool HasAnyFlag()
    {
        return _flags != 0;
    }

    public bool IsCity()
    {
        return HasFlagAll(Tile.Flag.City);
    }

    public bool HasOre()
    {
        return HasFlagAll(Tile.Flag.Ore);
    }

    public bool ShouldAvoid()
    {
        return HasFlagAll(Tile.Flag.Avoid);
    }

    public void SnapTo()
    {
        // Does nothing when there is no camera controller instance.
        CameraController c = CameraController.instance;

        if (c)
        {
            c.TeleportTo(point);
        }
    }

    /// <summary>
    /// Lets a Tile be passed wherever a Point is expected, copying only x and y.
    /// </summary>
    public static implicit operator Point(Tile tile)
    {
        return new Point()
        {
            x = tile.x,
            y = tile.y
        };
    }

    public void SetAsThreat()
    {
        Debug.LogWarningFormat("Attempted to set tile {0} as threat. Not implemented.", this);
    }

    public void UpdateThreat()
    {
    }

    /// <summary>
    /// Inherited from IDangerous
    /// Represents whether the position described by current instancetile
    /// could be considered dangerous.
    /// </summary>
    public bool IsDangerous
    {
        get
        {
            return HasFlagAny(Flag.Avoid);
        }
    }
}
