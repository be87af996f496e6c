// Stand-in for UnityEngine.EventSystems (Unity engine): the pointer events the Input stand-in delivers. A click,
// hover or drag from the input file reaches the IPointer*/I*Drag*/IDropHandler components of the object it names,
// bubbling up to the first ancestor that handles the event, as Unity's ExecuteEvents does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IDropHandler : IEventSystemHandler
	{
		void OnDrop(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class BaseEventData
	{
		readonly EventSystem system;

		public BaseEventData(EventSystem eventSystem)
		{
			system = eventSystem;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }

		public GameObject pointerEnter { get; set; }

		public GameObject pointerDrag { get; set; }

		public int clickCount { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public int index;
	}

	public class EventSystem : UIBehaviour
	{
		internal static GameObject hovered;
		internal static GameObject selected;
		static EventSystem currentSystem;

		public static EventSystem current
		{
			get { return currentSystem; }
			set { currentSystem = value; }
		}

		protected override void OnEnable()
		{
			currentSystem = this;
		}

		protected override void OnDisable()
		{
			if (currentSystem == this) currentSystem = null;
		}

		public bool IsPointerOverGameObject()
		{
			return hovered != null && hovered.activeInHierarchy;
		}

		/// <summary>What lies under the pointer: the object it is over and the raycast-target graphics above it.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			// Unlike Unity's RaycastAll, which casts through its raycasters and sorts hits by
			// depth, this reads the object the input file hovers and lists it and then each
			// ancestor that is an active, enabled raycast-target Graphic, nearest first.
			if (!IsPointerOverGameObject()) return;
			int i = 0;
			for (var t = hovered.transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<UI.Graphic>();
				if (t == hovered.transform || (g != null && g.raycastTarget && g.isActiveAndEnabled))
				{
					raycastResults.Add(new RaycastResult { gameObject = t.gameObject, index = i++ });
				}
			}
		}

		static void Select(GameObject selection)
		{
			if (selected == selection) return;
			var previous = selected;
			selected = selection;
			if (previous != null) Execute<IDeselectHandler>(previous, h => h.OnDeselect(new BaseEventData(current)));
			if (selection != null) Execute<ISelectHandler>(selection, h => h.OnSelect(new BaseEventData(current)));
		}

		/// <summary>The InputField that has the focus, or null.</summary>
		internal static UI.InputField FocusedInputField
		{
			get { return selected != null ? selected.GetComponent<UI.InputField>() : null; }
		}

		/// <summary>Return in a focused InputField ends the edit: the field loses the focus (onEndEdit).</summary>
		internal static void EndEdit()
		{
			if (FocusedInputField != null) Select(null);
		}

		/// <summary>Sends the event to the first object from target upwards that has a handler; returns it.</summary>
		internal static GameObject Execute<T>(GameObject target, Action<T> send) where T : class, IEventSystemHandler
		{
			for (var t = target != null ? target.transform : null; t != null; t = t.parent)
			{
				var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
				if (handlers.Length == 0) continue;
				foreach (var h in handlers)
				{
					try
					{
						send(h);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				return t.gameObject;
			}
			return null;
		}

		static GameObject Handler<T>(GameObject target) where T : class, IEventSystemHandler
		{
			for (var t = target.transform; t != null; t = t.parent)
			{
				// Disabled handler components count here too; Unity's GetEventHandler skips
				// Behaviours that are not active and enabled.
				if (t.gameObject.GetComponents<T>().Length > 0) return t.gameObject;
			}
			return null;
		}

		static PointerEventData Data(GameObject target)
		{
			return new PointerEventData(current) { position = Input.mousePosition, pointerEnter = target, pointerCurrentRaycast = new RaycastResult { gameObject = target } };
		}

		internal static void PointerHover(GameObject target, string path)
		{
			if (hovered == target) return;
			var previous = hovered;
			hovered = target;
			var data = Data(target);
			// exit the objects left behind, enter the new ones, as the pointer crosses the hierarchy
			var oldChain = Chain(previous);
			var newChain = Chain(target);
			foreach (var g in oldChain.Except(newChain)) SendTo<IPointerExitHandler>(g, h => h.OnPointerExit(data));
			foreach (var g in newChain.Except(oldChain).Reverse()) SendTo<IPointerEnterHandler>(g, h => h.OnPointerEnter(data));
		}

		static List<GameObject> Chain(GameObject g)
		{
			var list = new List<GameObject>();
			for (var t = g != null && g ? g.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
			return list;
		}

		static void SendTo<T>(GameObject g, Action<T> send) where T : class, IEventSystemHandler
		{
			if (!g) return;
			foreach (var h in g.GetComponents<T>())
			{
				if (h is Behaviour b && !b.isActiveAndEnabled) continue;
				try
				{
					send(h);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void PointerClick(GameObject target, string path)
		{
			if (target == null) return;
			PointerHover(target, path);
			var data = Data(target);
			data.clickCount = 1;
			var pressed = Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			// The click goes out before pointer up here; Unity sends pointer up first and clicks
			// only when the release lands on the pressed object.
			var clickHandler = Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			Execute<IPointerUpHandler>(pressed ?? target, h => h.OnPointerUp(data));
			// The selection follows the click handler, or becomes none. In Unity, an interactable
			// Selectable selects itself on pointer down.
			Select(clickHandler);
			if (clickHandler == null) Debug.Log("input: nothing at " + path + " answers a click");
		}

		internal static void PointerDrag(GameObject from, GameObject to, string paths)
		{
			if (from == null || to == null) return;
			PointerHover(from, paths);
			var data = Data(from);
			// When nothing handles dragging, Unity leaves pointerDrag null and sends no drag
			// events; here the drag falls back to the start object.
			data.pointerDrag = Handler<IDragHandler>(from) ?? from;
			Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
			Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			PointerHover(to, paths);
			data.pointerEnter = to;
			data.pointerCurrentRaycast = new RaycastResult { gameObject = to };
			Execute<IDropHandler>(to, h => h.OnDrop(data));
			Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
		}
	}
}
