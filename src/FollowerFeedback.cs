/*
 * Draws progress indicators above the home tiles of selected followers and keeps a reusable pool
 * of those indicator objects for each display type. EnableFollower gives a follower a bar or icons
 * display, taking a free pooled one or spawning a new one. DisableFollower and ClearFollowers move
 * displays back off screen and return them to their pools. Each LateUpdate projects every active
 * follower's tile to the screen, scales the display by depth and refreshes its value, icon and
 * tooltip through SetValues. The component also holds the mood sprites and keys that FollowerPopup
 * reads, and it opens and closes both popups.
 */
using UnityEngine;
using UnityEngine.Events;
using SmartLocalization;

[AddComponentMenu("Feedback/Follower")]
public class FollowerFeedback : MonoBehaviour {

	/// <summary>
	/// Off-screen parking spot: pooled displays, and those whose follower is not visible, are moved
	/// here rather than hidden.
	/// </summary>
	public static readonly Vector3 INACTIVE_UI_LOCATION = Vector3.left * Screen.width * 10;


	[Tooltip("Uses main camera if left empty")]
	[SerializeField] new private Camera camera;
	[SerializeField] private Map map;
	[Tooltip("Uses self if left empty")]
	[SerializeField] private Transform imageParent;
	[SerializeField] private FeedbackLayer feedbackLayer;
	[SerializeField] private Vector3 offset;
	[SerializeField] private float baseScale = 50f;
	[SerializeField] private int numPreloadUIs = 2;


	/// <summary>
	/// Every spawned display, pooled or in use, mapped to its IProgressDisplay so the update and
	/// release paths can reach it by RectTransform.
	/// </summary>
	private System.Collections.Generic.Dictionary<RectTransform, IProgressDisplay> allProgressDisplays = new System.Collections.Generic.Dictionary<RectTransform, IProgressDisplay>();
	/// <summary>
	/// Free pools per indicator type; only Bar and Icons get queues (in SpawnUI), so Undefined has
	/// no pool.
	/// </summary>
	private System.Collections.Generic.Dictionary<IndicatorType, System.Collections.Generic.Queue<RectTransform>> availableProgressDisplays = new System.Collections.Generic.Dictionary<IndicatorType, System.Collections.Generic.Queue<RectTransform>>(2);
	/// <summary>
	/// Followers currently shown; each follower holds at most one display, since EnableFollower
	/// reuses or replaces an existing entry.
	/// </summary>
	private System.Collections.Generic.Dictionary<Follower, ActiveProgressDisplay> activeFollowers = new System.Collections.Generic.Dictionary<Follower, ActiveProgressDisplay>();

	/// <summary>
	/// A value type, so changing a copy read from activeFollowers leaves the stored entry unchanged
	/// until it is written back.
	/// </summary>
	public struct ActiveProgressDisplay {
		public Resource resource;
		public IndicatorType indicator;
		public RectTransform transform;
		/// <summary>
		/// The exact delegate added to the follower's death callback, kept so DisableFollower can
		/// remove that same instance.
		/// </summary>
		public UnityAction deathAction;

		public ActiveProgressDisplay(Resource r, IndicatorType i, RectTransform t, UnityAction death) {
			resource = r;
			indicator = i;
			transform = t;
			deathAction = death;
		}
	}



	#region Icons
	[Header("Icons")]
	public Sprite moodUnhappyIcon;
	public string moodUnhappyTooltipKey;
	public Sprite moodNeutralIcon;
	public string moodNeutralTooltipKey;
	public Sprite moodHappyIcon;
	public string moodHappyTooltipKey;

	[Space]
	[SerializeField] Sprite ageIcon;
	// Old follower
	[SerializeField] string ageTooltipKeyOld;
	// Adult follower
	[SerializeField] string ageTooltipKeyAdult;
	// Young follower
	[SerializeField] string ageTooltipKeyYoung;

	[Space]
	[SerializeField] Sprite hungerHungryIcon;
	[SerializeField] string hungerHungryTooltipKey;
	[SerializeField] Sprite hungerFullIcon;
	[SerializeField] string hungerFullTooltipKey;
	[SerializeField] Sprite hungerOverfedIcon;
	[SerializeField] string hungerOverfedTooltipKey;

