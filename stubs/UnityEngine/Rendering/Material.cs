// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (Unity engine): properties are kept by id, so
// Get returns what Set stored; no shader runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

		/// <summary>The same id for the same name, as long as the program runs.</summary>
		public static int PropertyToID(string name)
		{
			lock (propertyIds)
			{
				if (!propertyIds.TryGetValue(name, out int id))
				{
					id = propertyIds.Count + 1;
					propertyIds[name] = id;
				}
				return id;
			}
		}
	}

	// The property values of a Material or MaterialPropertyBlock, by property id.
	internal sealed class PropertySheet
	{
		internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		internal readonly Dictionary<int, Vector2> textureScales = new Dictionary<int, Vector2>();
		internal readonly Dictionary<int, Vector2> textureOffsets = new Dictionary<int, Vector2>();

		internal void CopyFrom(PropertySheet other)
		{
			foreach (var p in other.floats) floats[p.Key] = p.Value;
			foreach (var p in other.vectors) vectors[p.Key] = p.Value;
			foreach (var p in other.colors) colors[p.Key] = p.Value;
			foreach (var p in other.textures) textures[p.Key] = p.Value;
			foreach (var p in other.textureScales) textureScales[p.Key] = p.Value;
			foreach (var p in other.textureOffsets) textureOffsets[p.Key] = p.Value;
		}
	}

	public class Material : Object
	{
		static readonly int ColorId = Shader.PropertyToID("_Color");

		[SerializeField]
		Shader m_Shader;
		[SerializeField]
		int m_RenderQueue = -1;
		readonly PropertySheet sheet = new PropertySheet();
		readonly HashSet<string> keywords = new HashSet<string>();

		Material() : this((Shader)null)
		{
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = shader != null ? shader.name : "";
		}

		/// <summary>A copy of the material with its shader and every property.</summary>
		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			m_RenderQueue = source.m_RenderQueue;
			name = source.name;
			sheet.CopyFrom(source.sheet);
			keywords.UnionWith(source.keywords);
		}

		public Color color
		{
			get { return GetColor(ColorId); }
			set { SetColor(ColorId, value); }
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			sheet.floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return sheet.floats.TryGetValue(nameID, out var v) ? v : 0f;
		}

		public void SetColor(int nameID, Color value)
		{
			sheet.colors[nameID] = value;
		}

		public Color GetColor(int nameID)
		{
			return sheet.colors.TryGetValue(nameID, out var v) ? v : Color.white;
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			sheet.vectors[nameID] = value;
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public Vector4 GetVector(int nameID)
		{
			return sheet.vectors.TryGetValue(nameID, out var v) ? v : default(Vector4);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			SetTextureScale(Shader.PropertyToID(name), value);
		}

		public void SetTextureScale(int nameID, Vector2 value)
		{
			sheet.textureScales[nameID] = value;
		}

		/// <summary>Nothing is drawn; reports success as Unity does for a valid pass.</summary>
		public bool SetPass(int pass)
		{
			// Unlike Unity, which returns false when the pass index is beyond the shader's passes,
			// this stub checks no shader, so any non-negative pass returns true, even with a null
			// shader.
			return pass >= 0;
		}
	}

	public sealed class MaterialPropertyBlock
	{
		readonly PropertySheet sheet = new PropertySheet();

		internal MaterialPropertyBlock Copy()
		{
			var copy = new MaterialPropertyBlock();
			copy.sheet.CopyFrom(sheet);
			return copy;
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			sheet.textures[nameID] = value;
		}
	}
}
