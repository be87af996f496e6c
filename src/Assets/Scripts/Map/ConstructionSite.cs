/*
 * Shows a construction site on a tile for the building type in progress. Initialize, or
 * OnDeserialized after a load, positions the site and picks the per-type Data for its prefab. Only
 * the tile and type are saved, so the prefab and decorations are rebuilt from Data. Decoration
 * tiles must be set before Decorate, which spawns the props that StepDecoration later removes one
 * at a time.
 */
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Pools;
using UnityEngine;

[ProtoContract]
public class ConstructionSite : MonoBehaviour
{
	public enum Type { Farm, Mine, Monument, City, Expertise }

	[System.Serializable]
	struct Data
	{
		public GameObject prefab;
		public List<GameObject> decorationPrefabs;
		[Tooltip("Radius around site that will be filled with decoration")]
		public int decorationRadius;
	}

	[ProtoMember(3)]
	private Tile tile;

	[SerializeField]
	private Data farmData;
	[SerializeField]
	private Data mineData;
	[SerializeField]
	private Data cityData;
	[SerializeField]
	private Data monumentData;

	[ProtoMember(6)]
	private Type type;

	Data data;
	List<Tile> decorationTiles;
	List<GameObject> decorations;

	public ConstructionSite() { }

	/// <summary>
	/// Deserialization factory that spawns the site under the map's construction site folder.
	/// </summary>
	public static ConstructionSite Create(SerializationContext context)
	{
		SaveDataContext dataContext = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<ConstructionSite>(dataContext.map.constructionSitePrefab, dataContext.map.constructionSiteFolder);
	}

	public void Initialize(Tile setTile, Type setType)
	{
		tile = setTile;
		type = setType;
		transform.position = tile.point;
		SetData(type);
		SpawnPrefab();
	}

	public void OnDeserialized()
	{
		// Restores the serialized tile and type to the scene, since the chosen Data and the
		// spawned prefab are not saved.
		transform.position = tile.point;
		SetData(type);
		SpawnPrefab();
	}

	void SetData(Type type)
	{
		switch(type)
		{
			case Type.Farm:
				data = farmData;
				break;
			case Type.Mine:
				data = mineData;
				break;
			case Type.City:
				data = cityData;
				break;
			case Type.Monument:
				data = monumentData;
				break;
			case Type.Expertise:
				// Expertise sites reuse the monument data.
				data = monumentData;
				break;
		}
	}

	void SpawnPrefab()
	{
		Object.Instantiate(data.prefab, transform, false);
	}

	public void AddDefaultDecorationTiles(Island island)
	{
		decorationTiles = Memory.New<List<Tile>>();

		IslandGetters.GetFilledCircle(island, decorationTiles, tile.x, tile.y, data.decorationRadius);
	}

	public void SetDecorationTiles(List<Tile> tiles)
	{
		decorationTiles = tiles;
	}

	/// <summary>
	/// Spawn one decoration per construction step (limited by the decoration tiles)
	/// </summary>
	public void Decorate(int timeUnits)
	{
		// With 5 time units and 3 decoration tiles, only 3 decorations spawn, and prefabs are used
		// in turn by i % len.
		int decorateUnits = Mathf.Min(timeUnits, decorationTiles.Count);
		decorations = new List<GameObject>(decorateUnits);
		int len = data.decorationPrefabs.Count;
		for (int i = 0; i < decorateUnits; i++)
		{
			GameObject decoration = data.decorationPrefabs[i % len];
			Tile t = decorationTiles.TakeRandom();
			GameObject spawned = Object.Instantiate(decoration, t.point, Quaternion.identity, this.transform);
			decorations.Add(spawned);
		}
	}

	public void StepDecoration()
	{
		// Removes the oldest decoration on each call and does nothing once none are left.
		if(decorations != null && decorations.Count > 0)
		{
			Object.Destroy(decorations[0]);
			decorations.RemoveAt(0);
		}
	}
}
