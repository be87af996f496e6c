using UnityEngine;

/// <summary>
/// What is seen of an ore: its chunks, the mine built on it, the fire of a destroyed mine and the plants growing over it.
/// </summary>
public class OreMesh : MonoBehaviour
{
	[Tooltip("Shown one after the other as the ore has more chunks")]
	[SerializeField] private GameObject[] chunkObjects = new GameObject[0];

	[SerializeField] private GameObject mineBuilding;
	[SerializeField] private GameObject destroyedMineBuilding;
	[SerializeField] private GameObject fireParticles;

	[Tooltip("Slight, moderate and extreme overgrowth")]
	[SerializeField] private GameObject[] overgrowthObjects = new GameObject[0];

	public void SetChunks(int chunks)
	{
		int shown = Mathf.CeilToInt(chunkObjects.Length * (float)chunks / Values.map.oreMaxChunks);
		for (int i = 0; i < chunkObjects.Length; i++)
		{
			chunkObjects[i].SetActive(i < shown);
		}
	}

	public void SetMineBuildingState(Mine.MineBuildingState state)
	{
		if (mineBuilding)
		{
			mineBuilding.SetActive(state == Mine.MineBuildingState.WholeBuilding);
		}
		if (destroyedMineBuilding)
		{
			destroyedMineBuilding.SetActive(state == Mine.MineBuildingState.DestroyedBuilding);
		}
	}

	public void ShowFireParticles(bool show)
	{
		if (fireParticles)
		{
			fireParticles.SetActive(show);
		}
	}

	public void SetOvergrowth(Tile.Overgrowth overgrowth)
	{
		for (int i = 0; i < overgrowthObjects.Length; i++)
		{
			overgrowthObjects[i].SetActive(i == (int)overgrowth - 1);
		}
	}
}