	[Space]
	[SerializeField] Sprite fertilityIcon;
	[SerializeField] string fertilityTooltipKey;

	[Space]
	[SerializeField] Sprite metalIcon;
	[SerializeField] string metalTooltipKey;
	
	[Space]
	[SerializeField] Sprite gemsIcon;
	[SerializeField] string gemsTooltipKey;

	[Space]
	[SerializeField] Sprite goldIcon;
	[SerializeField] string goldTooltipKey;

	[Space]
	[SerializeField] Sprite obsidianIcon;
	[SerializeField] string obsidianTooltipKey;

	#endregion

	#region Bar
	[Space]
	[Header("Overlay")]
	[SerializeField] Sprite overlaySprite;
	[SerializeField] GameObject barPrefab;
	[SerializeField] GameObject iconsPrefab;

	#endregion

	private System.Collections.Generic.List<City> cities;

	[Header("Popup")]
	public FollowerPopup FollowerPopup;
	public SimpleFollowerPopup SimpleFollowerPopup;

	public enum IndicatorType {
		Undefined = 0,
		Icons = 1,
		Bar = 2
	}
	public enum Resource {
		Undefined = 0,
		Mood = 1,
		Age = 2,
		Metal = 3,
		Gems = 4,
		Gold = 5,
		Obsidian = 6,
		Hunger = 7,
		Fertility = 8
	}

	/// <summary>
	/// Resolved before Start spawns anything, because new displays are parented under imageParent
	/// and LateUpdate projects through camera.
	/// </summary>
	private void Awake() {
		if(!camera) {
			camera = Camera.main;
		}
		if(!imageParent) {
			imageParent = transform;
		}
	}

	// Use this for initialization
	private void Start () {
		cities = map.cities;
		SpawnUI();
	}

	/// <summary>
	/// Creates both pools and fills each with numPreloadUIs parked instances, four objects with the
	/// default of 2; GetAvailableUI indexes these pools directly, so this must run first.
	/// </summary>
	private void SpawnUI () {
		availableProgressDisplays.Add(IndicatorType.Bar, new System.Collections.Generic.Queue<RectTransform>(numPreloadUIs));
		availableProgressDisplays.Add(IndicatorType.Icons, new System.Collections.Generic.Queue<RectTransform>(numPreloadUIs));

		for (int i = 0; i < numPreloadUIs; i++) {
			availableProgressDisplays[IndicatorType.Bar].Enqueue(SpawnProgressDisplay(IndicatorType.Bar));
			availableProgressDisplays[IndicatorType.Icons].Enqueue(SpawnProgressDisplay(IndicatorType.Icons));
		}
	}

	private RectTransform SpawnProgressDisplay(IndicatorType it) {
		GameObject prefab = barPrefab;

		if (it == IndicatorType.Icons) {
			prefab = iconsPrefab;
		}

        // Instantiated without keeping world position, so the prefab keeps its local layout under
        // the parent; it is then parked until claimed.
        GameObject g = Instantiate(prefab, imageParent, false);
		RectTransform rt = g.GetComponent<RectTransform>();
		rt.position = INACTIVE_UI_LOCATION;

		IProgressDisplay ipd = g.GetComponentInChildren<IProgressDisplay>();
		// Each instance is recorded once here, so every RectTransform handed out later has an
		// entry for value updates and StopReset.
		allProgressDisplays.Add(rt, ipd);

		return rt;
	}

	private void LateUpdate () {
		foreach(var a in activeFollowers) {
			Vector3 position = a.Key.homeTile.point;
			RectTransform uiPart = a.Value.transform;

			// A hidden follower keeps its entry while its display is parked, so the display comes
			// back once the tile is visible again.
			if(feedbackLayer.IsVisible(camera, position)) {
				Vector3 screenPosition = camera.WorldToScreenPoint(position + offset);
				// Scale falls with depth to mimic perspective: baseScale 50 at a screen z of 25
				// gives 2, at 100 gives 0.5.
				float scale = baseScale / screenPosition.z;
				
				uiPart.position = screenPosition;
				uiPart.localScale = Vector3.one * scale;
				
				SetValues(a.Key, allProgressDisplays[uiPart], a.Value.resource);
				
			} else {
				uiPart.position = INACTIVE_UI_LOCATION;
			}

		}
	}

