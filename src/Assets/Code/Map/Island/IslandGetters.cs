using System.Collections.Generic;
using System.Linq;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;

/// <summary>
/// Gets the tiles of an island around a point. x counts triangles (two to a square) and y counts rows,
/// so shapes are measured in squares: a circle of radius r reaches 2r tiles along x and r rows along y.
/// The getters add to the given collection without clearing it, and leave out what lies outside the island.
/// </summary>
public static class IslandGetters
{
	static void Add(Island island, ICollection<Tile> result, int x, int y)
	{
		if (x >= 0 && x < island.widthCount && y >= 0 && y < island.heightCount)
		{
			var tile = island.tiles2D[x, y];
			if (tile != null)
			{
				result.Add(tile);
			}
		}
	}

	/// <summary>The tiles of the squares around the tile's square, size squares out, without the tile itself</summary>
	public static void GetNeighbors(this Island island, ICollection<Tile> result, int x, int y, int size = 1)
	{
		int left = (x & ~1) - 2 * size;
		int right = left + 2 * (2 * size + 1);
		for (int j = y - size; j <= y + size; j++)
		{
			for (int i = left; i < right; i++)
			{
				if (i != x || j != y)
				{
					Add(island, result, i, j);
				}
			}
		}
	}

	/// <summary>The three tiles that share an edge with the tile</summary>
	public static void GetCloseNeighbors(this Island island, ICollection<Tile> result, int x, int y)
	{
		// Even tiles are the upper left triangle of their square, odd tiles the lower right one
		if ((x & 1) == 0)
		{
			Add(island, result, x + 1, y);
			Add(island, result, x - 1, y);
			Add(island, result, x + 1, y + 1);
		}
		else
		{
			Add(island, result, x - 1, y);
			Add(island, result, x + 1, y);
			Add(island, result, x - 1, y - 1);
		}
	}

	public static void GetFilledCircle(this Island island, ICollection<Tile> result, int x, int y, int radius)
	{
		GetDonut(island, result, x, y, 0, radius);
	}

	/// <summary>The ring of tiles at the distance radius</summary>
	public static void GetCircle(this Island island, ICollection<Tile> result, int x, int y, int radius)
	{
		GetDonut(island, result, x, y, radius, radius);
	}

	/// <summary>The tiles at a distance from innerRadius to outerRadius, both included</summary>
	public static void GetDonut(this Island island, ICollection<Tile> result, int x, int y, int innerRadius, int outerRadius)
	{
		for (int j = y - outerRadius; j <= y + outerRadius; j++)
		{
			for (int i = x - 2 * outerRadius - 1; i <= x + 2 * outerRadius + 1; i++)
			{
				int distance = TileHelpers.RealDistance(i - x, j - y);
				if (distance >= innerRadius && distance <= outerRadius)
				{
					Add(island, result, i, j);
				}
			}
		}
	}

	/// <summary>The tiles from (x, y) on, width tiles along x (triangles) and height rows</summary>
	public static void GetFilledRectangle(this Island island, ICollection<Tile> result, int x, int y, int width, int height)
	{
		for (int j = y; j < y + height; j++)
		{
			for (int i = x; i < x + width; i++)
			{
				Add(island, result, i, j);
			}
		}
	}

	/// <summary>The tiles on the line from (x0, y0) to (x1, y1)</summary>
	public static void GetLine(this Island island, ICollection<Tile> result, int x0, int y0, int x1, int y1)
	{
		int dx = Mathf.Abs(x1 - x0);
		int dy = -Mathf.Abs(y1 - y0);
		int sx = x0 < x1 ? 1 : -1;
		int sy = y0 < y1 ? 1 : -1;
		int error = dx + dy;

		while (true)
		{
			Add(island, result, x0, y0);
			if (x0 == x1 && y0 == y1)
			{
				break;
			}
			int error2 = 2 * error;
			if (error2 >= dy)
			{
				error += dy;
				x0 += sx;
			}
			if (error2 <= dx)
			{
				error += dx;
				y0 += sy;
			}
		}
	}

	public static IEnumerable<Tile> FilledCircle(this Island island, Tile center, int radius)
	{
		var tiles = new List<Tile>();
		GetFilledCircle(island, tiles, center.x, center.y, radius);
		return tiles;
	}

	/// <summary>count tiles spread evenly on the circle of the radius around the center</summary>
	public static IEnumerable<Tile> DottedCircle(this Island island, Tile center, int count, int radius)
	{
		var tiles = new List<Tile>(count);
		for (int i = 0; i < count; i++)
		{
			float angle = Mathf.PI * 2f * i / count;
			int x = center.x + Mathf.RoundToInt(Mathf.Cos(angle) * radius * 2f);
			int y = center.y + Mathf.RoundToInt(Mathf.Sin(angle) * radius);
			Add(island, tiles, x, y);
		}
		return tiles;
	}

