/*
 * Keeps a set of renderers showing one texture from a list. The texture is chosen by the city
 * index of the nearest ICityID in the parents, and is swapped whenever that index changes.
 * Textures are applied through a MaterialPropertyBlock, so the material assets themselves are not
 * edited.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Changes indexes for a list of materials attached to the city when city index changes.
/// </summary>
[AddComponentMenu("Feedback/CityTextures")]
public class CityTextureArray : MonoBehaviour
{
	#region Vars
	#region Inspector
	[SerializeField] private Renderer[] renderers;
	[SerializeField] private Texture[] textures;
	[SerializeField] private int initialIndex;
	#endregion

	private int activeIndex = -1;
	private MaterialPropertyBlock block;
	#endregion


	private void Start()
	{
		// The block must exist before subscribing and before the first SetIndex call, since
		// SetIndex writes into it.
		block = Memory.New<MaterialPropertyBlock>();
		var cid = GetComponentInParent<ICityID>();
		cid.cityIndexChanged += SetIndex;
		SetIndex(cid.cityID);
	}

	private void OnDestroy()
	{
		var cid = GetComponentInParent<ICityID>();
		if (cid != null)
		{
			cid.cityIndexChanged -= SetIndex;
		}
	}

	private void SetIndex(Int32 index)
	{
		// Negative indexes are ignored, and an empty texture list leaves the renderers untouched.
		if (index >= 0 && index != activeIndex && textures.Length > 0)
		{
			int texturesCount = textures.Length;
			int renderersCount = renderers.Length;
			for (int i = 0; i < renderersCount; i++)
			{
				// The index wraps around the list: index 7 with 3 textures selects slot 1.
				activeIndex = index % texturesCount;
				var tex = textures[activeIndex];
				// An empty slot leaves the block's previous texture in place, and the block is
				// still applied.
				if (tex)
				{
					block.SetTexture("_MainTex", tex);
				}
				renderers[i].SetPropertyBlock(block);
			}
		}
	}
}