	/// <summary>
	/// Feeds the display a ratio, an icon and tooltip text taken from the follower's state; an
	/// unlisted resource leaves the display untouched.
	/// </summary>
	private void SetValues(Follower follower, IProgressDisplay display, Resource resource) {
		FollowerValues values = Values.follower;
		Sprite icon = null;

		switch(resource) {
			case Resource.Mood:
				string key = string.Empty;
				// Happy at or above happyHappiness, unhappy at or below unhappyHappiness, neutral
				// between; the icons display gets 0 as its value and the raw key rather than
				// localized text.
				if (follower.happiness >= values.happyHappiness) {
					icon = moodHappyIcon;
					key = moodHappyTooltipKey;
				}
				else if (follower.happiness <= values.unhappyHappiness) {
					icon = moodUnhappyIcon;
					key = moodUnhappyTooltipKey;
				}
				else {
					icon = moodNeutralIcon;
					key = moodNeutralTooltipKey;
				}

				display.Set(0, icon, key);
				break;
			case Resource.Age:
				// Cast to float so the ratio keeps its fraction: age 30 of maxAge 60 gives 0.5.
				// The tooltip is old above retirementAge, adult above adulthoodAge, young
				// otherwise.
				float value = (float) follower.age / (float) follower.maxAge;
				string inputKey = string.Empty;
				if (follower.age > follower.retirementAge) {
					inputKey = ageTooltipKeyOld;
				} else if (follower.age > follower.adulthoodAge) {
					inputKey = ageTooltipKeyAdult;
				} else {
					inputKey = ageTooltipKeyYoung;
				}
				display.Set(value, ageIcon, LocalizationUtility.GetTextValue(inputKey));
				break;
			case Resource.Hunger:
				string key2 = string.Empty;
				// A higher hunger value means hungrier: above starvingLevel shows the hungry icon,
				// above hungerLevel the full icon, otherwise overfed; the bar itself shows stored
				// food against foodMax.
				if (follower.hunger > follower.starvingLevel) {
					icon = hungerHungryIcon;
					key2 = hungerHungryTooltipKey;
				} else if (follower.hunger > follower.hungerLevel) {
					icon = hungerFullIcon;
					key2 = hungerFullTooltipKey;
				} else {
					icon = hungerOverfedIcon;
					key2 = hungerOverfedTooltipKey;
				}

				float amount = follower.food / Values.storage.foodMax;
				display.Set(amount, icon, LocalizationUtility.GetTextValue(key2));
				break;
			case Resource.Fertility:
				float fertile = (follower.fertility / values.fertilityPop);
				display.Set(fertile, fertilityIcon, LocalizationUtility.GetTextValue(fertilityTooltipKey));
				break;
			case Resource.Metal:
				// Metal compares the city's total with metalMax alone, while the next three divide
				// by capacity per follower times follower count.
				float metalVolume = follower.homeCity.cProps.storage.totalMetal / Values.storage.metalMax;
				display.Set(metalVolume, metalIcon, LocalizationUtility.GetTextValue(metalTooltipKey));
				break;
			case Resource.Gems:
				// Example: 6 gems, gemsMax 5 and 3 followers give 6 / 15 = 0.4. These three pass
				// an empty tooltip.
				float gemVolume = follower.homeCity.cProps.storage.totalGems / (Values.storage.gemsMax * follower.homeCity.followers.Count);
				display.Set(gemVolume, gemsIcon, string.Empty);
				break;
			case Resource.Gold:
				float goldVolume = follower.homeCity.cProps.storage.totalGold / (Values.storage.goldMax * follower.homeCity.followers.Count);
				display.Set(goldVolume, goldIcon, string.Empty);
				break;
			case Resource.Obsidian:
				float obsidianVolume = follower.homeCity.cProps.storage.totalObsidian / (Values.storage.obsidianMax * follower.homeCity.followers.Count);
				display.Set(obsidianVolume, obsidianIcon, string.Empty);
				break;
			default:
				// do nothing
				break;
		}
	}

	private RectTransform GetAvailableUI(IndicatorType type) {
		// Reuses a parked instance when one is free, otherwise spawns another, so the pool only
		// grows; released instances return through DisableFollower or ClearFollowers.
		if (availableProgressDisplays[type].Count > 0) {
			return availableProgressDisplays[type].Dequeue();
		}
		return SpawnProgressDisplay(type);
	}

