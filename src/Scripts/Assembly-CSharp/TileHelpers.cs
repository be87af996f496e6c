using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Questions asked about tiles: distances between them and what can be done on them.
/// x counts triangles (two to a square), y counts rows, so a step along x is half a step along y.
/// </summary>
public static class TileHelpers
{
	/// <summary>Steps between two tiles, as a walker counts them (one square in any direction is one step)</summary>
	public static int Distance(Tile a, Tile b)
	{
		return Mathf.Max(Mathf.Abs((a.x >> 1) - (b.x >> 1)), Mathf.Abs(a.y - b.y));
	}

	/// <summary>Distance between two tiles in squares, as the circles of IslandGetters measure it</summary>
	public static int RealDistance(Tile a, Tile b)
	{
		return RealDistance(a.x - b.x, a.y - b.y);
	}

	public static int RealDistance(int deltaX, int deltaY)
	{
		float x = deltaX / 2f;
		return (int)(Mathf.Sqrt(x * x + deltaY * deltaY) + 0.5f);
	}

	public static bool IsWalkable(Tile tile)
	{
		return tile.height != Tile.Height.BelowSea
			&& tile.type != Tile.Type.Mountain
			&& tile.type != Tile.Type.Ocean
			&& !tile.HasFlagAll(Tile.Flag.Lake);
	}

	/// <summary>Free land where something can be built</summary>
	public static bool IsBuildable(Tile tile)
	{
		return IsWalkable(tile)
			&& tile.height != Tile.Height.Mountain
			&& (tile.isBiomeType || tile.type == Tile.Type.Volcanic)
			&& !tile.HasFlagAny(Tile.Flag.City | Tile.Flag.River)
			&& !tile.isObstructed;
	}

	public static bool IsMountain(Tile tile)
	{
		return tile.type == Tile.Type.Mountain || tile.height == Tile.Height.Mountain;
	}

	public static bool IsJungle(this Tile.Type type)
	{
		return type == Tile.Type.DryJungle || type == Tile.Type.Jungle;
	}

	/// <summary>Biomes followers can turn into one another</summary>
	public static bool IsTerraformable(Tile.Type type)
	{
		return type == Tile.Type.Desert || type == Tile.Type.Savannah || IsJungle(type);
	}

	public static bool IsWater(Tile tile)
	{
		return tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake);
	}

	public static bool isValidBerryBushTile(Tile tile)
	{
		return IsWalkable(tile)
			&& (tile.type == Tile.Type.Savannah || IsJungle(tile.type))
			&& !tile.HasAnyFlag()
			&& !tile.isClaimed
			&& tile.OnMainLand;
	}

	public static bool IsValidBerryBushTile(Tile tile, Tile cityCenterTile)
	{
		return isValidBerryBushTile(tile) && Distance(tile, cityCenterTile) >= Values.berries.minDistanceFromCityCenter;
	}

	public static bool TileListHasType(IEnumerable<Tile> tiles, Tile.Type type)
	{
		foreach (var tile in tiles)
		{
			if (tile.type == type)
			{
				return true;
			}
		}
		return false;
	}

	public static void ClaimTiles(IEnumerable<Tile> tiles, bool claim)
	{
		foreach (var tile in tiles)
		{
			tile.isClaimed = claim;
		}
	}

	public static void ClearFlagOnTiles(IEnumerable<Tile> tiles, Tile.Flag flag)
	{
		foreach (var tile in tiles)
		{
			tile.ClearFlag(flag);
		}
	}

	/// <summary>Followers walk around these tiles</summary>
	public static void SetTilesToAvoidable(IEnumerable<Tile> tiles)
	{
		foreach (var tile in tiles)
		{
			tile.SetFlag(Tile.Flag.Avoid);
			tile.SetDirty(Island.DirtyMode.Paths);
		}
	}

	public static void RemoveAvoidableFlag(IEnumerable<Tile> tiles)
	{
		foreach (var tile in tiles)
		{
			tile.ClearFlag(Tile.Flag.Avoid);
			tile.SetDirty(Island.DirtyMode.Paths);
		}
	}
}
