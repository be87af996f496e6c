// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer and SortingLayer
// (Unity engine): they keep their materials, sorting, colours and points; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		[SerializeField]
		Material[] m_Materials = new Material[0];
		[SerializeField]
		int m_SortingLayerID;
		[SerializeField]
		int m_SortingOrder;
		bool materialsInstanced;
		MaterialPropertyBlock propertyBlock;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		/// <summary>As in Unity, the first use gives this renderer its own copies of the shared materials.</summary>
		public Material material
		{
			get
			{
				InstanceMaterials();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				materialsInstanced = true;
			}
		}

		void InstanceMaterials()
		{
			if (materialsInstanced) return;
			materialsInstanced = true;
			if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) };
			for (int i = 0; i < m_Materials.Length; i++)
			{
				var m = m_Materials[i] != null ? new Material(m_Materials[i]) : new Material((Shader)null);
				if (m_Materials[i] != null) m.name = m_Materials[i].name + " (Instance)";
				m_Materials[i] = m;
			}
		}

		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = value; }
		}

		public string sortingLayerName
		{
			get { return SortingLayer.IDToName(m_SortingLayerID); }
			set { m_SortingLayerID = SortingLayer.NameToID(value); }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		/// <summary>The world-space box of what is drawn; an empty box at the position when nothing is.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			propertyBlock = properties != null ? properties.Copy() : null;
		}

		// The world box of a local box under this transform.
		internal Bounds WorldBounds(Bounds local)
		{
			var min = local.min;
			var max = local.max;
			var lo = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			var hi = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int i = 0; i < 8; i++)
			{
				var p = transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z));
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				return filter != null && filter.sharedMesh != null ? WorldBounds(filter.sharedMesh.bounds) : base.bounds;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField]
		Mesh m_Mesh;
		readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			blendShapeWeights[index] = value;
		}

		public override Bounds bounds
		{
			get { return m_Mesh != null ? WorldBounds(m_Mesh.bounds) : base.bounds; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		Sprite m_Sprite;
		[SerializeField]
		Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public override Bounds bounds
		{
			get { return m_Sprite != null ? WorldBounds(m_Sprite.bounds) : base.bounds; }
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField]
		Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
		[SerializeField]
		Color m_StartColor = Color.white;
		[SerializeField]
		Color m_EndColor = Color.white;
		[SerializeField]
		float m_WidthMultiplier = 1f;

		public int positionCount
		{
			get { return m_Positions.Length; }
			set
			{
				if (value < 0) value = 0;
				Array.Resize(ref m_Positions, value);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.GetPosition index out of bounds!");
				return Vector3.zero;
			}
			return m_Positions[index];
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public Color endColor
		{
			get { return m_EndColor; }
			set { m_EndColor = value; }
		}

		public float widthMultiplier
		{
			get { return m_WidthMultiplier; }
			set { m_WidthMultiplier = value; }
		}
	}

	/// <summary>Sorting layers by name: "Default" is 0, other names get ids in order of first use.</summary>
	public struct SortingLayer
	{
		static readonly List<string> names = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			if (string.IsNullOrEmpty(name)) return 0;
			int index = names.IndexOf(name);
			if (index < 0)
			{
				// In this stub any new name becomes a sorting layer with the next index. In Unity,
				// sorting layers come from the project settings, and a lookup at run time adds
				// none.
				names.Add(name);
				index = names.Count - 1;
			}
			return index;
		}

		public static string IDToName(int id)
		{
			return id >= 0 && id < names.Count ? names[id] : "<unknown layer>";
		}
	}
}

namespace UnityEngine.Rendering
{
}