	/// <summary>
	/// Mood is the only icons resource; every other defined resource uses a bar.
	/// </summary>
	private static IndicatorType GetIndicatorTypeForResource(Resource resource) {
		switch(resource) {
			case Resource.Age:
			case Resource.Metal:
			case Resource.Gems:
			case Resource.Gold:
			case Resource.Obsidian:
			case Resource.Hunger:
			case Resource.Fertility:
				return IndicatorType.Bar;
			case Resource.Mood:
				return IndicatorType.Icons;
			case Resource.Undefined:
			default:
				return IndicatorType.Undefined;
		}
    }

    /// <summary>
    /// For a follower already shown, asking for the same resource toggles it off, another resource
    /// of the same type reuses the current display, and a different type releases the old display
    /// and takes a new one. Example: showing Age and then asking for Metal keeps the bar and only
    /// switches the resource; asking for Mood swaps in an icons display. The resource must map to
    /// Bar or Icons.
    /// </summary>
    public void EnableFollower(Follower follower, Resource resource) {
		IndicatorType indicator = GetIndicatorTypeForResource(resource);
		bool add = false;
		// if already active with indicator and resource, toggle off
		if (activeFollowers.ContainsKey(follower)) {
			if (activeFollowers[follower].indicator == indicator && activeFollowers[follower].resource == resource) {
				DisableFollower(follower);
				return;
			}
			// if already active with same indicator, don't request new UI
			else if (activeFollowers[follower].indicator == indicator && activeFollowers[follower].resource != resource) {
				add = true;
			}
			// if already active with a different indicator, disable
			else {
				DisableFollower(follower);
			}
		}

		if (add) {
			// update active indicator and resource
			ActiveProgressDisplay apd = activeFollowers[follower];
			apd.indicator = indicator;
			apd.resource = resource;
            // Written back because apd is a struct copy.
            activeFollowers[follower] = apd;
		} else {
			// The lambda captures this follower, so its death releases this display.
			ActiveProgressDisplay apd = new ActiveProgressDisplay(
				resource,
				indicator,
				GetAvailableUI(indicator),
				() => DisableFollower(follower)
			);

			// if deceased, disable indicator
			follower.deathCallback.AddListener(apd.deathAction);

			// reset progress display
			allProgressDisplays[apd.transform].StopReset();
			activeFollowers.Add(follower, apd);
		}
    }

	public void DisableFollower (Follower follower) {
		if(!activeFollowers.ContainsKey(follower)) {
			return;
		}
		ActiveProgressDisplay apd = activeFollowers[follower];
		// Parks the display, detaches the death listener, resets it and requeues it before
		// removing the entry, so the lookups above still find it.
		apd.transform.position = INACTIVE_UI_LOCATION;
		follower.deathCallback.RemoveListener(apd.deathAction);
		allProgressDisplays[apd.transform].StopReset();
		availableProgressDisplays[apd.indicator].Enqueue(apd.transform);
		activeFollowers.Remove(follower);
	}

    public void ClearFollowers() {
		// Returns every display to its pool; the dictionary is cleared after the loop because
		// removing entries while enumerating would throw.
		foreach(var a in activeFollowers) {
			ActiveProgressDisplay apd = a.Value;
			apd.transform.position = INACTIVE_UI_LOCATION;
			allProgressDisplays[apd.transform].StopReset();
			availableProgressDisplays[apd.indicator].Enqueue(apd.transform);
		}
		activeFollowers.Clear();
	}

	/// <summary>
	/// Forwards to the assigned popup; the follower argument is ignored when closing.
	/// </summary>
	public void OpenFollowerPopup (bool Open, Follower selectedFollower = null) {
		if (Open) {
			this.FollowerPopup.OpenPopup(selectedFollower);
		} else {
			this.FollowerPopup.ClosePopup();
		}
	}
	
	public void OpenSimpleFollowerPopup(bool Open, SimpleFollower selectedSimpleFollower = null) {
		if(Open) {
			this.SimpleFollowerPopup.OpenPopup(selectedSimpleFollower);
		} else {
			this.SimpleFollowerPopup.ClosePopup();
		}
	}
	
}