	/// <summary>A place for a city anywhere on the island: its center tile and the tiles within its boundary</summary>
	public static Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>> FindAnyCityLocation(Island island)
	{
		var candidates = new List<Tile>(island.tiles);
		candidates.Shuffle();
		return FindCityLocation(island, candidates, null, Word.Unassigned, null);
	}

	/// <summary>
	/// The place for a city closest to the tile, reachable from it on foot, that has what the word asks for
	/// and none of what the words to avoid ask for.
	/// </summary>
	public static Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>> FindCityLocation(Island island, Tile closeTo, Word word, List<Word> avoidWords)
	{
		var candidates = new List<Tile>(island.tiles);
		candidates.Sort((a, b) => TileHelpers.RealDistance(a, closeTo).CompareTo(TileHelpers.RealDistance(b, closeTo)));
		return FindCityLocation(island, candidates, closeTo, word, avoidWords);
	}

	static Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>> FindCityLocation(Island island, List<Tile> candidates, Tile walkFrom, Word word, List<Word> avoidWords)
	{
		var mapValues = Values.map;
		int radius = mapValues.cityBoundariesCircle;

		// The huts and the world feedback buildings of the city stand around the center, all of it must be on the island
		int margin = radius;
		foreach (int offset in mapValues.worldFeedbackBuildingStepOffsets)
		{
			margin = Mathf.Max(margin, mapValues.worldFeedbackBuildingsSteps + offset + 1);
		}

		var cityTiles = ListPool<Tile>.Instance.Borrow();

		foreach (var center in candidates)
		{
			if (center.x < 2 * margin + 1 || center.x >= island.widthCount - 2 * margin - 1
				|| center.y < margin || center.y >= island.heightCount - margin
				|| Map.IsInvalidCityLocation(center)
				|| island.cities.Any(city => TileHelpers.Distance(city.centerTile, center) < mapValues.tilesBetweenCities))
			{
				continue;
			}

			cityTiles.Clear();
			GetFilledCircle(island, cityTiles, center.x, center.y, radius);

			float energy = 0f;
			bool valid = true;
			foreach (var tile in cityTiles)
			{
				if (Map.IsInvalidCityLocation(tile) || tile.IsCity() || tile.isClaimed)
				{
					valid = false;
					break;
				}
				energy += tile.Energy;
			}

			if (!valid || energy < mapValues.necessaryEnergyForCity
				|| !IsApplicableLocation(island, center, cityTiles, word)
				|| (avoidWords != null && avoidWords.Any(avoidWord => IsApplicableLocation(island, center, cityTiles, avoidWord)))
				|| (walkFrom != null && !island.IsPathPossible(walkFrom, center)))
			{
				continue;
			}

			var location = new Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>(center, new List<Tile>(cityTiles));
			ListPool<Tile>.Instance.Release(cityTiles);
			return new Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>>(location);
		}

		ListPool<Tile>.Instance.Release(cityTiles);
		return new Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>>();
	}

	/// <summary>Whether a city at the place would be one the word applies to, as City.IsApplicable judges a city's place</summary>
	static bool IsApplicableLocation(Island island, Tile center, List<Tile> cityTiles, Word word)
	{
		var map = Map.current;
		int checkRadius = Values.map.cityBoundariesCircle + Values.commandment.cityRadiusForCheck;

		switch (word)
		{
			case Word.Unassigned:
				return true;
			case Word.Desert:
				return cityTiles.Count(t => t.type == Tile.Type.Desert) * 2 > cityTiles.Count;
			case Word.Jungle:
				return cityTiles.Count(t => t.type == Tile.Type.DryJungle) * 2 > cityTiles.Count;
			case Word.Savannah:
				return cityTiles.Count(t => t.type == Tile.Type.Savannah) * 2 > cityTiles.Count;
			case Word.Metals:
			case Word.Gems:
			case Word.Gold:
			case Word.Obsidian:
				{
					var ores = map.GetOreListByType(word == Word.Metals ? OreType.Metal : word == Word.Gems ? OreType.Gem : word == Word.Gold ? OreType.Gold : OreType.Obsidian);
					int matches = ores.Count(ore => ore.centerTile.island == island && TileHelpers.RealDistance(ore.centerTile, center) <= checkRadius);
					return matches >= Values.commandment.propertyRequiredForCheck;
				}
			case Word.Antelope:
			case Word.Lion:
			case Word.Ostrich:
			case Word.Hyena:
			case Word.Hippo:
				return map.TileInRangeOfAnimalTypeByWord(center, word);
			case Word.Fish:
				return map.TileInRangeOfFish(center);
			case Word.Coast:
				{
					var influence = new List<Tile>();
					GetFilledCircle(island, influence, center.x, center.y, Values.map.cityInfluenceRange);
					return Harbour.CanPlaceHarbour(center, influence);
				}
			case Word.Berries:
				return map.berryBushes.Any(bush => bush.centerTile.island == island && TileHelpers.Distance(bush.centerTile, center) < Values.berries.maxRangeFromBush);
			default:
				return false;
		}
	}
}
