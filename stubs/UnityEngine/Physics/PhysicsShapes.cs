// Stand-in helpers for the Physics stand-in (Unity engine; not Unity types): an oriented box and the world-space
// triangles of a mesh in a bounding-volume tree, with real ray and overlap tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal struct PhysicsBox
	{
		internal readonly Vector3 center;
		internal readonly Vector3[] axes;
		internal readonly float[] half;

		internal PhysicsBox(Vector3 center, Quaternion rotation, Vector3 halfExtents)
		{
			this.center = center;
			axes = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
			half = new[] { halfExtents.x, halfExtents.y, halfExtents.z };
		}

		PhysicsBox(Vector3 center, Vector3[] axes, float[] half)
		{
			this.center = center;
			this.axes = axes;
			this.half = half;
		}

		internal Bounds Bounds
		{
			get
			{
				var extents = new Vector3(Radius(Vector3.right), Radius(Vector3.up), Radius(Vector3.forward));
				return new Bounds(center, extents * 2f);
			}
		}

		// Half the length of the box's shadow on the axis.
		internal float Radius(Vector3 axis)
		{
			return half[0] * Math.Abs(Vector3.Dot(axes[0], axis)) + half[1] * Math.Abs(Vector3.Dot(axes[1], axis)) + half[2] * Math.Abs(Vector3.Dot(axes[2], axis));
		}

		internal PhysicsBox Moved(Vector3 offset)
		{
			return new PhysicsBox(center + offset, axes, half);
		}

		/// <summary>The box swept along a unit direction, when that is along one of its axes (else null).</summary>
		internal PhysicsBox? SweptAlongAxis(Vector3 direction, float distance)
		{
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(Vector3.Dot(axes[i], direction)) < 1f - 1e-5f) continue;
				var h = (float[])half.Clone();
				h[i] += distance * 0.5f;
				return new PhysicsBox(center + direction * (distance * 0.5f), axes, h);
			}
			return null;
		}

		/// <summary>Where a ray from outside enters the box; false from inside or on a miss.</summary>
		internal bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			var rel = origin - center;
			for (int i = 0; i < 3; i++)
			{
				float o = Vector3.Dot(rel, axes[i]);
				float d = Vector3.Dot(direction, axes[i]);
				if (Math.Abs(d) < 1e-12f)
				{
					if (Math.Abs(o) > half[i]) return false;
					continue;
				}
				float t1 = (-half[i] - o) / d, t2 = (half[i] - o) / d;
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > enter)
				{
					enter = near;
					enterAxis = i;
					enterSign = d > 0f ? -1f : 1f;
				}
				exit = Math.Min(exit, far);
			}
			if (enterAxis < 0 || enter > exit || enter < 0f) return false;
			distance = enter;
			normal = axes[enterAxis] * enterSign;
			return true;
		}

		/// <summary>Separating-axis test against another oriented box.</summary>
		internal bool Overlaps(PhysicsBox other)
		{
			var d = other.center - center;
			var candidates = new List<Vector3>(15);
			candidates.AddRange(axes);
			candidates.AddRange(other.axes);
			foreach (var a in axes)
			{
				foreach (var b in other.axes) candidates.Add(Vector3.Cross(a, b));
			}
			foreach (var axis in candidates)
			{
				if (axis.sqrMagnitude < 1e-10f) continue;
				if (Math.Abs(Vector3.Dot(d, axis)) > Radius(axis) + other.Radius(axis)) return false;
			}
			return true;
		}

		/// <summary>Separating-axis test against a triangle.</summary>
		internal bool OverlapsTriangle(Vector3 a, Vector3 b, Vector3 c)
		{
			a -= center;
			b -= center;
			c -= center;
			var e0 = b - a;
			var e1 = c - b;
			var e2 = a - c;
			if (Separated(axes[0], a, b, c) || Separated(axes[1], a, b, c) || Separated(axes[2], a, b, c)) return false;
			if (Separated(Vector3.Cross(e0, e1), a, b, c)) return false;
			foreach (var u in axes)
			{
				if (Separated(Vector3.Cross(u, e0), a, b, c) || Separated(Vector3.Cross(u, e1), a, b, c) || Separated(Vector3.Cross(u, e2), a, b, c)) return false;
			}
			return true;
		}

		bool Separated(Vector3 axis, Vector3 a, Vector3 b, Vector3 c)
		{
			if (axis.sqrMagnitude < 1e-12f) return false;
			float pa = Vector3.Dot(a, axis), pb = Vector3.Dot(b, axis), pc = Vector3.Dot(c, axis);
			float r = Radius(axis);
			return Math.Min(pa, Math.Min(pb, pc)) > r || Math.Max(pa, Math.Max(pb, pc)) < -r;
		}
	}

	/// <summary>The triangles of a mesh in world space, in a tree of boxes for quick rejection.</summary>
	internal sealed class MeshTree
	{
		struct Node
		{
			public Vector3 min;
			public Vector3 max;
			public int left;
			public int right;
			public int start;
			public int count;
		}

		const int LeafSize = 8;

		readonly Mesh mesh;
		readonly Vector3[] sourceVertices;
		readonly int[] sourceTriangles;
		readonly Vector3 position;
		readonly Quaternion rotation;
		readonly Vector3 scale;
		readonly Vector3[] corners;
		readonly int[] order;
		readonly List<Node> nodes = new List<Node>();

		internal MeshTree(Mesh mesh, Transform transform)
		{
			this.mesh = mesh;
			sourceVertices = mesh.VerticesNoCopy;
			sourceTriangles = mesh.TrianglesNoCopy;
			position = transform.position;
			rotation = transform.rotation;
			scale = transform.lossyScale;
			var world = new Vector3[sourceVertices.Length];
			for (int i = 0; i < world.Length; i++) world[i] = transform.TransformPoint(sourceVertices[i]);
			int n = sourceTriangles.Length / 3;
			corners = new Vector3[n * 3];
			for (int i = 0; i < corners.Length; i++) corners[i] = world[sourceTriangles[i]];
			order = new int[n];
			var centroids = new Vector3[n];
			for (int i = 0; i < n; i++)
			{
				order[i] = i;
				centroids[i] = (corners[i * 3] + corners[i * 3 + 1] + corners[i * 3 + 2]) / 3f;
			}
			if (n > 0) Build(0, n, centroids);
		}

		internal bool Matches(Mesh m, Transform transform)
		{
			return ReferenceEquals(m, mesh) && ReferenceEquals(m.VerticesNoCopy, sourceVertices) && ReferenceEquals(m.TrianglesNoCopy, sourceTriangles)
				&& transform.position == position && transform.rotation == rotation && transform.lossyScale == scale;
		}

		internal Bounds Bounds
		{
			get { return nodes.Count > 0 ? new Bounds((nodes[0].min + nodes[0].max) * 0.5f, nodes[0].max - nodes[0].min) : new Bounds(position, Vector3.zero); }
		}

		int Build(int start, int count, Vector3[] centroids)
		{
			var node = new Node { left = -1, right = -1, start = start, count = count };
			var min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			var max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			var cmin = min;
			var cmax = max;
			for (int i = start; i < start + count; i++)
			{
				int t = order[i];
				for (int k = 0; k < 3; k++)
				{
					var p = corners[t * 3 + k];
					min = Min(min, p);
					max = Max(max, p);
				}
				cmin = Min(cmin, centroids[t]);
				cmax = Max(cmax, centroids[t]);
			}
			node.min = min;
			node.max = max;
			int index = nodes.Count;
			nodes.Add(node);
			if (count <= LeafSize) return index;
			var size = cmax - cmin;
			int axis = size.x >= size.y && size.x >= size.z ? 0 : size.y >= size.z ? 1 : 2;
			var keys = new float[count];
			var segment = new int[count];
			Array.Copy(order, start, segment, 0, count);
			for (int i = 0; i < count; i++) keys[i] = Component(centroids[segment[i]], axis);
			Array.Sort(keys, segment);
			Array.Copy(segment, 0, order, start, count);
			int half = count / 2;
			node.left = Build(start, half, centroids);
			node.right = Build(start + half, count - half, centroids);
			nodes[index] = node;
			return index;
		}

		static float Component(Vector3 v, int i)
		{
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}

		static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		static bool RayHitsBox(Vector3 origin, Vector3 inverse, Vector3 min, Vector3 max, float maxDistance)
		{
			float enter = 0f, exit = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				float o = Component(origin, i), lo = Component(min, i), hi = Component(max, i), inv = Component(inverse, i);
				float t1 = (lo - o) * inv;
				float t2 = (hi - o) * inv;
				if (float.IsNaN(t1) || float.IsNaN(t2))
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
				if (enter > exit) return false;
			}
			return true;
		}

		/// <summary>The nearest front face hit (faces wound clockwise seen from the front, as Unity draws them).</summary>
		internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out int triangle, out Vector3 barycentric, out Vector3 normal)
		{
			distance = maxDistance;
			triangle = -1;
			barycentric = Vector3.zero;
			normal = Vector3.zero;
			if (nodes.Count == 0) return false;
			var inverse = new Vector3(1f / direction.x, 1f / direction.y, 1f / direction.z);
			var stack = new Stack<int>();
			stack.Push(0);
			while (stack.Count > 0)
			{
				var node = nodes[stack.Pop()];
				if (!RayHitsBox(origin, inverse, node.min, node.max, distance)) continue;
				if (node.left >= 0)
				{
					stack.Push(node.left);
					stack.Push(node.right);
					continue;
				}
				for (int i = node.start; i < node.start + node.count; i++)
				{
					int t = order[i];
					var a = corners[t * 3];
					var e1 = corners[t * 3 + 1] - a;
					var e2 = corners[t * 3 + 2] - a;
					var n = Vector3.Cross(e1, e2);
					if (Vector3.Dot(direction, n) >= 0f) continue;
					var p = Vector3.Cross(direction, e2);
					float det = Vector3.Dot(e1, p);
					if (det <= 0f) continue;
					float inv = 1f / det;
					var s = origin - a;
					float u = Vector3.Dot(s, p) * inv;
					if (u < 0f || u > 1f) continue;
					var q = Vector3.Cross(s, e1);
					float v = Vector3.Dot(direction, q) * inv;
					if (v < 0f || u + v > 1f) continue;
					float d = Vector3.Dot(e2, q) * inv;
					if (d < 0f || d > distance) continue;
					distance = d;
					triangle = t;
					barycentric = new Vector3(1f - u - v, u, v);
					normal = n.normalized;
				}
			}
			return triangle >= 0;
		}

		internal bool Overlaps(PhysicsBox box)
		{
			if (nodes.Count == 0) return false;
			var bounds = box.Bounds;
			var bmin = bounds.min;
			var bmax = bounds.max;
			var stack = new Stack<int>();
			stack.Push(0);
			while (stack.Count > 0)
			{
				var node = nodes[stack.Pop()];
				if (node.min.x > bmax.x || node.max.x < bmin.x || node.min.y > bmax.y || node.max.y < bmin.y || node.min.z > bmax.z || node.max.z < bmin.z) continue;
				if (node.left >= 0)
				{
					stack.Push(node.left);
					stack.Push(node.right);
					continue;
				}
				for (int i = node.start; i < node.start + node.count; i++)
				{
					int t = order[i];
					if (box.OverlapsTriangle(corners[t * 3], corners[t * 3 + 1], corners[t * 3 + 2])) return true;
				}
			}
			return false;
		}
	}
}
