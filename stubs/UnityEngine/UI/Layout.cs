// Stand-in for UnityEngine.UI's layout and canvas pieces (Unity engine): Canvas, CanvasGroup, CanvasRenderer,
// CanvasScaler, layout groups and fitters, masks and shadows. They hold their settings; nothing is laid out on a
// screen, except that a LayoutGroup lists its children for the subclasses that place them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float scaleFactor = 1f;
		public bool overrideSorting;
		public int sortingOrder;
		public float planeDistance = 100f;
		public int sortingLayerID;
		public string sortingLayerName = "Default";

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}

		public static void ForceUpdateCanvases()
		{
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		float alpha = 1f;
		public Color color = Color.white;

		public void SetAlpha(float value)
		{
			alpha = value;
		}

		public float GetAlpha()
		{
			return alpha;
		}

		public bool cull { get; set; }
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal
		{
			get { return left + right; }
		}

		public int vertical
		{
			get { return top + bottom; }
		}
	}

	[Flags]
	public enum DrivenTransformProperties
	{
		None = 0,
		AnchoredPositionX = 2,
		AnchoredPositionY = 4,
		AnchoredPosition = 6,
		AnchorMinX = 256,
		AnchorMinY = 512,
		AnchorMaxX = 1024,
		AnchorMaxY = 2048,
		Anchors = 3840,
		SizeDeltaX = 4096,
		SizeDeltaY = 8192,
		SizeDelta = 12288
	}

	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
		{
		}

		public void Clear()
		{
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>There is no screen: the pointer is inside a rect when the input file hovers it or a child.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			var hovered = EventSystem.hovered;
			return hovered != null && rect != null && hovered.transform.IsChildOf(rect);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return RectangleContainsScreenPoint(rect, screenPoint);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			var p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			localPoint = new Vector2(p.x, p.y);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize = 0,
			ScaleWithScreenSize = 1,
			ConstantPhysicalSize = 2
		}

		public ScaleMode uiScaleMode;
		public float scaleFactor = 1f;
		public Vector2 referenceResolution = new Vector2(1920f, 1080f);
		public float matchWidthOrHeight;
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class RectMask2D : UIBehaviour
	{
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
		public bool useGraphicAlpha = true;
	}

	public class Outline : Shadow
	{
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode
		{
			None = 0,
			WidthControlsHeight = 1,
			HeightControlsWidth = 2,
			FitInParent = 3,
			EnvelopeParent = 4
		}

		public AspectMode aspectMode;
		public float aspectRatio = 1f;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained = 0,
			MinSize = 1,
			PreferredSize = 2
		}

		public FitMode horizontalFit;
		public FitMode verticalFit;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1f;
		public float minHeight = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
		public float flexibleWidth = -1f;
		public float flexibleHeight = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();
		[SerializeField]
		protected TextAnchor m_ChildAlignment;
		protected DrivenRectTransformTracker m_Tracker;
		Vector2 minSize;
		Vector2 preferredSize;
		Vector2 flexibleSize;

		public RectOffset padding
		{
			get { return m_Padding; }
			set { SetProperty(ref m_Padding, value); }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { SetProperty(ref m_ChildAlignment, value); }
		}

		protected RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>The active children that take part in the layout.</summary>
		protected List<RectTransform> rectChildren
		{
			get
			{
				return transform.children.OfType<RectTransform>()
					.Where(c => c.gameObject.activeInHierarchy && !(c.GetComponent<LayoutElement>()?.ignoreLayout ?? false)).ToList();
			}
		}

		public float minWidth
		{
			get { return minSize.x; }
		}

		public float preferredWidth
		{
			get { return preferredSize.x; }
		}

		public float minHeight
		{
			get { return minSize.y; }
		}

		public float preferredHeight
		{
			get { return preferredSize.y; }
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public abstract void CalculateLayoutInputVertical();

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			if (axis == 0)
			{
				minSize.x = totalMin;
				preferredSize.x = totalPreferred;
				flexibleSize.x = totalFlexible;
			}
			else
			{
				minSize.y = totalMin;
				preferredSize.y = totalPreferred;
				flexibleSize.y = totalFlexible;
			}
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			var rect = rectTransform.rect;
			float available = axis == 0 ? rect.width : rect.height;
			float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float surplus = available - required;
			float alignment = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
			return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null) return;
			rect.anchorMin = new Vector2(axis == 0 ? 0f : rect.anchorMin.x, axis == 1 ? 1f : rect.anchorMin.y);
			rect.anchorMax = new Vector2(axis == 0 ? 0f : rect.anchorMax.x, axis == 1 ? 1f : rect.anchorMax.y);
			var sd = rect.sizeDelta;
			var ap = rect.anchoredPosition;
			if (axis == 0)
			{
				sd.x = size;
				ap.x = pos + size * rect.pivot.x;
			}
			else
			{
				sd.y = size;
				ap.y = -pos - size * (1f - rect.pivot.y);
			}
			rect.sizeDelta = sd;
			rect.anchoredPosition = ap;
		}

		protected void SetProperty<T>(ref T currentValue, T newValue)
		{
			if (Equals(currentValue, newValue)) return;
			currentValue = newValue;
			SetDirty();
		}

		protected void SetDirty()
		{
			if (!isActiveAndEnabled) return;
			CalculateLayoutInputHorizontal();
			SetLayoutHorizontal();
			CalculateLayoutInputVertical();
			SetLayoutVertical();
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
		public bool childControlWidth = true;
		public bool childControlHeight = true;

		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;

		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
