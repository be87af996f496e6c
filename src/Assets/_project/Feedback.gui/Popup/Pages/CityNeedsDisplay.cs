using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One bar per need of a city: the red meter is how much the city needs it, the white line how much it has of it.
/// </summary>
public class CityNeedsDisplay : MonoBehaviour
{
	#region Vars
	#region Inspector
	[SerializeField] private NeedDisplay[] needDisplays;
	[SerializeField] private string needNameKeyPrefix = "POPUP_CITYNEEDS_NAME_";
	#endregion

	[Serializable]
	public class NeedDisplay
	{
		public Need need;
		public Text nameText;
		public NeedBar bar;
	}
	#endregion


	#region Public
	public void ResetNeeds()
	{
		foreach (NeedDisplay display in needDisplays)
		{
			display.nameText.text = LocalizationUtility.GetTextValue(needNameKeyPrefix + display.need.ToString().ToUpper());
			display.bar.SetRedMeter(0f);
			display.bar.SetWhiteLine(0f);
		}
	}

	public void SetNeeds(CityNeeds needs)
	{
		foreach (NeedDisplay display in needDisplays)
		{
			NeedValues values = needs.needValues[(int)display.need];
			display.bar.SetRedMeter(values.BaseNeed);
			display.bar.SetWhiteLine(values.Reality);
		}
	}
	#endregion
}
