// Stand-in for UnityEngine.Collider, BoxCollider, MeshCollider and Collider2D (Unity engine): shapes that the
// Physics stand-in really intersects (a box in its transform's space, the triangles of a mesh); nothing is simulated.
using System;

namespace UnityEngine
{
	/// <summary>A collider with no shape of its own: it is never hit.</summary>
	public class Collider : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		[SerializeField]
		bool m_IsTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		/// <summary>The world-space box around the shape.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// The nearest hit within maxDistance along a unit direction; the origin inside a solid is no hit.
		internal virtual bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			return false;
		}

		// Whether the oriented box touches the shape.
		internal virtual bool OverlapsBox(PhysicsBox box)
		{
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 m_Center = Vector3.zero;
		[SerializeField]
		Vector3 m_Size = Vector3.one;

		/// <summary>The size of the box in the transform's local space.</summary>
		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal PhysicsBox WorldBox
		{
			get
			{
				var rotation = transform.rotation;
				var scale = transform.lossyScale;
				var half = new Vector3(Math.Abs(m_Size.x * scale.x), Math.Abs(m_Size.y * scale.y), Math.Abs(m_Size.z * scale.z)) * 0.5f;
				return new PhysicsBox(transform.TransformPoint(m_Center), rotation, half);
			}
		}

		public override Bounds bounds
		{
			get { return WorldBox.Bounds; }
		}

		internal override bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			if (!WorldBox.Raycast(origin, direction, out float distance, out Vector3 normal) || distance > maxDistance) return false;
			hit = new RaycastHit(origin + direction * distance, normal, distance, this, -1, Vector3.zero);
			return true;
		}

		internal override bool OverlapsBox(PhysicsBox box)
		{
			return box.Overlaps(WorldBox);
		}
	}

	public class MeshCollider : Collider
	{
		[SerializeField]
		Mesh m_Mesh;
		MeshTree tree;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				tree = null;
			}
		}

		// The mesh's triangles in world space, rebuilt when the mesh or the transform changed.
		MeshTree Tree
		{
			get
			{
				if (m_Mesh == null) return null;
				if (tree == null || !tree.Matches(m_Mesh, transform)) tree = new MeshTree(m_Mesh, transform);
				return tree;
			}
		}

		public override Bounds bounds
		{
			get
			{
				var t = Tree;
				return t != null ? t.Bounds : base.bounds;
			}
		}

		internal override bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, ref RaycastHit hit)
		{
			var t = Tree;
			if (t == null || !t.Raycast(origin, direction, maxDistance, out float distance, out int triangle, out Vector3 barycentric, out Vector3 normal)) return false;
			hit = new RaycastHit(origin + direction * distance, normal, distance, this, triangle, barycentric);
			return true;
		}

		internal override bool OverlapsBox(PhysicsBox box)
		{
			var t = Tree;
			return t != null && t.Overlaps(box);
		}
	}

	/// <summary>A 2D collider with no shape of its own (Crest adds no box or circle): it contains no point.</summary>
	public class Collider2D : Component
	{
		public virtual bool OverlapPoint(Vector2 point)
		{
			return false;
		}
	}
}
