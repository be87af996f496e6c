using UnityEngine;


/// <summary>
/// A page of the CityPopup: opened for the popup's city, updated every frame while shown, closed when the popup hides or switches page.
/// </summary>
public abstract class CityPopupPage : MonoBehaviour
{
	#region Vars
	public enum CityPopupPageType
	{
		Needs,
		War
	}

	protected City city;
	protected CityPopup popup;
	#endregion


	#region Public and overriden
	public abstract CityPopupPageType PageType { get; }

	/// <summary>
	/// Called by the CityPopup when this page is shown for a city.
	/// </summary>
	public void Open(CityPopup p_popup, City p_city)
	{
		popup = p_popup;
		city = p_city;
		gameObject.SetActive(true);
		OnOpenPage();
		UpdatePage();
	}

	/// <summary>
	/// Called by the CityPopup when this page is hidden.
	/// </summary>
	public void Close()
	{
		if (gameObject.activeSelf)
		{
			OnClosePage();
			gameObject.SetActive(false);
		}
	}
	#endregion

	#region Unity
	private void Update()
	{
		UpdatePage();
	}
	#endregion

	#region CityPopupPage implementation
	protected abstract void OnOpenPage();
	public abstract void OnClosePage();
	protected abstract void UpdatePage();
	#endregion
}
