// Stand-in for UnityEngine.LayerMask (Unity engine): real math, only the members Crest calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// Unity's builtin layers; other names get the free indices from 8 on, in order of first request.
		static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		static readonly List<string> userLayers = new List<string>();
		static readonly object gate = new object();

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// The layer index of a name; -1 for an empty name or when all 32 layers are taken.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			int builtin = Array.IndexOf(layerNames, layerName);
			if (builtin >= 0)
			{
				return builtin;
			}
			lock (gate)
			{
				int index = userLayers.IndexOf(layerName);
				if (index < 0)
				{
					if (layerNames.Length + userLayers.Count >= 32)
					{
						return -1;
					}
					userLayers.Add(layerName);
					index = userLayers.Count - 1;
				}
				return layerNames.Length + index;
			}
		}

		public override string ToString()
		{
			return m_Mask.ToString();
		}
	}
}
