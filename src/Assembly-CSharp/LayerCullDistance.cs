/*
 * Gives the camera a cull distance for each of the 32 layers, applied on Awake and again on
 * Inspector edits during play.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LayerCullDistance : MonoBehaviour
{
	public bool			sphereCulling;
	public float[]		distances = Memory.NewArray<float>(32);

	void Reset()
	{
		Camera cam = GetComponent<Camera>();

		for (int i = 0; i < distances.Length; i++)
		{
			// Defaulting each layer to the far clip plane adds no culling beyond the camera's own.
			distances[i] = cam.farClipPlane;
		}
	}

	void OnValidate()
	{
		if (Application.isPlaying)
			Apply();
	}

	void Awake()
	{
		Apply();
	}

	void Apply()
	{
		Camera cam = GetComponent<Camera>();
		cam.layerCullSpherical = sphereCulling;
		cam.layerCullDistances = distances;
	}
}
