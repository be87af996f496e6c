/*
 * Holds the area a city influences and the entities currently inside it. Init fills tiles with a
 * filled circle around the city's center tile, drops unusable tiles, then traces the region's
 * outline into edgeTiles. The per-type sets are filled and emptied from outside each frame, while
 * LateUpdate here prunes destroyed animals and followers. GetOreListByType and GetMineListByType
 * map an ore type to its matching set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skynet
{
	[RequireComponent(typeof(ITarget))]
	public class Influence : MonoBehaviour
	{
		public HashSet<Tile> tiles;
		[NonSerialized]
		public List<Tile> edgeTiles;
		[NonSerialized]
		public City myCity;
		
		public HashSet<Animal> friendlyAnimals = Memory.New<HashSet<Animal>>();
		public HashSet<Animal> dangerousAnimals = Memory.New<HashSet<Animal>>();
		public HashSet<Follower> followers = Memory.New<HashSet<Follower>>();
		public HashSet<Farm> farms = Memory.New<HashSet<Farm>>();
		public HashSet<Mine> metalMines = Memory.New<HashSet<Mine>>();
		public HashSet<Mine> gemMines = Memory.New<HashSet<Mine>>();
		public HashSet<Mine> goldMines = Memory.New<HashSet<Mine>>();
		public HashSet<Mine> obsidianMines = Memory.New<HashSet<Mine>>();
		public HashSet<Ore> metalOres = Memory.New<HashSet<Ore>>();
		public HashSet<Ore> gemOres = Memory.New<HashSet<Ore>>();
		public HashSet<Ore> goldOres = Memory.New<HashSet<Ore>>();
		public HashSet<Ore> obsidianOres = Memory.New<HashSet<Ore>>();

		static readonly Predicate<Tile> tileIsInvalid = TileIsInvalid;

		/// <summary>
		/// Returns false until Init has created tiles, so a lookup against an influence that was
		/// never initialized is just a miss.
		/// </summary>
		public bool HasTile (Tile tile)
		{
			if(tiles == null)
			{
				return false;
			}
			return tiles.Contains(tile);
		}

		public void Init (City city)
		{
			this.myCity = city;
			Island island = city.island;

			tiles = Memory.New<HashSet<Tile>>();
			Tile center = myCity.centerTile;
			IslandGetters.GetFilledCircle(island, tiles, center.x, center.y, Values.map.cityInfluenceRange);
			// Invalid tiles are removed before edge tracing, so the outline follows only usable
			// tiles.
			tiles.RemoveWhere(tileIsInvalid);

			edgeTiles = Memory.New<List<Tile>>();

			GetEdgeTiles(city, tiles, edgeTiles);
		}

		/// <summary>
		/// Marks each tile in a flat bool grid indexed y*width+x; on a 100-wide island, tile (3,2)
		/// sets index 203. It then traces contours with marching squares and copies the points of
		/// the longest contour into result. Only a strictly larger count replaces the current pick,
		/// so on a tie the earlier contour wins. With no contours, result is left unchanged.
		/// </summary>
		static void GetEdgeTiles (City city, ICollection<Tile> tiles, List<Tile> result)
		{
			Island island = city.island;

			bool[] grid = Memory.NewArray<bool>(island.totalTileCount);
			foreach (Tile tile in tiles)
			{
				int x = tile.x;
				int y = tile.y;

				grid[y*island.widthCount+x] = true;
			}
			List<List<Point>> edges = MarchingSquares.FindEdges(grid, island.widthCount, island.heightCount);

			if (edges.Count == 0)
			{
				return;
			}
			
			List<Point> biggestEdge = edges[0];
			
			foreach (List<Point> edge in edges)
			{
				if(edge.Count > biggestEdge.Count)
				{
					biggestEdge = edge;
				}
			}

			foreach (Point point in biggestEdge)
			{
				Tile tile = island.GetTile(point);
				result.Add(tile);
			}
		}
		
		static bool CheckIfAdjacentTilesAreInList (ICollection<Tile> tileList, Tile tile)
		{
			bool neighborIsMissing = false;
			List<Tile> neighbors = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
			
			IslandGetters.GetCloseNeighbors(tile.island, neighbors, tile.x, tile.y);
			
			for (int i = 0; i < neighbors.Count; i++)
			{
				if (!tileList.Contains(neighbors[i]))
				{
					neighborIsMissing = true;
				}
			}

			Smooth.Pools.ListPool<Tile>.Instance.Release(neighbors);

			return neighborIsMissing;
		}

		/// <summary>
		/// Unity objects that have been destroyed compare equal to null, so these passes drop them
		/// from the sets.
		/// </summary>
		void LateUpdate ()
		{
			friendlyAnimals.RemoveWhere(animalIsDead);
			dangerousAnimals.RemoveWhere(animalIsDead);
			followers.RemoveWhere(followerIsDead);
		}

		static bool TileIsInvalid (Tile tile)
		{
			// && binds tighter than ||, so the MountainEdge exception only rescues tiles at
			// Mountain height or above. Tiles at or below BelowSea are always rejected.
			return tile == null || tile.height <= Tile.Height.BelowSea || tile.height >= Tile.Height.Mountain && tile.type != Tile.Type.MountainEdge;
		}

		static readonly Predicate<Animal> animalIsDead = AnimalIsDead;
		static bool AnimalIsDead (Animal animal)
		{
			return animal == null;
		}

		static readonly Predicate<Follower> followerIsDead = FollowerIsDead;
		static bool FollowerIsDead (Follower follower)
		{
			return follower == null;
		}

		/// <summary>
		/// Any other ore type yields null, so callers must check the result.
		/// </summary>
		public HashSet<Ore> GetOreListByType (OreType oreType)
		{
			switch(oreType)
			{
			case OreType.Metal:
				return metalOres;
			case OreType.Gem:
				return gemOres;
			case OreType.Gold:
				return goldOres;
			case OreType.Obsidian:
				return obsidianOres;
			default:
				return null;
			}
		}

		public HashSet<Mine> GetMineListByType(OreType oreType)
		{
			switch(oreType)
			{
			case OreType.Metal:
				return metalMines;
			case OreType.Gem:
				return gemMines;
			case OreType.Gold:
				return goldMines;
			case OreType.Obsidian:
				return obsidianMines;
			default:
				return null;
			}
		}
	}
}
