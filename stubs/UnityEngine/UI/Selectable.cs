// Stand-in for UnityEngine.UI's controls (Unity engine): Selectable, Button, Toggle, ToggleGroup, Scrollbar,
// Dropdown and InputField keep their state and raise their events when the input file clicks them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = Color.white,
					highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
					selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}

	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode;

		public static Navigation defaultNavigation
		{
			get { return new Navigation { mode = Mode.Automatic }; }
		}
	}

	public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		[SerializeField]
		bool m_Interactable = true;
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public Navigation navigation = Navigation.defaultNavigation;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>False when this or a CanvasGroup above it is not interactable.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) break;
				}
			}
			return true;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Selects nothing and tints nothing. Unity's Selectable selects itself here when it is
		/// interactable and navigable, and each pointer handler updates its tint.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any click counts; Unity's Button reacts only to the left button, and this
			// PointerEventData carries no button.
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField]
		ToggleGroup m_Group;
		[SerializeField]
		bool m_IsOn;
		public Graphic graphic;

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.toggles.Remove(this);
				m_Group = value;
				if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		protected override void Start()
		{
			// Joins the group in Start and stays in it while disabled. Unity's Toggle joins in
			// OnEnable and leaves in OnDisable.
			if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
		}

		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			if (m_Group != null && isActiveAndEnabled && !value && !m_Group.allowSwitchOff && m_Group.toggles.All(t => t == this || !t.m_IsOn)) return;
			m_IsOn = value;
			if (value && m_Group != null)
			{
				foreach (var other in m_Group.toggles.ToArray())
				{
					if (other != this && other.m_IsOn) other.Set(false, notify);
				}
			}
			// Shows or hides the graphic by enabling it; Unity fades its alpha and leaves it
			// enabled.
			if (graphic != null) graphic.enabled = value;
			if (notify) onValueChanged.Invoke(value);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff;
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		float m_Value;
		public int numberOfSteps;
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			get
			{
				float v = Mathf.Clamp01(m_Value);
				return numberOfSteps > 1 ? Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1) : v;
			}
			set
			{
				float old = this.value;
				m_Value = Mathf.Clamp01(value);
				if (old != this.value) onValueChanged.Invoke(this.value);
			}
		}
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			public string text;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		List<OptionData> m_Options = new List<OptionData>();
		[SerializeField]
		int m_Value;
		public Text captionText;
		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; RefreshShownValue(); }
		}

		public int value
		{
			get { return m_Value; }
			set
			{
				int v = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
				if (v == m_Value) return;
				m_Value = v;
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<string> options)
		{
			m_Options.AddRange(options.Select(o => new OptionData(o)));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
		}

		/// <summary>A click picks the next option, as opening the list and choosing the one below would.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || m_Options.Count == 0) return;
			value = (m_Value + 1) % m_Options.Count;
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		string m_Text = "";
		public Text textComponent;
		public int characterLimit;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (m_Text == value) return;
				m_Text = value;
				if (textComponent != null) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}

		public bool isFocused
		{
			get { return EventSystem.selected == gameObject; }
		}

		bool allSelected;

		/// <summary>A click focuses the field (the event system selects it); Input types into it and Return ends the edit.</summary>
		public void OnPointerClick(PointerEventData eventData)
		{
		}

		/// <summary>Focused, the field's text is all selected (Unity's onFocusSelectAll): the first character typed replaces it.</summary>
		public override void OnSelect(BaseEventData eventData)
		{
			allSelected = true;
		}

		internal void TypeCharacter(char c)
		{
			text = (allSelected ? "" : m_Text) + c;
			allSelected = false;
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			onEndEdit.Invoke(m_Text);
		}
	}
}
