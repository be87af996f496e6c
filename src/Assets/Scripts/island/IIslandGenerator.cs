/*
 * Abstract base for island builders. A subclass fills the tile list, the tile grid and the mesh
 * list in Generate, and uses BeginMesh and EndMesh to create each mesh. CreateMeshObject gives
 * each mesh a rendered, collidable GameObject under parent. GetPoint maps grid coordinates to
 * positions centred on the island.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Generates the island
/// </summary>
[IgnoreSaveValidator]
public abstract class IIslandGenerator : MonoBehaviour 
{
	public Transform parent;
	[Layer] public int layer;
	[SerializeField] private Material[] materials;

	public int islandSize = 100;
	public float tileDistance = 2f;

	/// <summary>
	/// Generators begin a new mesh before a mesh would pass this vertex count.
	/// </summary>
	public const int VERTEX_CAP = 65000;

	/// <summary>
	/// For example, halfIslandSize 50 with tileSize 2 puts x 0 at -100 and x 50 at 0.
	/// </summary>
	public static Vector3 GetPoint(float halfIslandSize, int x, int y, float height, float tileSize) 
	{
		return new Vector3((x - halfIslandSize) * tileSize, height, (y - halfIslandSize) * tileSize);
	}

	public abstract void Generate(out List<Tile> tilesResult, out List2D<Tile> tiles2DResult, List<Mesh> meshes, out int mainLandIndex);

	public static Mesh BeginMesh(int index) 
	{
		var mesh		= Memory.New<Mesh>();
		mesh.name		= "Island " + index;
		return mesh;
	}

	/// <summary>
	/// Gives the mesh colour and UV arrays the size of its vertex count, so every vertex has a
	/// colour entry for Colors to fill in later.
	/// </summary>
	public static void EndMesh(Mesh mesh, Vector3[] vertices, int[] triangles) 
	{
		mesh.vertices	= vertices;
		mesh.triangles	= triangles;
		mesh.colors32	= Memory.NewArray<Color32>(vertices.Length);
		mesh.uv			= Memory.NewArray<Vector2>(vertices.Length);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	public GameObject CreateMeshObject(int index, Mesh mesh) 
	{
		var meshObject							= new GameObject("Mesh " + index, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
		meshObject.transform.parent				= this.parent;
		meshObject.transform.localPosition		= Vector3.zero;
		meshObject.layer						= this.layer;

		meshObject.GetComponent<MeshFilter>().sharedMesh		= mesh;
		meshObject.GetComponent<MeshRenderer>().sharedMaterials	= this.materials;
		var meshCollider										= meshObject.GetComponent<MeshCollider>();
		meshCollider.sharedMesh									= null;
		meshCollider.sharedMesh									= mesh;

		return meshObject;
	}
}
