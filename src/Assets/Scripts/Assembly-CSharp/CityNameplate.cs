using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Feedback/CityNameplate")]
public class CityNameplate : MonoBehaviour
{
	[Tooltip("Uses main camera if left empty")]
	[SerializeField] Camera camera;
	[SerializeField] Text nameText;
	[SerializeField] Image citySymbol;
	[SerializeField] Vector3 offset;

	public City city { get; private set; }

	void Awake () {
		if (camera == null) {
			camera = Camera.main;
		}
	}

	/// <summary>
	/// Shows the name and symbol of the city, above it. snapToCity places the plate over the city at once instead of at the end of the frame.
	/// </summary>
	public void SetCity (City city, bool snapToCity) {
		this.city = city;
		city.OnCityNameChanged += SetName;
		SetName(city.CityName);
		citySymbol.sprite = city.citySymbolSprite;

		if (snapToCity) {
			FollowCity();
		}
	}

	void LateUpdate () {
		// The city was removed from the map: FeedbackControls only forgets the plate.
		if (city == null) {
			Destroy(gameObject);
			return;
		}

		FollowCity();
	}

	void OnDestroy () {
		if (city != null) {
			city.OnCityNameChanged -= SetName;
		}
	}

	void FollowCity () {
		transform.position = camera.WorldToScreenPoint(city.transform.position + offset);
	}

	void SetName (string name) {
		nameText.text = name;
	}
}
