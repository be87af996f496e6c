using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// The popup of the selected city: its name (which the player can rename), its symbol and one page at a time (needs, war).
/// </summary>
public class CityPopup : MonoBehaviour
{
	#region Vars
	#region Inspector
	[SerializeField] private FilteredInputField nameField;
	[SerializeField] private Image citySymbolImage;
	[SerializeField] private CityPopupPage[] pages;
	[SerializeField] private CityPopupPage.CityPopupPageType startPage = CityPopupPage.CityPopupPageType.Needs;
	[SerializeField] private RightWindows rightWindows;

	[Header("Resource labels")]
	[SerializeField] private string resourceLowKey = "POPUP_CITY_RESOURCE_LOW";
	[SerializeField] private string resourceMediumKey = "POPUP_CITY_RESOURCE_MEDIUM";
	[SerializeField] private string resourceHighKey = "POPUP_CITY_RESOURCE_HIGH";
	#endregion

	public enum Resource
	{
		Food,
		Metal
	}

	private CityPopupPage currentPage;
	private CityPopupPage.CityPopupPageType currentPageType;
	#endregion


	#region Public and overriden
	public City currentCity { get; private set; }
	#endregion

	#region Unity
	private void Awake()
	{
		currentPageType = startPage;
		nameField.OnTextSubmitted += RenameCity;
		nameField.OnSubmittingError += OnRenameCityError;
		nameField.OnTypingStarted += RenameCityStarted;
	}

	private void OnDestroy()
	{
		nameField.OnTextSubmitted -= RenameCity;
		nameField.OnSubmittingError -= OnRenameCityError;
		nameField.OnTypingStarted -= RenameCityStarted;
	}

	private void Update()
	{
		if (currentCity != null && currentCity.isRazed)
		{
			Hide();
		}
	}
	#endregion

	#region Public
	/// <summary>
	/// Shows the popup for the given city, on the page that was shown last.
	/// </summary>
	public void SetAndShowCity(City city)
	{
		currentCity = city;
		gameObject.SetActive(true);

		city.HighlightCity(City.HighlightedBy.Selection);

		nameField.DefaultText = Maybe.Just<string>(city.CityName);
		nameField.Text = city.CityName;
		citySymbolImage.sprite = city.citySymbolSprite;

		OpenPage(currentPageType);

		rightWindows.OnRightWindowOpened();
	}

	public void Hide()
	{
		if (currentPage != null)
		{
			currentPage.Close();
			currentPage = null;
		}

		currentCity = null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the page of the given type (the page tabs call this).
	/// </summary>
	public void OpenPage(CityPopupPage.CityPopupPageType pageType)
	{
		currentPageType = pageType;

		foreach (CityPopupPage page in pages)
		{
			if (page.PageType != pageType)
			{
				page.Close();
			}
		}

		foreach (CityPopupPage page in pages)
		{
			if (page.PageType == pageType)
			{
				currentPage = page;
				page.Open(this, currentCity);
			}
		}
	}

	/// <summary>
	/// How full the city's stores of a resource are, from 0 (empty) to 1 (each follower holds the maximum).
	/// </summary>
	public float GetCityResourcePercentage(Resource resource)
	{
		CityStorage storage = currentCity.cProps.storage;
		switch (resource)
		{
			case Resource.Food:
				return Mathf.Clamp01(storage.GetTotalFood() / (Values.storage.foodMax * currentCity.followers.Count));
			case Resource.Metal:
				return Mathf.Clamp01(storage.GetMetalsPerFollower() / Values.storage.metalMax);
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Low, medium or high, by thirds of the given 0..1 value.
	/// </summary>
	public string GetResourceLabelByPercentage(float percentage)
	{
		if (percentage < 1f / 3f)
			return LocalizationUtility.GetTextValue(resourceLowKey);
		if (percentage < 2f / 3f)
			return LocalizationUtility.GetTextValue(resourceMediumKey);
		return LocalizationUtility.GetTextValue(resourceHighKey);
	}
	#endregion

	#region Rename city
	private void RenameCityStarted()
	{
		AudioClip clip = GlobalSFXStore.StoreUI.renameSelected;
		if (clip != null) { SFXPlayer.Instance.PlayOneShot(clip, 1f); }
	}

	private void RenameCity(string name)
	{
		currentCity.CityName = name;
		nameField.Text = currentCity.CityName;
		AudioClip clip = GlobalSFXStore.StoreUI.renameOK;
		if (clip != null) { SFXPlayer.Instance.PlayOneShot(clip, 1f); }
	}

	private void OnRenameCityError(string message)
	{
		AudioClip clip = GlobalSFXStore.StoreUI.renameError;
		if (clip != null) { SFXPlayer.Instance.PlayOneShot(clip, 1f); }
	}
	#endregion
}
