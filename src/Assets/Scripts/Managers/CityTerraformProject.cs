/*
 * Describes a city's effort to turn a patch of land into a target biome. Create finds a start tile
 * next to the target biome inside the city's influence, gathers a circle of tiles around it and,
 * except for desert, the water sources. It returns null when any requirement fails. The energy
 * methods change tile energy over the area, and workTiles holds randomly sampled tiles still to
 * convert. UpdateWorkTiles prunes and refills that list. CheckIfFinished sets IsFinished once no
 * terraformable tile outside the target biome is left.
 */
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Pools;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class CityTerraformProject
{
	[ProtoMember(1)]
	public List<Tile> tiles { get; private set; }
	[ProtoMember(2)]
	public List<Tile> waterSourceTiles { get; private set; }
	[ProtoMember(3)]
	public Tile centerTile { get; private set; }
	[ProtoMember(4)]
	public List<Tile> workTiles { get; private set; }
	[ProtoMember(5)]
	public bool IsFinished { get; private set; }
	[ProtoMember(6)]
	Word produceBiomeWord;

	public static CityTerraformProject Create(Follower follower, Word targetBiome)
	{
		List<Tile> terraformTiles = Memory.New<List<Tile>>();
		List<Tile> waterSourceTiles = Memory.New<List<Tile>>();
		Tile center = null;
		foreach (Tile t in follower.homeCity.influence.tiles)
		{
			// The center is a non-target terraformable neighbor of the first target-biome tile
			// that yields one. Once the center is set, later target tiles fall through to the
			// water check.
			if (IsTargetBiomeType(targetBiome, t.type) && center == null)
			{
				center = FindTargetTile(t, targetBiome);
			}
			else if (TileHelpers.IsWater(t) && targetBiome != Word.Desert)
			{
				FindAndAddWaterTile(t, waterSourceTiles);
			}
		}
		if (center == null)
		{
			return null;
		}

		IslandGetters.GetFilledCircle(follower.island, terraformTiles, center.x, center.y, Values.follower.terraformArea);
		// The area must hold at least 100 tiles, otherwise there is no project.
		if (terraformTiles.Count < 100)
		{
			return null;
		}

		var result = new CityTerraformProject(terraformTiles, waterSourceTiles, center, targetBiome);
		// Non-desert targets with no water source in the influence area are rejected.
		if (targetBiome != Word.Desert && waterSourceTiles.Count == 0)
		{
			return null;
		}
		return result;
	}

	private static Tile FindTargetTile(Tile tile, Word targetBiome)
	{
		var neighbors = ListPool<Tile>.Instance.Borrow();
		IslandGetters.GetNeighbors(tile.island, neighbors, tile.x, tile.y);
		Tile found = null;
		foreach (Tile n in neighbors)
		{
			if (!IsTargetBiomeType(targetBiome, n.type) && TileHelpers.IsTerraformable(n.type))
			{
				found = n;
				break;
			}
		}
		ListPool<Tile>.Instance.Release(neighbors);
		return found;
	}

	private static void FindAndAddWaterTile(Tile tile, List<Tile> waterSourceTiles)
	{
		// A lake tile also adds one close non-lake neighbor, if there is one. The tile itself is
		// added either way.
		if (tile.HasFlagAll(Tile.Flag.Lake))
		{
			var neighbors = ListPool<Tile>.Instance.Borrow();
			IslandGetters.GetCloseNeighbors(tile.island, neighbors, tile.x, tile.y);
			Tile neighborLand = neighbors.Find(neighbor => !neighbor.HasFlagAll(Tile.Flag.Lake));
			if (neighborLand != null)
			{
				waterSourceTiles.Add(neighborLand);
			}
			ListPool<Tile>.Instance.Release(neighbors);
		}
		waterSourceTiles.Add(tile);
	}

	public void SendBulletinMessage(City city)
	{
		BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Project,
						KeyString.FromParams(KeyString.Key("BULLETIN_MSG_TERRAFORMSTART_TITLE")),
						KeyString.FromParams(KeyString.Text(city.CityName), KeyString.Key("BULLETIN_MSG_TERRAFORMSTART_TEXT")),
						CommandmentManager.instance.GetWordSprite(produceBiomeWord),
						BulletinBoard.instance.wordSpriteSize,
						centerTile.SnapTo,
						GlobalSFXStore.StoreUI.notificationNeutral));
	}

	public void AddEnergyToTerraformArea(float amount)
	{
		foreach (Tile tile in tiles)
		{
			// Only terraformable tiles not yet in the target biome receive energy.
			if (TileHelpers.IsTerraformable(tile.type) && !IsTargetBiomeType(produceBiomeWord, tile.type))
			{
				tile.AddEnergy(amount);
			}
		}
	}

	/// <summary>
	/// Reduce tile energy, possibly preserving energy on jungle tiles
	/// </summary>
	public void RemoveEnergyFromTerraformArea(float amount, bool keepJungle = true)
	{
		foreach (Tile tile in tiles)
		{
			if (keepJungle && TileHelpers.IsJungle(tile.type))
			{
				continue;
			}

			if (TileHelpers.IsTerraformable(tile.type))
			{
				tile.SpendEnergy(amount);
			}
		}
	}

	public void SetTargetBiome(Word biome)
	{
		produceBiomeWord = biome;
	}

	public Word GetTargetBiome()
	{
		return produceBiomeWord;
	}

	public bool CheckIfFinished()
	{
		int tilesDone = 0;
		// Target-biome tiles and farms count as done, and non-terraformable tiles are ignored. The
		// first terraformable tile still outside the target biome ends the check.
		for (int i = 0; i < tiles.Count; i++)
		{
			if (IsTargetBiomeType(produceBiomeWord, tiles[i].type) || tiles[i].type == Tile.Type.Farm)
			{
				tilesDone++;
			}
			else if (TileHelpers.IsTerraformable(tiles[i].type))
			{
				return false;
			}
		}

		IsFinished = true;
		return true;
	}

	public void UpdateWorkTiles()
	{
		for (int i = 0; i < workTiles.Count; i++)
		{
			if (workTiles[i].isClaimed || IsTargetBiomeType(produceBiomeWord, workTiles[i].type))
			{
				// Decrementing i after RemoveAt keeps the next element from being skipped.
				workTiles.RemoveAt(i);
				i--;
			}
		}
		CreateWorkTiles();
	}

	public CityTerraformProject() { }

	public CityTerraformProject(List<Tile> terraformTiles, List<Tile> waterSourceTiles, Tile centerTile, Word produceBiome)
	{
		// Copies the tiles, so later changes to the caller's list do not reach the project.
		tiles = new List<Tile>(terraformTiles.Count);
		tiles.AddRange(terraformTiles);
		this.waterSourceTiles = waterSourceTiles;
		this.centerTile = centerTile;
		SetTargetBiome(produceBiome);
		CreateWorkTiles();
		if (workTiles.Count == 0) // no terraformable tiles found? should not happen
		{
			workTiles.Add(tiles.Find(t => !IsTargetBiomeType(produceBiome, t.type)));
		}
	}

	void CreateWorkTiles()
	{
		// With a followerCap of 10, each call makes 30 random draws. Repeated or unsuitable tiles
		// add nothing, so fewer tiles may be added.
		int numFreeFollowers = Values.map.followerCap * 3; // max 3 pending follower terraformers per task. Should never exceed followerCap
		if (workTiles == null)
		{	// New project
			workTiles = new List<Tile>(numFreeFollowers);
		}
		else if (workTiles.Count >= numFreeFollowers)
		{	// Already enough new followers?
			return; 
		}

		// Random selection should be ok, as worktiles are updated regularly
		int i;
		for (int f = 0; f < numFreeFollowers; f++)
		{
			i = Random.Range(0, tiles.Count);
			Tile t = tiles[i];
			if (TileHelpers.IsTerraformable(t.type) && !IsTargetBiomeType(produceBiomeWord, t.type))
			{
				workTiles.Add(t);
			}
		}
	}

	private static bool IsTargetBiomeType(Word produceBiomeWord, Tile.Type tileType)
	{
		switch(produceBiomeWord)
		{
			case Word.Desert:
				return tileType == Tile.Type.Desert;
			case Word.Savannah:
				return tileType == Tile.Type.Savannah;
			case Word.Jungle:
				// Jungle accepts both dry and normal jungle, and any Word not listed matches no
				// tile type.
				return tileType == Tile.Type.DryJungle || tileType == Tile.Type.Jungle;
		}
		return false;
	}
}
