// Stand-in for UnityEngine.UI's layout and canvas pieces (Unity engine): Canvas, CanvasGroup, CanvasRenderer,
// CanvasScaler, the layout group, element and aspect fitter. They hold their settings; nothing is laid out on a
// screen, except that a LayoutGroup lists its children for the subclasses that place them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
		public bool overrideSorting;
		public int sortingOrder;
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

		public void SetAlpha(float value)
		{
			alpha = value;
		}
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
		/// <summary>
		/// Records nothing; Unity marks these properties as driven so that they can't be edited by
		/// hand.
		/// </summary>
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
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
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(1920f, 1080f);
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio = 1f;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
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
				// A disabled LayoutElement with ignoreLayout still drops its child here; Unity
				// only honours enabled ones.
				return transform.children.OfType<RectTransform>()
					.Where(c => c.gameObject.activeInHierarchy && !(c.GetComponent<LayoutElement>()?.ignoreLayout ?? false)).ToList();
			}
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
			// Each call sets only its own axis of the anchors, so both calls are needed to reach
			// Unity's (0, 1), which Unity sets in one call.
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
			// Lays the group out at once; Unity only marks the layout for a later rebuild.
			CalculateLayoutInputHorizontal();
			SetLayoutHorizontal();
			CalculateLayoutInputVertical();
			SetLayoutVertical();
		}
	}
}
