/*
 * Turns random patches of an island into Volcanic tiles. For each of count volcanoes it picks a
 * random inland start tile and asks AreaGenerator for an area of between size and 2 × size tiles.
 * It converts the eligible tiles only when the area has at least 10 tiles, then marks each
 * converted tile dirty and the island volcanic.
 */
using System.Collections.Generic;
using UnityEngine;

public class VolcanoGenerator : MonoBehaviour
{
	public void GenerateVolcanoes(Island island, int count, int size)
	{
		if (count > 0)
		{
			// A copy, so pruning candidates leaves island.tiles untouched.
			List<Tile> mainIslandTiles = new List<Tile>(island.tiles);
			List<Tile> insertTiles = Memory.New<List<Tile>>();

			for (int i = 0; i < mainIslandTiles.Count; i++)
			{
				if (mainIslandTiles[i].type == Tile.Type.Mountain || mainIslandTiles[i].type == Tile.Type.MountainEdge ||
					mainIslandTiles[i].HasFlagAny(Tile.Flag.River) || mainIslandTiles[i].HasFlagAny(Tile.Flag.Lake) ||
					mainIslandTiles[i].type == Tile.Type.Ocean)
				{
					mainIslandTiles.Remove(mainIslandTiles[i]);
					// Stepping back re-checks the element that shifted into slot i after the
					// removal.
					i--;
				}
			}

			for (int i = 0; i < count; i++)
			{
				Tile tile = mainIslandTiles[UnityEngine.Random.Range(0, mainIslandTiles.Count)];
                
                // Coast and below-sea picks are removed from the candidates and redrawn, so later
                // volcanoes cannot pick them either.
                while (tile.type == Tile.Type.Coast || tile.type == Tile.Type.CoastSeaEdge || tile.height == Tile.Height.BelowSea)
                {
                	mainIslandTiles.Remove(tile);
                	tile = mainIslandTiles[UnityEngine.Random.Range(0, mainIslandTiles.Count)];
                }

				Tile startTile = tile;

				// With size 4 the area request asks for 4 to 8 tiles.
				var maximumValidVolcanoTiles = size * 2;
				var minimumValidVolcanoTiles = size;

				insertTiles.Clear();
				if (startTile != null)
				{
					AreaGenerator.instance.GetRandomArea(startTile, island, insertTiles, maximumValidVolcanoTiles, minimumValidVolcanoTiles);
				}

				// Areas under 10 tiles are discarded whatever size was requested.
				if (insertTiles.Count >= 10)
				{
					foreach (Tile insertTile in insertTiles)
					{
						// Rivers, lakes and mountains inside the area keep their type.
						if (!insertTile.HasFlagAny(Tile.Flag.River) && !insertTile.HasFlagAny(Tile.Flag.Lake) &&
							insertTile.type != Tile.Type.Mountain &&  insertTile.type != Tile.Type.MountainEdge)
						{
							// The previous type is kept in adjacentTileType before it is
							// overwritten.
							insertTile.adjacentTileType = insertTile.type;
							insertTile.SetType(Tile.Type.Volcanic);
							island.SetDirty(insertTile, Island.DirtyMode.All);
						}
					}

					island.isVolcanic = true;
				}
				else
				{
					Debug.Log("Too few (<10) volcanic tiles valid to create volcanic area! Scrapping volcanic area.");
				}
			}
		}
	}
}
