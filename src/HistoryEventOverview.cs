/*
 * Fills a detail panel for one history event with a title, a localized cycle and period line, and
 * a detail area chosen by event type. That area is a single commandment, a from/to commandment
 * pair, a centered word or doctrine image, or a global faith meter. SetHistoryEvent fades the
 * panel in if it is hidden, stores the event, snaps the special area back to its base size and
 * redraws. RemoveHistoryEvent clears the event and the contents but leaves the panel shown.
 * UpdateGraphics does all the drawing, and with no event it blanks both texts and switches the
 * detail areas off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Smooth.Pools;

using HistoryEvents;
using EventType = HistoryEvents.EventType;

public class HistoryEventOverview : MonoBehaviour
{
	[SerializeField] CommandmentValues commandmentValues;
	[SerializeField] GlobalFaithValues globalFaithValues;
	[SerializeField] DoctrineUIData doctrineUI;
	[SerializeField] Transform parent;
	
	[SerializeField] RectTransformResizer rectTransformResizer;
	
	[SerializeField] private CanvasGroupController canvasGroupController;
	
	[SerializeField] private CanvasGroupController specialCanvasGroupController;
	[SerializeField] private Text titleText, timeText;
	
	//single commandment
	[Header("Single Commandment")]
	[SerializeField] CommandmentGUI singleCommandmentGUI;
	
	//from to commandments
	[SerializeField] GameObject fromToCommandmentParent;
	[SerializeField] CommandmentGUI fromCommandmentGUI;
	[SerializeField] CommandmentGUI toCommandmentGUI;
	
	//centered image
	[SerializeField] Image centeredImage;
	[SerializeField] GameObject wordBackground;
	
	[SerializeField] GameObject globalFaithBackground;
	[SerializeField] Image globalFaithMeter, globalFaithSymbol;

	[SerializeField] Single fadeTime = 1f;

	//private backing variables
	HistoryEvent _currentEvent;
	/// <summary>
	/// Only this class assigns the current event, through SetHistoryEvent and RemoveHistoryEvent.
	/// </summary>
	public HistoryEvent currentEvent
	{
		get { return _currentEvent; }
		private set
		{
			_currentEvent = value;
		}
	}

	/// <summary>
	/// Localization keys for the two labels of the time line, so cycle 3 and period 7 show as
	/// "&lt;cycle label&gt; 3, &lt;period label&gt; 7".
	/// </summary>
	const String cycleKey = "TIME_CYCLE";
	const String periodKey = "TIME_PERIOD";
	
	public Boolean IsShown { get { return canvasGroupController.IsShown; } }
	
	public void SetHistoryEvent(HistoryEvent historyEvent)
	{
		if(!canvasGroupController.IsShown)
		{
			// Fades in over a fixed one second, independent of fadeTime.
			Show(true, 1f);
		}

		this.currentEvent = historyEvent;

		// updates text and icons
		rectTransformResizer.RevertResize(0f);
		// The special area was just snapped back with no fade, so a size set for the previous
		// event does not carry over, and event types that are not special stay at this base size.
		UpdateGraphics();
	}
	
	/// <summary>
	/// Clears the contents without hiding the panel. With instant set, the special area snaps back
	/// at once; otherwise it reverts over fadeTime.
	/// </summary>
	public void RemoveHistoryEvent(Boolean instant)
	{
		currentEvent = null;

		// updates text and icons
		UpdateGraphics();
			
		// revert special area
		if (instant)
			rectTransformResizer.RevertResize(0f);
		else
			rectTransformResizer.RevertResize(fadeTime);
	}
	
	public void ShowInstant(Boolean show)
	{
		if (show)
			canvasGroupController.Show(0f);
		else
			canvasGroupController.Hide(0f);
	}
	
	public void Show(Boolean show, Single fadeTime)
	{
		if (show)
			canvasGroupController.Show(fadeTime);
		else
			canvasGroupController.Hide(fadeTime);
	}
	
	private void UpdateGraphics ()
	{
		if (currentEvent == null)
		{
			titleText.text = String.Empty;
			timeText.text = String.Empty;

			singleCommandmentGUI.gameObject.SetActive(false);
			fromToCommandmentParent.SetActive(false);
			globalFaithBackground.SetActive(false);
			centeredImage.gameObject.SetActive(false);
			wordBackground.SetActive(false);
			
			return;
		}
		
		// title
		titleText.text = currentEvent.title;
		
		// time
		var sb = StringBuilderPool.Instance.Borrow();
		sb.Append(LocalizationUtility.GetTextValue(cycleKey));
		sb.Append(" ");
		sb.Append(currentEvent.cycle.ToString());
		sb.Append(", ");
		sb.Append(LocalizationUtility.GetTextValue(periodKey));
		sb.Append(" ");
		sb.Append(currentEvent.period.ToString());
		timeText.text = sb.ToString();
		// The pooled builder is returned right after ToString and must not be touched after
		// Release.
		StringBuilderPool.Instance.Release(sb);
		
		// special area
		Boolean isMoreSpecial = currentEvent.type == EventType.WordDiscovered 
		                        || currentEvent.type == EventType.NewCycleFaith
		                        || currentEvent.type == HistoryEvents.EventType.CommandmentProclaimed
		                        || currentEvent.type == HistoryEvents.EventType.CommandmentForgotten
		                        || currentEvent.type == EventType.DoctrineDominance;
		Boolean isMostSpecial = currentEvent.type == HistoryEvents.EventType.CommandmentConverted || currentEvent.type == HistoryEvents.EventType.AssociationManifested;
		
		// The two type sets do not overlap, so the ternary picks (1, 2) for the first group and
		// (1, 3) for conversion and association events.
		Vector2 moreSpecialFadeSize = new Vector2(1, 2);
		Vector2 mostSpecialFadeSize = new Vector2(1, 3);
		if (isMoreSpecial || isMostSpecial)
		{
			// Fades in over one second, separate from fadeTime.
			specialCanvasGroupController.Show(1f);
			rectTransformResizer.Resize(isMoreSpecial ? moreSpecialFadeSize : mostSpecialFadeSize, fadeTime);
		}
		
		// single commandment
		Boolean isSingleCommandment = currentEvent.type == EventType.CommandmentProclaimed || currentEvent.type == EventType.CommandmentForgotten;
		singleCommandmentGUI.gameObject.SetActive(isSingleCommandment);
		// Both types are drawn the same way and rely on the event being a HistoryEventCommandment,
		// because `as` yields null for any other class.
		if (currentEvent.type == EventType.CommandmentProclaimed)
		{
			singleCommandmentGUI.Set(commandmentValues, (currentEvent as HistoryEventCommandment).cmd, false, false);
		}
		else if (currentEvent.type == EventType.CommandmentForgotten)
		{
			singleCommandmentGUI.Set(commandmentValues, (currentEvent as HistoryEventCommandment).cmd, false, false);
		}
		
		// to from commandment
		Boolean isToFromCmd = (currentEvent.type == EventType.CommandmentConverted 
						 || currentEvent.type == EventType.AssociationManifested);
		fromToCommandmentParent.SetActive(isToFromCmd);
		// The to side is flagged where its condition or target differs from the from side; the
		// from side gets no flags.
		if (currentEvent.type == EventType.AssociationManifested)
		{
			HistoryEventAssociation assocEvent = currentEvent as HistoryEventAssociation;
			CommandmentFoundation cmdFoundation1 = assocEvent.fromCmdFoundation;
			CommandmentFoundation cmdFoundation2 = assocEvent.toCmdFoundation;
			
			fromCommandmentGUI.Set(commandmentValues, cmdFoundation1, false, false);
			toCommandmentGUI.Set(commandmentValues, cmdFoundation2, cmdFoundation1.condition != cmdFoundation2.condition, cmdFoundation1.target != cmdFoundation2.target);
		}
		// Both sides are compared with the original commandment. If only the target changed in the
		// to foundation, that side gets the flags false and true.
		if (currentEvent.type == EventType.CommandmentConverted)
		{
			HistoryEventCommandmentConverted commandmentConvertedEvent = currentEvent as HistoryEventCommandmentConverted;
			CommandmentFoundation fromCmdFoundation = commandmentConvertedEvent.fromFoundation;
			CommandmentFoundation toCmdFoundation = commandmentConvertedEvent.toFoundation;
			CommandmentFoundation originalCmd = commandmentConvertedEvent.originalCommandment;
			
			fromCommandmentGUI.Set(commandmentValues, fromCmdFoundation, fromCmdFoundation.condition != originalCmd.condition, fromCmdFoundation.target != originalCmd.target);
			toCommandmentGUI.Set(commandmentValues, toCmdFoundation, toCmdFoundation.condition != originalCmd.condition, toCmdFoundation.target != originalCmd.target);
		}
		
		// image
		Boolean isImage = currentEvent.type == EventType.WordDiscovered 
						 || currentEvent.type == HistoryEvents.EventType.DoctrineDominance;
		centeredImage.gameObject.SetActive(isImage);
		
		Boolean isDoctrineDominance = currentEvent.type == HistoryEvents.EventType.DoctrineDominance; 
		if (isDoctrineDominance)
		{
			// The event's number field holds the enum value, cast to DoctrineType here and to Word
			// below.
			HistoryEvents.HistoryEventInt doctrineEvent = currentEvent as HistoryEvents.HistoryEventInt;
			centeredImage.sprite = doctrineUI.DoctrineSprite((DoctrineType)doctrineEvent.number);
			TabletGUI.SetImageSizeBySpriteSize(centeredImage, true);
		}
		
		
		Boolean isWordDiscovered = currentEvent.type == EventType.WordDiscovered;
		if (isWordDiscovered)
		{
			HistoryEventInt foundEvent = currentEvent as HistoryEventInt;
			centeredImage.sprite = commandmentValues.WordSprite((Word)foundEvent.number);
			TabletGUI.SetImageSizeBySpriteSize(centeredImage, true);
		}
		
		// The word background appears only with word images, not with doctrine images.
		wordBackground.SetActive(isWordDiscovered);
		
		// Global faith
		Boolean isGlobalFaith = currentEvent.type == EventType.NewCycleFaith;
		globalFaithBackground.SetActive(isGlobalFaith);
		if (isGlobalFaith)
		{
			HistoryEventFaith faithEvent = currentEvent as HistoryEventFaith;
			Single newFaith = faithEvent.faith;

			// Faith is read on a 0–100 scale, so a faith of 65 fills 0.65 of the meter.
			globalFaithMeter.fillAmount = newFaith * 0.01f;

			// enumNumber is cast to the feeling shown as the symbol, and preserveAspect keeps the
			// sprite's proportions.
			globalFaithSymbol.sprite = globalFaithValues.FeelingSprite((GlobalFaithFeeling)faithEvent.enumNumber);
			globalFaithSymbol.preserveAspect = true;
		}
	}
}
