// Stand-in for UnityEngine.UI's graphics (Unity engine): Graphic, MaskableGraphic, Text, Image, RawImage and
// VertexHelper hold what is set on them and draw nothing; an active, enabled Text is what `screen` prints.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		Color m_Color = Color.white;
		[SerializeField]
		bool m_RaycastTarget = true;
		[SerializeField]
		protected Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			// The screen point and camera are ignored; Unity tests the point against the rect and
			// any raycast filters.
			return isActiveAndEnabled;
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic, IScreenText
	{
		[SerializeField]
		string m_Text = "";
		public int fontSize = 14;
		public float lineSpacing = 1f;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public float preferredWidth
		{
			// An estimate of half the font size per character (and fontSize times lineSpacing per
			// line below); Unity measures the font's glyphs.
			get { return m_Text.Length * fontSize * 0.5f; }
		}

		public float preferredHeight
		{
			get { return (m_Text.Split('\n').Length) * fontSize * lineSpacing; }
		}

		string IScreenText.ScreenText
		{
			get { return m_Text; }
		}

		/// <summary>Seen: active and enabled, under no disabled Canvas and no faded-out CanvasGroup.</summary>
		bool IScreenText.Visible
		{
			get
			{
				if (!isActiveAndEnabled) return false;
				bool groupsCount = true;
				for (var t = transform; t != null; t = t.parent)
				{
					var canvas = t.GetComponent<Canvas>();
					if (canvas != null && !canvas.enabled) return false;
					var group = t.GetComponent<CanvasGroup>();
					if (groupsCount && group != null && group.enabled)
					{
						if (group.alpha <= 0f) return false;
						if (group.ignoreParentGroups) groupsCount = false;
					}
				}
				return true;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		[SerializeField]
		Sprite m_Sprite;
		public bool preserveAspect;
		[SerializeField]
		float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class VertexHelper
	{
		readonly List<Vector3> positions = new List<Vector3>();

		public void Clear()
		{
			positions.Clear();
		}
	}
}

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}
}
