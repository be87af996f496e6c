using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The water of an island. Every tile holds an amount of water (energy) up to a cap that falls with its distance
/// from water: rivers, lakes and the sea. The biome of a land tile follows its energy: desert, savannah, dry jungle, jungle.
/// </summary>
[ProtoContract]
[RequireComponent(typeof(Island))]
[AddComponentMenu("Island/Water")]
public class NewWater : MonoBehaviour
{
	[ProtoMember(1, IsPacked = true)]
	private float[] energy;

	[ProtoMember(2, IsPacked = true)]
	private float[] energyCap;

	[ProtoMember(3, IsPacked = true)]
	private int[] distanceFromWater;

	/// <summary>The water the rivers carry down from the mountains</summary>
	[ProtoMember(4)]
	public float CollectedWater { get; private set; }

	private Island island;

	private void Awake()
	{
		island = GetComponent<Island>();
	}

	public float GetEnergyFor(Tile tile)
	{
		return energy[tile.index];
	}

	public float GetEnergyCapFor(Tile tile)
	{
		return energyCap[tile.index];
	}

	public int GetDistanceFromWaterFor(Tile tile)
	{
		return distanceFromWater[tile.index];
	}

	/// <summary>Takes up to amount of energy from the tile and returns what it took</summary>
	public float SpendEnergyFrom(Tile tile, float amount)
	{
		float spent = Mathf.Min(energy[tile.index], amount);
		energy[tile.index] -= spent;
		UpdateBiome(tile);
		return spent;
	}

	public void SpendEnergyFrom(List<Tile> tiles, float amount)
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			SpendEnergyFrom(tiles[i], amount);
		}
	}

	public void AddEnergyTo(Tile tile, float amount)
	{
		energy[tile.index] = Mathf.Min(energy[tile.index] + amount, energyCap[tile.index]);
		UpdateBiome(tile);
	}

	/// <summary>Lets a river run from the source down to the sea</summary>
	public void AddRiver(float amount, Tile source)
	{
		var seaDistance = GetDistances(IsSea);
		var neighbors = new List<Tile>(18);
		var tile = source;

		while (tile != null)
		{
			tile.SetFlag(Tile.Flag.River);

			int distance = seaDistance[tile.index];
			if (distance <= 0)
			{
				break;
			}

			// Downstream: the lowest of the neighbours that are a step closer to the sea
			Tile next = null;
			neighbors.Clear();
			island.GetNeighbors(neighbors, tile.x, tile.y);
			foreach (var neighbor in neighbors)
			{
				if (seaDistance[neighbor.index] == distance - 1 && (next == null || neighbor.point.y < next.point.y))
				{
					next = neighbor;
				}
			}
			tile = next;
		}

		CollectedWater += amount;
	}

	/// <summary>Fills the island with water, spreading out from the water sources over the given number of frames</summary>
	public IEnumerator InitialBurstCoroutine(int iterations)
	{
		var values = Values.water;
		var tiles = island.tiles;
		int count = tiles.Count;

		energy = new float[count];
		energyCap = new float[count];
		distanceFromWater = GetDistances(tile => tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake) || IsSea(tile));

		for (int i = 0; i < count; i++)
		{
			int distance = distanceFromWater[i];
			energyCap[i] = distance <= values.maxDistanceToSource
				? values.energyCap.Lerp(1f - (float)distance / Mathf.Max(values.maxDistanceToSource, 1))
				: values.energyCap.min;
		}

		for (int iteration = 0; iteration < iterations; iteration++)
		{
			float reach = (float)(iteration + 1) / iterations * values.maxDistanceToSource;
			for (int i = 0; i < count; i++)
			{
				if (distanceFromWater[i] <= reach && energy[i] < energyCap[i])
				{
					energy[i] = energyCap[i];
					UpdateBiome(tiles[i]);
				}
			}
			yield return null;
		}
	}

	private void UpdateBiome(Tile tile)
	{
		if (!tile.isBiomeType)
		{
			return;
		}

		var values = Values.water;
		float tileEnergy = energy[tile.index];
		var type = tileEnergy >= values.dryJungleRange.max ? Tile.Type.Jungle
			: tileEnergy >= values.dryJungleRange.min ? Tile.Type.DryJungle
			: tileEnergy >= values.savannahRange.min ? Tile.Type.Savannah
			: Tile.Type.Desert;

		if (tile.SetType(type))
		{
			island.SetDirty(tile, Island.DirtyMode.All);
		}
	}

	private static bool IsSea(Tile tile)
	{
		return tile.height == Tile.Height.BelowSea || tile.type == Tile.Type.CoastSeaEdge || tile.type == Tile.Type.Ocean;
	}

	/// <summary>Steps from every tile to the closest tile the predicate picks (int.MaxValue where none can be reached)</summary>
	private int[] GetDistances(System.Predicate<Tile> isSource)
	{
		var tiles = island.tiles;
		var distances = new int[tiles.Count];
		var queue = new Queue<Tile>();

		for (int i = 0; i < tiles.Count; i++)
		{
			if (isSource(tiles[i]))
			{
				queue.Enqueue(tiles[i]);
			}
			else
			{
				distances[i] = int.MaxValue;
			}
		}

		var neighbors = new List<Tile>(18);
		while (queue.Count > 0)
		{
			var tile = queue.Dequeue();
			int distance = distances[tile.index] + 1;

			neighbors.Clear();
			island.GetNeighbors(neighbors, tile.x, tile.y);
			foreach (var neighbor in neighbors)
			{
				if (distances[neighbor.index] > distance)
				{
					distances[neighbor.index] = distance;
					queue.Enqueue(neighbor);
				}
			}
		}

		return distances;
	}
}
