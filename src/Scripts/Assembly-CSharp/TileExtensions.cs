/*
 * Extension-method forms of tile questions: the three corners of the tile's triangle as a lazy
 * sequence, plus buildable and walkable tests that hand the tile to TileHelpers.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TileExtensions
{
	/// <summary>The three corners of the tile's triangle</summary>
	public static IEnumerable<Vector3> Edges(this Tile tile)
	{
		yield return tile.a;
		yield return tile.b;
		yield return tile.c;
	}

	public static bool IsBuildable(this Tile tile)
	{
		return TileHelpers.IsBuildable(tile);
	}

	public static bool IsWalkable(this Tile tile)
	{
		return TileHelpers.IsWalkable(tile);
	}
}
