/*
 * Draws a screen-space icon over each city death hut that has been switched on through
 * EnableDeathHut or ToggleDeathHut. Icons are children of imageParent, built on demand by GetImage
 * and reused by position. UpdateFeedback and LateUpdate both walk the cities and then each city's
 * huts in the same order, so child N stands for the same hut in both passes. UpdateFeedback sets
 * sprites and fills the hovered icon's tooltip. LateUpdate then shows, hides, places and scales
 * each icon, and hides every icon of a city the feedback layer rejects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Feedback/DeathHut")]
public class DeathHutFeedback : MonoBehaviour
{
	[Tooltip("Uses main camera if left empty")]
	[SerializeField] Camera camera;

	[SerializeField] Map map;
	[Tooltip("Uses self if left empty")]
	[SerializeField] Transform imageParent;
	[SerializeField] FeedbackLayer feedbackLayer;
	/// <summary>
	/// Added to the hut's tile point before projecting, so it shifts the icon in world units rather
	/// than pixels.
	/// </summary>
	[SerializeField] Vector3 offset;
	[Header("Sprites")]
	[SerializeField] Vector2 iconSize = new Vector2(73, 73);
	[SerializeField] Sprite backgroundSprite;
	[SerializeField] Sprite causeOfDeathSprite;
	/// <summary>
	/// Divided by the icon's camera depth in LateUpdate, so icons shrink as they get farther away.
	/// </summary>
	[SerializeField] float baseScale = 50;

	[Header("Tooltips")]
	[SerializeField] TooltipGraphic defaultTooltip;
	[SerializeField] Tooltip.PositionRef tooltipPosition;
	[SerializeField] string oldKey;
	[SerializeField] string nofoodKey;
	[SerializeField] string drowningKey;
	[SerializeField] string floodKey;
	[SerializeField] string notallowedtoeatKey;
	[SerializeField] string cannibalizedKey;
	[SerializeField] string cantgoKey;
	[SerializeField] string killedByLionKey;
	[SerializeField] string killedByHyenaKey;
	[SerializeField] string killedByHippoKey;
	[SerializeField] string killedByFollowerKey;
	[SerializeField] string unassignedKey;

	List<City> cities;

	/// <summary>
	/// Membership alone decides whether a hut's icon is shown, and a hut added twice is stored
	/// once.
	/// </summary>
	HashSet<DeathHut> activeDeathHuts = new HashSet<DeathHut>();

	public void EnableDeathHut (DeathHut deathHut) {
		activeDeathHuts.Add(deathHut);
	}

	public void DisableDeathHut (DeathHut deathHut) {
		activeDeathHuts.Remove(deathHut);
	}

	public void ToggleDeathHut (DeathHut deathHut) {
		// Remove returns false when the hut was absent, so one call adds an absent hut and removes
		// a present one.
		if (!activeDeathHuts.Remove(deathHut)) {
			activeDeathHuts.Add(deathHut);
		}
	}

	public void ClearDeathHut () {
		activeDeathHuts.Clear();
	}

	void Awake () {
		if (camera == null) {
			camera = Camera.main;
		}

		if (imageParent == null) {
			imageParent = transform;
		}
	}

	void Start () {
		cities = map.cities;
	}

	void UpdateFeedback () {
		int index = 0;
		bool tooltipUpdated = false;
		// The outer loop also stops once a hovered tooltip has been filled.
		for (int i = 0, count = cities.Count; i < count && !tooltipUpdated; ++i) {
			City city = cities[i];
			List<DeathHut> cityDeathHuts = city.deathHuts;
			for (int j = 0, jCount = cityDeathHuts.Count; j < jCount; ++j) {
				DeathHut deathHut = cityDeathHuts[j];

				// Post-increment gives each hut the next child slot, so index ends as the number
				// of slots used.
				Image image = GetImage(index++);
				image.sprite = causeOfDeathSprite;

				// The Tooltip sits on the background object that GetImage makes as the parent of
				// the symbol image.
				Tooltip tooltip = image.rectTransform.parent.GetComponent<Tooltip>();
				tooltip.tooltip = defaultTooltip;
				if (tooltip.showing) {
					// The key is the cause enum name in upper case with a DEATHCAUSE_ prefix.
					tooltip.text = LocalizationUtility.GetTextValue("DEATHCAUSE_" +  deathHut.causeOfDeath.ToString().ToUpper());
					tooltipUpdated = true;
					// Leaving here skips the remaining huts and, through tooltipUpdated, the
					// remaining cities.
					break;
				}
			}
		}

		// Children from index on are switched off. After an early stop this also covers icons of
		// later huts, which LateUpdate then switches on or off by activeDeathHuts.
		for (int k = imageParent.childCount, i = index; i < k; ++i) {
			imageParent.GetChild(i).gameObject.SetActive(false);
		}
	}

	void LateUpdate () {

		UpdateFeedback ();

		int cityCount = cities.Count;
		int childImageCount = imageParent.childCount;
		int childIndex = 0;

		for (int i = 0; i < cityCount && childIndex < childImageCount; ++i) {
			City city = cities[i];
			// A city that is out of range or behind the camera still advances childIndex by its
			// hut count, so later cities' huts stay on their own children.
			if (!feedbackLayer.IsVisible(camera, city.transform)) {

				for (int j = city.deathHuts.Count, jCount = 0; jCount < j && childIndex < childImageCount; jCount++, childIndex++) {
					imageParent.GetChild(childIndex).gameObject.SetActive(false);
				}
				continue;
			}

			List<DeathHut> cityDeathHuts = city.deathHuts;
			for (int j = cityDeathHuts.Count, jCount = 0; jCount < j && childIndex < childImageCount; jCount++, childIndex++) {
				DeathHut deathHut = cityDeathHuts[jCount];

				Transform imageTransform = imageParent.GetChild(childIndex);
				imageTransform.gameObject.SetActive(activeDeathHuts.Contains(deathHut));

				// WorldToScreenPoint gives pixel x and y, plus z as the distance in world units in
				// front of the camera.
				Vector3 viewportPoint = camera.WorldToScreenPoint(deathHut.tile.point + offset);
				// For example, baseScale 50 at depth 100 gives scale 0.5, and at depth 25 it gives
				// 2.
				float scale = baseScale / viewportPoint.z;

				imageTransform.transform.position = viewportPoint;
				imageTransform.transform.localScale = new Vector3(scale, scale, 1f);
			}
		}
	}

	Image GetImage (int index) {
		Image image;
		if (index >= imageParent.childCount) {
			// Builds children until one exists at index. Callers ask for indexes in sequence, so
			// this usually adds one.
			do {
				int layer = imageParent.gameObject.layer;
				GameObject go = new GameObject("Image", typeof(RectTransform), typeof(Image), typeof(Tooltip));
				go.layer = layer;

				RectTransform rect = go.GetComponent<RectTransform>();
				// Passing false keeps the new rect's local values, so it lays out in the parent's
				// UI space.
				rect.SetParent(imageParent, false);
				rect.sizeDelta = iconSize;

				Image img = go.GetComponent<Image>();
				img.sprite = backgroundSprite;

				Tooltip tooltip = go.GetComponent<Tooltip>();
				tooltip.tooltip = defaultTooltip;
				tooltip.positionRef = tooltipPosition;
				tooltip.text = " ";

				GameObject iconGo = new GameObject ("Symbol", typeof(RectTransform), typeof(Image));
				iconGo.layer = layer;
				RectTransform iconRect = iconGo.GetComponent<RectTransform> ();
				iconRect.SetParent (rect, false);
				iconRect.sizeDelta = iconSize;

				image = iconGo.GetComponent<Image> ();
			} while (index >= imageParent.childCount);
		} else {
			// An existing child's first child is the Symbol image that the branch above made on an
			// earlier call.
			image = imageParent.GetChild (index).GetChild(0).GetComponent<Image>();
		}

		return image;
	}
}
