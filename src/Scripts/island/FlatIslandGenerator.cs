/*
 * Builds a flat square island of islandSize by islandSize cells. Each cell is split into two
 * triangle tiles, so the tile grid is islandSize*2 wide and islandSize high. Vertices fill one
 * mesh until VERTEX_CAP, after which that mesh is finished and a new one is begun. A second pass
 * then indexes every tile, works out its corners and centre from its mesh's vertices, and sets it
 * to Desert on isle 0.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Island/Generator/Flat Island")]
public class FlatIslandGenerator : IIslandGenerator 
{
	public override void Generate(out List<Tile> tilesResult, out List2D<Tile> tiles2DResult, List<Mesh> meshes, out int mainLandIndex)
	{
		var halfIslandSize		= islandSize / 2.0f;
		int meshIndex			= 0;

		var mesh				= BeginMesh(meshIndex);
		meshes.Add(mesh);

		// Six vertices per cell; this value serves only as a capacity hint.
		var tileCount			= islandSize * islandSize * 6;
		var tiles				= new List<Tile>(tileCount);
		var tiles2D				= new List2D<Tile>(islandSize * 2, islandSize);
		var vertices			= new List<Vector3>(tileCount);
		var triangles			= new List<int>(tileCount * 2);

		float halfSize			= tileDistance / 2.0f;

		for (int y = 0; y < islandSize; ++y) 
		{
			for (int x = 0; x < islandSize; ++x) 
			{
				// The check covers a cell's six vertices together, so both of its triangles land
				// in the same mesh. vertexIndex values restart at 0 in each new mesh.
				if (vertices.Count + 6 > VERTEX_CAP) 
				{
					EndMesh(mesh, vertices.ToArray(), triangles.ToArray());
					var meshObject = this.CreateMeshObject(meshIndex, mesh);

					mesh = BeginMesh(++meshIndex);
					meshes.Add(mesh);

					vertices.Clear();
					triangles.Clear();
				}

				int verticesCount					= vertices.Count;
				var point							= GetPoint(halfIslandSize, x, y, 0.0f, tileDistance);

				// The first triangle takes corners (-x,+z), (+x,+z), (-x,-z) and the second takes
				// (+x,+z), (+x,-z), (-x,-z). Together they cover a square of side tileDistance.
				vertices.Add(new Vector3(point.x - halfSize, point.y, point.z + halfSize));
				vertices.Add(new Vector3(point.x + halfSize, point.y, point.z + halfSize));
				vertices.Add(new Vector3(point.x - halfSize, point.y, point.z - halfSize));

				vertices.Add(new Vector3(point.x + halfSize, point.y, point.z + halfSize));
				vertices.Add(new Vector3(point.x + halfSize, point.y, point.z - halfSize));
				vertices.Add(new Vector3(point.x - halfSize, point.y, point.z - halfSize));

				triangles.Add(verticesCount);
				triangles.Add(verticesCount + 1);
				triangles.Add(verticesCount + 2);

				triangles.Add(verticesCount + 3);
				triangles.Add(verticesCount + 4);
				triangles.Add(verticesCount + 5);

				// t0 owns the cell's first three vertices and t1 owns the next three.
				var t0 = new Tile()
				{
					meshIndex	= meshIndex,
					vertexIndex = verticesCount,
					height		= Tile.Height.Lowland
				};

				var t1 = new Tile()
				{
					meshIndex	= meshIndex,
					vertexIndex = verticesCount + 3, 
					height		= Tile.Height.Lowland
				};

				// Column indices double per cell, so cell x 3 gives tiles in columns 6 and 7 of
				// row y.
				t0.x = x * 2;
				t0.y = y;
				tiles2D[t0.x, t0.y] = t0;
				tiles.Add(t0);

				t1.x = x * 2 + 1;
				t1.y = y;
				tiles2D[t1.x, t1.y] = t1;
				tiles.Add(t1);
			}
		}

		EndMesh(mesh, vertices.ToArray(), triangles.ToArray());
		var lastObj = this.CreateMeshObject(meshIndex, mesh);
		tiles.TrimExcess();

		meshIndex = -1;
		Vector3[] lastMeshVertices = null;

		var tileCo			= tiles.Count;
		for (int i = 0; i < tileCo; i++)
		{
			var tile		= tiles[i];
			// Mesh.vertices returns a copy, so it is fetched only when the mesh changes.
			if (tile.meshIndex != meshIndex) 
			{
				meshIndex			= tile.meshIndex;
				lastMeshVertices	= meshes[meshIndex].vertices;
			}

			// A tile's index matches its position in the returned list.
			tile.index		= i;
			// The corners are put into world space through parent, and point is their centroid.
			tile.a			= parent.TransformPoint(lastMeshVertices[tile.vertexIndex]);
			tile.b			= parent.TransformPoint(lastMeshVertices[tile.vertexIndex + 1]);
			tile.c			= parent.TransformPoint(lastMeshVertices[tile.vertexIndex + 2]);
			tile.point		= (tile.a + tile.b + tile.c) / 3.0f;

			tile.SetType(Tile.Type.Desert);
			tile.isleIndex	= 0;
		}

		// The main land is isle 0, matching the isleIndex set on every tile.
		mainLandIndex	= 0;
		tilesResult		= tiles;
		tiles2DResult	= tiles2D;
	}
}
