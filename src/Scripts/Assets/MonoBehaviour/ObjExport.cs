/*
 * Writes a mesh as Wavefront OBJ text to a stream or to a newly created file. It writes one v line
 * per vertex with its colour, then the vt and vn lines, then one f line per triangle.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

public static class ObjExport
{
	public static void SaveToStream(Mesh mesh, Stream stream)
	{
		Vector3[] vertices = mesh.vertices;
		Color[] colors = mesh.colors;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;
		int[] triangles = mesh.triangles;

		using (var sw = new StreamWriter(stream)) {
			for (var i = 0; i < vertices.Length; i++) {
				var vertex = vertices[i];
				// Meshes with fewer colours than vertices, including none, export white for the
				// rest.
				var color = i < colors.Length ? colors[i] : Color.white;

				// Invariant culture keeps '.' as the decimal separator whatever the machine
				// locale.
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2} {3} {4} {5}", vertex.x, vertex.y, vertex.z,
					color.r, color.g, color.b));
			}

			foreach (Vector2 v in uv) {
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}", v.x, v.y));
			}

			foreach (Vector3 v in normals) {
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}", v.x, v.y, v.z));
			}

			// Add 1 to each index, because in .obj they are 1-indexed
			for (var i = 0; i < triangles.Length; i += 3) {
				var t1 = triangles[i] + 1;
				var t2 = triangles[i + 1] + 1;
				var t3 = triangles[i + 2] + 1;

				// Each corner reuses one index for position, texture coordinate and normal, so
				// triangle 0,1,2 becomes f 1/1/1 2/2/2 3/3/3.
				sw.WriteLine("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}", t1, t2, t3);
			}
		}
	}

	public static void SaveToFile(Mesh mesh, string filename)
	{
		using (var stream = File.Open(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None)) {
			SaveToStream(mesh, stream);
		}
	}
}
