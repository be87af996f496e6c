/*
 * Keeps the set of tiles a city blocks, with each tile's isObstructed flag set while the tile is
 * in this set and cleared when it leaves. The set is serialized with the city, and the add and
 * remove helpers go through the single-tile methods.
 */
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Pools;

[System.Serializable]
[ProtoContract(AsReferenceDefault = true)]
public class CityObstructions
{
	[ProtoMember(1)]
	private HashSet<Tile> obstructedTiles = Memory.New<HashSet<Tile>>();

	public void AddObstructionTiles(ICollection<Tile> collection)
	{
		foreach (Tile tile in collection)
		{
			tile.isObstructed = true;
			AddObstructionTile(tile);
		}
	}

	public void ClearAllObstructions()
	{
		foreach (Tile tile in obstructedTiles)
		{
			tile.isObstructed = false;
		}
		obstructedTiles.Clear();
	}

	public void AddObstructionTile(Tile tile)
	{
		if (!obstructedTiles.Contains(tile))
		{
			tile.isObstructed = true;
			obstructedTiles.Add(tile);
		}
	}

	public void AddObstructionAroundTile(Tile tile, int distance, Island island)
	{
		var result = ListPool<Tile>.Instance.Borrow();
		// Gathers the filled circle into a pooled list, and the set copies the tiles before the
		// list is released.
		IslandGetters.GetFilledCircle(island, result, tile.x, tile.y, distance);
		AddObstructionTiles(result);
		ListPool<Tile>.Instance.Release(result);
	}

	public void RemoveObstruction(Tile tile)
	{
		// Only tiles in this set are affected. Tiles never added here keep their flag.
		if (obstructedTiles.Contains(tile))
		{
			tile.isObstructed = false;
			obstructedTiles.Remove(tile);
		}
	}

	public void RemoveObstructionTiles(ICollection<Tile> collection)
	{
		foreach (Tile tile in collection)
		{
			RemoveObstruction(tile);
		}
	}
}
