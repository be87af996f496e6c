/*
 * Presents a save's history events as buttons on a spiral, one per event whose type's icon is
 * switched on in the filter toggles. Scrollbar, mouse wheel and button clicks all go through
 * SelectHistoryEventByIndex, which clamps the index, updates the overview, speech text and
 * highlight, and replaces Offset with a rotation that Update writes into the spiral each frame.
 * OnEnable registers listeners and builds the buttons, toggle changes rebuild them, and OnDisable
 * removes the scrollbar, wheel and toggle listeners so re-enabling does not stack them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Behaviors.Unscaled;
using HistoryEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndScreenChroniclerScreen : MonoBehaviour
{
	public ChroniclerAnimator chronicler;
	public SpiralChunks spiral;
	public ScrollbarCustom scrollbar;
	public HistoryEventIcons historyEventIcons;

	[Space]
	public HistoryEventOverview historyEventOverview;
	public CanvasGroupController chroniclerSpeechBubble;
	public Text chroniclerSpeechText;

	[Space]
	public HistoryEventButton historyEventButtonPrefab;
	public Transform historyEventButtonsParent;

	[Space]
	public Toggle filterAllToggle;
	public HistoryEventTypeToggler filterTogglesPrefab;
	public Transform filterTogglesParent;

	public int SelectedIndex { get; private set; }
	/// <summary>
	/// Source of the spiral's offset each frame: a passthrough of spiral.offset until a selection
	/// starts a rotation.
	/// </summary>
	public Func<float> Offset { get; private set; }
	public List<HistoryEventButton> HistoryEventButtons { get; private set; }
	public List<HistoryEventTypeToggler> FilterToggles { get; private set; }
    public List<Sprite> FilteredSprites { get; private set; }
	private HistoryEvents.HistoryEvent[] historyEvents;
	public HistoryEvents.HistoryEvent[] HistoryEvents
	{
		// Replaces a null array with an empty one and keeps it, so readers never get null.
		get
		{
			var value = this.historyEvents ?? Memory.NewArray<HistoryEvents.HistoryEvent>(0);
			this.historyEvents = value;
			return value;
		}
		set => this.historyEvents = value;
	}

	[Space]
	public float mouseScrollMultiplier = 1.0f;
	public float spiralRotationTime = 1.0f;
	public AnimationCurve spiralRotationCurve = AnimationCurve.Linear(0, 0, 1, 1);

	public readonly Events.Event<float> OnMouseScrolled = Memory.New<Events.Event<float>>();
	public readonly Events.Event<HistoryEventButton> OnAnyHistoryEventButtonClicked = Memory.New<Events.Event<HistoryEventButton>>();

	private void Awake()
	{
		this.HistoryEventButtons = Memory.New<List<HistoryEventButton>>();
		this.Offset = () => this.spiral.offset;
		this.SelectedIndex = (int)spiral.offset;

		// One filter toggle per distinct icon sprite, created once.
		FilterToggles = historyEventIcons.sprites.Distinct().Select(sprite =>
			{
				var o = Instantiate(filterTogglesPrefab, filterTogglesParent);
				o.Sprite = sprite;
				return o;
			}).ToList();
	}

    private void OnEnable()
    {
	    spiral.gameObject.SetActive(true);
	    
	    FilteredSprites = FilterToggles.Where(t => t.Toggle.isOn)
		    .Select(t => t.Sprite).ToList();
	    
	    filterAllToggle.onValueChanged.AddListener(value =>
	    {
		    // Setting each toggle fires that toggle's own listener when its value changes, so the
		    // spiral is rebuilt once per changed toggle.
		    FilterToggles.ForEach(t => t.Toggle.isOn = value);
	    });

	    PopulateHistorySpiral();

        if (this.HistoryEventButtons.Count == 0)
        {
            chronicler.Idle();
        }
        else
        {
            chronicler.Salute();
            chronicler.SetSaluteCompelte(true);

            // Selecting index 0 does nothing when SelectedIndex is already 0, so the button is
            // highlighted and its text set explicitly below.
            SelectHistoryEventByIndex(0);
            var button = this.HistoryEventButtons[this.SelectedIndex];
            button.EnableSelection(true, instant: false);
            chroniclerSpeechText.text = button.historyEvent.text;

            historyEventOverview.ShowInstant(false);
            historyEventOverview.SetHistoryEvent(button.historyEvent);
            historyEventOverview.Show(true, 1f);
        }

		this.scrollbar.onValueChanged.AddListener(value =>
        {
            // Maps the 0–1 scrollbar value onto the offset range; with max 9, 0.5 gives 4.5, which
            // Mathf.RoundToInt rounds to 4.
            SelectHistoryEventByIndex(Mathf.RoundToInt(value * spiral.OffsetInterval.max));
        });

		this.OnMouseScrolled.AddListener(value =>
        {
            // A scaled wheel delta under 0.5 in size rounds back to the current index;
            // valueNoCallback moves the scrollbar without re-entering its listener.
            SelectHistoryEventByIndex(Mathf.RoundToInt(SelectedIndex + value));
            scrollbar.valueNoCallback = SelectedIndex / (this.spiral.OffsetInterval.max - this.spiral.OffsetInterval.min);
        });

		this.OnAnyHistoryEventButtonClicked.AddListener(clickedButton =>
		{
			// Pairs buttons with their positions to find the clicked one, then selects it and
			// syncs the scrollbar.
			var indices = Enumerable.Range(0, this.HistoryEventButtons.Count);
			IEnumerableExtension.Zip(this.HistoryEventButtons, indices, Utility.Tuple.Create<HistoryEventButton, int>)
				.Find(tuple => tuple.Item1 == clickedButton)
				.Select(tuple => tuple.Item2)
				.Do(index =>
				{
					SelectHistoryEventByIndex(index);
					scrollbar.valueNoCallback = index / (this.spiral.OffsetInterval.max - this.spiral.OffsetInterval.min);
				});
		});

		// Each toggle adds or removes its sprite from the filter and rebuilds the spiral.
		FilterToggles.ForEach(toggle => 
			toggle.Toggle.onValueChanged.AddListener((condition) => 
				{
					FilterSprite(toggle.Sprite, condition);
				}));
    }

	private void OnDisable()
	{
		spiral.gameObject.SetActive(false);
		
		scrollbar.onValueChanged.RemoveAllListeners();
		OnMouseScrolled.RemoveAllListeners();
		filterAllToggle.onValueChanged.RemoveAllListeners();
		FilterToggles.ForEach(t => t.Toggle.onValueChanged.RemoveAllListeners());
	}

	private void PopulateHistorySpiral()
	{
		// Also true when the previous filter left no buttons, which is how the overview reappears
		// after an empty filter.
		var firstTime = HistoryEventButtons.Count == 0;
		// Remove all existing elements and their relevant listeners
		this.HistoryEventButtons.ForEach(b =>
		{
			b.Button.onClick.RemoveAllListeners();
			Destroy(b.gameObject);
		});
		// The new list keeps HistoryEvents order and holds only events whose type's sprite is
		// filtered in.
		this.HistoryEventButtons.Clear();

		// Create new history event buttons
		this.HistoryEventButtons = this.HistoryEvents
			.Where(e => FilteredSprites.Contains(historyEventIcons.GetSprite(e.type)))
			.Select(e =>
			{
                // Create and populate the game object
                var o = Instantiate(historyEventButtonPrefab, historyEventButtonsParent);
                o.historyEvent = e;
				o.SetHistoryEventType(e.type);
				o.name = "HistoryEvent";
				o.transform.localScale = Vector3.one;

				return o;
			}).ToList();

		// Add listeners to notify something interesting has happened
		this.HistoryEventButtons.ForEach(b => b.Button.onClick.AddListener(() => this.OnAnyHistoryEventButtonClicked.Invoke(b)));

		UpdateHistoryEventList(this.HistoryEventButtons);
		spiral.SetOverlayButtons(HistoryEventButtons);
		// The overview, bubble and chronicler change only on transitions between having no buttons
		// and having some.
		if (!firstTime && HistoryEventButtons.Count == 0)
		{
			historyEventOverview.Show(false, spiralRotationTime);
			chroniclerSpeechBubble.Hide(spiralRotationTime);
			chronicler.Idle();
		}
		else if (firstTime && HistoryEventButtons.Count > 0)
		{
			historyEventOverview.Show(true, spiralRotationTime);
			chroniclerSpeechBubble.Show(spiralRotationTime);
			chronicler.Talk();
		}
	}

	private void UpdateHistoryEventList(List<HistoryEventButton> historyEventList)
	{
		this.HistoryEventButtons = historyEventList;
		// One scrollbar step per button.
		scrollbar.numberOfSteps= historyEventList.Count;
		
	}
	private void Update()
	{
		{
			var value = Input.GetAxis("Mouse ScrollWheel");
			if (value != 0)
				this.OnMouseScrolled.Invoke(value * this.mouseScrollMultiplier);
		}

		// Offset is either the passthrough or a running rotation, so the spiral follows the
		// animation with no other state.
		this.spiral.offset = this.Offset();
	}

	private void SelectHistoryEventByIndex(int index)
	{
		// Out-of-range indices, from the scrollbar or a large wheel step, are clamped to the
		// spiral's offset interval.
		var clampedIndex = (int)spiral.OffsetInterval.Clamp(index);
		if (clampedIndex != SelectedIndex && HistoryEventButtons.Count > 0)
		{
			var previousSelectedIndex = SelectedIndex;
			SelectedIndex = clampedIndex;
			// The rotation starts from the current animated offset, so interrupting one continues
			// without a jump.
			this.Offset = StartRotation(from: this.Offset(), to: clampedIndex);

			historyEventOverview.SetHistoryEvent(HistoryEventButtons[clampedIndex].historyEvent);
			chroniclerSpeechText.text = HistoryEventButtons[clampedIndex].historyEvent.text;
			chronicler.Talk();

			// Disables the previously highlighted history event, iff one exists and it is not the same as the currently highlighted index
			if(previousSelectedIndex < HistoryEventButtons.Count)
				this.HistoryEventButtons[previousSelectedIndex].EnableSelection(false, instant: false);
			this.HistoryEventButtons[clampedIndex].EnableSelection(true, instant: false);
		}

		// Runs even when the index did not change, so re-selecting brings back a hidden overview
		// and bubble.
		if (HistoryEventButtons.Count > 0)
		{
			historyEventOverview.Show(true, spiralRotationTime);
			chroniclerSpeechBubble.Show(spiralRotationTime);
		}
	}

	private Func<float> StartRotation(float from, float to)
	{
		var t = Time01(duration: this.spiralRotationTime);

		// Eases between the clamped endpoints along the curve over spiralRotationTime; from 2 to 5
		// on the linear curve, halfway gives 3.5. LerpUnclamped lets a curve overshoot the
		// endpoints.
		return () => Mathf.LerpUnclamped(this.spiral.OffsetInterval.Clamp(from), this.spiral.OffsetInterval.Clamp(to), this.spiralRotationCurve.Evaluate(t()));
	}

	private void FilterSprite(Sprite sprite, bool condition)
	{
		if (condition)
			FilteredSprites.Add(sprite);
		else
			FilteredSprites.Remove(sprite);
		
		PopulateHistorySpiral();
		// SelectHistoryEventByIndex(0) skips its updates when SelectedIndex is already 0, so
		// rotation, overview, highlight and text are set again here.
		if (HistoryEventButtons.Count > 0)
		{
			SelectHistoryEventByIndex(0);
			this.Offset = StartRotation(from: this.Offset(), to: SelectedIndex);
			historyEventOverview.SetHistoryEvent(HistoryEventButtons[SelectedIndex].historyEvent);
			HistoryEventButtons[SelectedIndex].EnableSelection(true, false);
			chroniclerSpeechText.text = HistoryEventButtons[SelectedIndex].historyEvent.text;
		}
	}

	private static Func<float> Time01(float duration)
	{
		var timeStarted = Time.unscaledTime;

		// Unscaled time keeps the animation running when the time scale is 0; with duration 1 and
		// 0.25 s elapsed it gives 0.25, then reaches 1 and stays there.
		return () => ((Time.unscaledTime - timeStarted) / duration).Clamp01();
	}
}
