// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): a mesh keeps its vertex arrays and triangles, checks
// them as Unity does, and computes real bounds and normals; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		Bounds m_Bounds;

		public Mesh()
		{
		}

		/// <summary>There are no blend shapes in a mesh made here.</summary>
		public int blendShapeCount
		{
			get { return 0; }
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		// Returns copies, as Unity does.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				value = value ?? new Vector3[0];
				foreach (int i in m_Triangles)
				{
					if (i >= value.Length)
					{
						Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
						return;
					}
				}
				m_Vertices = (Vector3[])value.Clone();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				value = value ?? new int[0];
				if (value.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach (int i in value)
				{
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + value.Length + ", VertexCount: " + m_Vertices.Length);
						return;
					}
				}
				m_Triangles = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = Channel(value, "normals"); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = Channel(value, "uv"); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = Channel(value, "colors"); }
		}

		public Color32[] colors32
		{
			get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
			set
			{
				var channel = Channel(value, "colors32");
				if (channel.Length == 0 || channel.Length == m_Vertices.Length) m_Colors = Array.ConvertAll(channel, c => (Color)c);
			}
		}

		// An attribute array must be empty or have one entry per vertex.
		T[] Channel<T>(T[] value, string channelName)
		{
			if (value == null || value.Length == 0) return new T[0];
			if (value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + channelName + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return channelName == "colors32" ? new T[0] : (T[])Current(channelName);
			}
			return (T[])value.Clone();
		}

		object Current(string channelName)
		{
			switch (channelName)
			{
				case "normals": return m_Normals;
				case "tangents": return m_Tangents;
				case "uv": return m_UV;
				default: return m_Colors;
			}
		}

		/// <summary>The box around the vertices that the triangles use (all vertices when there are none).</summary>
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			var lo = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			var hi = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			foreach (var v in m_Vertices)
			{
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		/// <summary>Each vertex gets the area-weighted mean of the normals of its triangles (front face: clockwise).</summary>
		public void RecalculateNormals()
		{
			var result = new Vector3[m_Vertices.Length];
			for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
			{
				int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
				var n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				result[a] += n;
				result[b] += n;
				result[c] += n;
			}
			for (int i = 0; i < result.Length; i++) result[i] = result[i].normalized;
			m_Normals = result;
		}

		/// <summary>Tangents are not used by anything here: each is set along x.</summary>
		public void RecalculateTangents()
		{
			m_Tangents = new Vector4[m_Vertices.Length];
			for (int i = 0; i < m_Tangents.Length; i++) m_Tangents[i] = new Vector4(1f, 0f, 0f, 1f);
		}

		// For the physics stand-in: the arrays without copying.
		internal Vector3[] VerticesNoCopy
		{
			get { return m_Vertices; }
		}

		internal int[] TrianglesNoCopy
		{
			get { return m_Triangles; }
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField]
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}
	}
}
