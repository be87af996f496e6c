/*
 * Fills the war page of a city popup on each update. It shows the follower count against the map
 * cap and a single strength label used for both defense and offense. It also shows labels for
 * food, metal and warfare expertise. Every label is made by the popup's percentage-to-label
 * method. Opening and closing the page set and clear a tutorial flag.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Behaviour for the CityPopupPageWar, inheriting from CityPopupPage: overriding setup, update and cleanup methods of CityPopupPage.
/// </summary>
public class CityPopupPageWar : CityPopupPage
{
	#region Vars
	#region Inspector
	[SerializeField] private Text warriorCountText;
	[SerializeField] private Image warriorCooldownMeter;
	[SerializeField] private Text defenseStrengthText;
	[SerializeField] private Text offenseStrengthText;

	[Header("Resources")]
	[SerializeField] private Text foodResourceText;
	[SerializeField] private Text metalResourceText;
	[SerializeField] private Text expertiseResourceText;
	#endregion
	#endregion


	#region Public and overriden
	public override CityPopupPage.CityPopupPageType PageType { get { return CityPopupPage.CityPopupPageType.War; } }
	#endregion

	#region CityPopupPage implementation
	protected override void OnOpenPage()
	{
		TutorialFlags.Set(TutorialFlags.Flag.CityWarShown);
	}

	public override void OnClosePage()
	{
		TutorialFlags.Clear(TutorialFlags.Flag.CityWarShown);
	}

	protected override void UpdatePage()
	{
		// The float cast avoids integer division: 3 followers with a cap of 12 give 0.25 instead
		// of 0.
		float defense = (float)city.followers.Count / Values.map.followerCap;
		warriorCountText.text = city.followers.Count.ToString() + "/" + Values.map.followerCap;
		// The cooldown meter is held empty.
		warriorCooldownMeter.fillAmount = 0f;
		offenseStrengthText.text = defenseStrengthText.text = popup.GetResourceLabelByPercentage(defense);
		foodResourceText.text = popup.GetResourceLabelByPercentage(popup.GetCityResourcePercentage(CityPopup.Resource.Food));
		metalResourceText.text = popup.GetResourceLabelByPercentage(popup.GetCityResourcePercentage(CityPopup.Resource.Metal));
		// The level is divided by 5, so level 2 maps to 0.4 and level 5 to 1.0.
		expertiseResourceText.text = popup.GetResourceLabelByPercentage(popup.currentCity.cProps.expertise.GetLevel(ExpertiseType.Warfare) / 5f);
	}
	#endregion
}
