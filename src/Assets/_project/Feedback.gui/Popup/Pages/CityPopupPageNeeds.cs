/*
 * Fills the needs page of a city popup. Each update pushes the city's needs into a needs display.
 * On a timer running on unscaled time, it refreshes a row of craving icons with the needs craved
 * most. Opening the page resets the timer and the display and sets a tutorial flag, which closing
 * clears.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Behaviour for the CityPopupPageNeeds, inheriting from CityPopupPage: overriding setup, update and cleanup methods of CityPopupPage.
/// </summary>
public class CityPopupPageNeeds : CityPopupPage
{
	#region Vars
	#region Inspector
	[SerializeField] private CityNeedsDisplay needsDisplay;
	[SerializeField] private float cravingUpdateInterval;
	[SerializeField] private CravingDisplay[] cravingDisplays;
	[Space(10)]
	[SerializeField] private Sprite[] needSprites;
	[SerializeField] private Color[] needColors;
	#endregion

	[Serializable]
	public class CravingDisplay
	{
		public Image image;
		public LocalizedTooltip tooltip;
	}

	private Timer cravingTimer = new Timer();
	private int cravingCount;
	#endregion


	#region Public and overriden
	public override CityPopupPage.CityPopupPageType PageType { get { return CityPopupPage.CityPopupPageType.Needs; } }
	#endregion

	#region CityPopupPage implementation
	protected override void OnOpenPage()
	{
		cravingTimer.delay = cravingUpdateInterval;
		cravingTimer.Reset();

		// Caps how many top cravings are taken, so indexing into cravingDisplays stays in range.
		cravingCount = cravingDisplays.Length;

		needsDisplay.ResetNeeds();

		TutorialFlags.Set(TutorialFlags.Flag.CityNeedsShown);
	}

	public override void OnClosePage()
	{
		TutorialFlags.Clear(TutorialFlags.Flag.CityNeedsShown);
	}

	protected override void UpdatePage()
	{
		needsDisplay.SetNeeds(city.needs);

		// Unscaled time keeps the refresh ticking even when Time.timeScale is 0.
		if (cravingTimer.AddTime(Time.unscaledDeltaTime))
		{
			UpdateCravingDisplays();
		}
	}
	#endregion

	private void UpdateCravingDisplays()
	{
		// Highest Craving comes first; OrderByDescending is stable, so ties keep their needValues
		// order.
		var topCravings = city.needs.needValues
			.OrderByDescending(val => val.Craving)
			.Take(cravingCount);

		int i = 0;
		foreach (var val in topCravings)
		{
			var cd = cravingDisplays[i];

			// The need's enum value indexes both needSprites and needColors, so both arrays must
			// follow the enum order.
			int needIndex = (int)val.need;
			cd.image.sprite = needSprites[needIndex];
			cd.image.color = needColors[needIndex];
			// The key is built from the upper-cased enum name; a member named Food would give
			// POPUP_CITYNEEDS_TEXT_FOOD. Displays beyond the number of needs keep their previous
			// contents.
			cd.tooltip.SetKey("POPUP_CITYNEEDS_TEXT_" + val.need.ToString().ToUpper());

			i++;
		}
	}
}
