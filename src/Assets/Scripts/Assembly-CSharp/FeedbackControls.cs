/*
 * Turns mouse clicks into a selection of cities, followers, simple followers or generic selectable
 * objects by casting the camera ray under the mouse against a separate layer mask for each kind.
 * Selection state lives in three sets plus the active follower, the active simple follower and
 * firstSelectedCity. The Clear methods keep popups, city highlights and relation lines in step
 * with that state. Each frame Update tries, in order, a non-razed city's main building, a hut's
 * follower, a follower, a selectable object and a simple follower. A click that hits none of them
 * clears everything and closes the right-hand windows. The class also keeps one nameplate per city
 * and parents each city's reactions under it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeedbackControls : MonoBehaviour
{
	[SerializeField] LayerMask cityLayer;
	[SerializeField] LayerMask mainBuildingLayer;
	[SerializeField] LayerMask hutLayer;
	[SerializeField] LayerMask followerLayer;
	[SerializeField] LayerMask selectionLayer;

	[SerializeField] [Tooltip("Uses main camera if left empty")] Camera camera;

	public FollowerFeedback huts;
    public DeathHutFeedback deathHuts;
    [SerializeField] Map map;
    [SerializeField] DiplomacyRelationsDrawer diplomacyRelationsDrawer;
	[SerializeField] CityPopup cityPopup;

    [SerializeField] FaithPopup faithPopup;
    public DrawTradeRelationsLine drawRelationsLine;

    public GameObject relationsManagerPrefab;
    /// <summary>
    /// Set by callers after SelectCity, because SelectCity's default clearing path resets it to
    /// null.
    /// </summary>
    [System.NonSerialized] public City firstSelectedCity;

	HashSet<City> selectedCities = new HashSet<City>();
	HashSet<Follower> selectedFollowers = new HashSet<Follower>();
	HashSet<SimpleFollower> selectedSimpleFollowers = new HashSet<SimpleFollower>();

    /// <summary>
    /// Set when a follower was handled this frame, so the late toggles in Update leave it alone.
    /// </summary>
    bool skipFollowerCheck;
    bool skipSimpleFollowerCheck;
    public GameObject RelationsTriangles;

    bool anythingSelectedYet;

    public City activeCity { get; private set; }
    public bool mouseOnMain { get; private set; }
    public Follower activeFollower { get; private set; }
    public SimpleFollower activeSimpleFollower { get; private set; }

    [Header("City Nameplates")]
    [SerializeField] Transform cityNameplateParent;
    [SerializeField] GameObject cityNameplatePrefab;
    List<CityNameplate> cityNameplates = new List<CityNameplate>();

    void Awake () {
		if (!camera) {
			camera = Camera.main;
		}
    }

    /// <summary>
    /// Builds nameplates for every city on the current map; AddCity skips cities that already have
    /// one.
    /// </summary>
    public void OnDeserialized() {
        foreach (City city in Map.current.cities) {
            AddCity(city);
        }
    }

	GameObject GetGameObjectOverMouse (Ray ray, LayerMask layerMask) {
		RaycastHit hitInfo;
		// Physics.Raycast reports only the nearest hit, so a nearer collider on the same mask
		// hides the one behind it.
		if (Physics.Raycast (ray, out hitInfo, Mathf.Infinity, layerMask)) {
			return hitInfo.transform.gameObject;
		}
		return null;
	}

	T GetObjectOverMouse<T> (Ray ray, LayerMask layerMask) where T : Component {
		RaycastHit hitInfo;
		if (Physics.Raycast (ray, out hitInfo, Mathf.Infinity, layerMask)) {
			// The hit transform is the rigidbody's if the collider has one, and T must sit on that
			// object, otherwise the result is null.
			return hitInfo.transform.GetComponent<T> ();
		}
		return null;
	}

	bool IsMainBuildingOverMouse (Ray ray) {
		return Physics.Raycast (ray, Mathf.Infinity, mainBuildingLayer);
	}

	public void EnableFollowers (City city, FollowerFeedback.Resource resource) {

		for (int i = city.followers.Count, index = 0; index < i; ++index) {
			huts.EnableFollower (city.followers [index], resource);
		}
	}

	public void DisableFollowers (City city) {
		for (int i = city.followers.Count, index = 0; index < i; ++index) {
			huts.DisableFollower(city.followers [index]);
		}
	}

	public void DisableAllFollowers () {
		huts.ClearFollowers();
	}

	void Update () {
		// Drops the active follower when its isActiveFollower flag has been cleared elsewhere.
		if (activeFollower != null && !activeFollower.isActiveFollower) {
			activeFollower = null;
		}
		
		if (activeSimpleFollower != null && !activeSimpleFollower.isActiveSimpleFollower) {
			activeSimpleFollower = null;
		}

		skipFollowerCheck   = false;
		skipSimpleFollowerCheck = false;

		Ray ray = camera.ScreenPointToRay (Input.mousePosition);
		// Set every frame from hover alone, with or without a click.
		activeCity = GetObjectOverMouse<City> (ray, cityLayer);

		bool anythingSelected = false;
		if (activeCity && !activeCity.isRazed) {
			mouseOnMain = IsMainBuildingOverMouse (ray);

			if (mouseOnMain && DragCamera.click) {
				ClearSelection ();
				SelectCity (activeCity);
				anythingSelected = true;

				// Assigned after SelectCity, because its ClearSelection call sets
				// firstSelectedCity to null.
				firstSelectedCity = activeCity;
			}
		}

		if (DragCamera.click && !anythingSelected) {
			// Always false here, so each click starts with nothing selected yet.
			anythingSelectedYet = anythingSelected;
			bool followerHandled = false;
			Hut hut = GetObjectOverMouse<Hut> (ray, hutLayer);
			if (hut && hut.follower) {
				// Add succeeds for a follower not in the set and Remove succeeds for one that is,
				// so this branch runs on every such click and flips the follower's membership.
				if (selectedFollowers.Add (hut.follower) || selectedFollowers.Remove (hut.follower)) {
					// Clicking another follower's hut makes that follower the active one with its
					// popup open. Clicking the active follower's hut clears all follower
					// selections.
					if (activeFollower != hut.follower) {
						if (activeFollower) {
							activeFollower.isActiveFollower = false;
							huts.OpenFollowerPopup (false, activeFollower);
							activeFollower = null;
						}

						activeFollower = hut.follower;
						activeFollower.isActiveFollower = true;
						huts.OpenFollowerPopup (true, activeFollower);
						anythingSelectedYet = true;

                        ClearCitySelections();
                        ClearSimpleFollowerSelections();
					} else {
						ClearFollowerSelections ();
					}

                    SelectPopup.instance.Close();
					followerHandled = true;
				}
			}

			if (!followerHandled) {
				SelectPopup.instance.Close();

				Follower follower = GetObjectOverMouse<Follower> (ray, followerLayer);
				// Passing false keeps the current selection. SelectFollower sets
				// anythingSelectedYet when it activates a new follower, which skips the two steps
				// below.
				SelectFollower (follower, false);
			}

			// Also reached after deselecting a follower through its hut, since that path leaves
			// anythingSelectedYet false.
			if (!anythingSelectedYet) {
				SelectableObject selectable = GetObjectOverMouse<SelectableObject> (ray, selectionLayer);
				if (selectable) {
					ClearSelection ();
					selectable.Select ();
					anythingSelectedYet = true;
				}
			}
			if (!anythingSelectedYet) {
				bool simpleFollowerHandled = false;
				SimpleFollower simpleFollower = GetObjectOverMouse<SimpleFollower> (ray, followerLayer);
				if (simpleFollower && simpleFollower.CanBeSelected) {
					if (selectedSimpleFollowers.Add (simpleFollower) || selectedSimpleFollowers.Remove (simpleFollower)) {
						// Stops the late toggle below from flipping this simple follower back.
						skipSimpleFollowerCheck = true;
						if (activeSimpleFollower != simpleFollower) {
							if (activeSimpleFollower) {
								activeSimpleFollower.isActiveSimpleFollower = false;
								huts.OpenSimpleFollowerPopup (false, activeSimpleFollower);
								activeSimpleFollower = null;
							}
							activeSimpleFollower = simpleFollower;
							activeSimpleFollower.isActiveSimpleFollower = true;
							ClearCitySelections ();
							ClearFollowerSelections ();
							huts.OpenSimpleFollowerPopup (true, activeSimpleFollower);
						} else {
							ClearSimpleFollowerSelections ();
						}

                        SelectPopup.instance.Close();
						simpleFollowerHandled = true;
					}
				}
				// A click that selected nothing clears all selections and hides the diplomacy and
				// faith windows.
				if (!simpleFollowerHandled && DragCamera.click) {
					ClearSelection ();
                    ClearSelectedRightWindows();
				}
			}

		}

		// For a follower that SelectFollower did not handle this frame, the clicked follower's
		// membership flips once more here.
		if (!skipFollowerCheck && DragCamera.click) {
			Follower follower = GetObjectOverMouse<Follower>(ray, followerLayer);
			if (follower && !selectedFollowers.Add (follower)) {
				selectedFollowers.Remove(follower);
			}
		}
		
		if (!skipSimpleFollowerCheck && DragCamera.click) {
			SimpleFollower simpleFollower = GetObjectOverMouse<SimpleFollower>(ray, followerLayer);
			if (simpleFollower && !selectedSimpleFollowers.Add (simpleFollower)) {
				selectedSimpleFollowers.Remove(simpleFollower);
			}
		}

        // A selected city that has been razed is deselected and unhighlighted, and its relation
        // lines are removed.
        if (firstSelectedCity && firstSelectedCity.isRazed)
        {
            selectedCities.Remove(firstSelectedCity);
            firstSelectedCity.HighlightCity(City.HighlightedBy.Selection, false);

            firstSelectedCity = null;

            drawRelationsLine.DisableRelationsLines();
        }
    }

	public void SelectCity (City city, bool clearCurrentSelection = true) {
		if (clearCurrentSelection) {
			ClearSelection ();
		}

		// A null or razed city ends with no firstSelectedCity, and nothing else changes beyond the
		// optional clear.
		if (!city || city.isRazed) {
            firstSelectedCity = null;

            return;
		}
		
		// A city that is already selected keeps its popup and lines unchanged.
		if (CityIsSelected(city))
        {
            return;
        }

		cityPopup.SetAndShowCity (city);
		selectedCities.Add (city);

		drawRelationsLine.DrawRelationsFromCityList(city);
	}

	public bool CityIsSelected(City city)
	{
		return selectedCities.Contains(city);
	}

	public void SelectFollower (Follower follower, bool clearCurrentSelection=true) {
		if (clearCurrentSelection) {
			ClearSelection ();
		}
		if (follower) {
			if (selectedFollowers.Add (follower) || selectedFollowers.Remove (follower)) {
				// The same Add-or-Remove toggle as in Update; the flag keeps Update's later toggle
				// from undoing it.
				skipFollowerCheck = true;
				if (activeFollower != follower) {
					if (activeFollower) {
						activeFollower.isActiveFollower = false;
						huts.OpenFollowerPopup (false, activeFollower);
						activeFollower = null;
					}
					
					activeFollower = follower;
					activeFollower.isActiveFollower = true;
					huts.OpenFollowerPopup (true, activeFollower);
					ClearCitySelections ();
					ClearSimpleFollowerSelections ();
					anythingSelectedYet = true;
				} else {
					ClearFollowerSelections ();
				}
			}
		}
	}

	public void ClearSelection () {
		ClearFollowerSelections ();
		ClearSimpleFollowerSelections ();
		ClearCitySelections ();

        SelectPopup.instance.Close();
    }

    public void ClearSelectedRightWindows()
    {
        diplomacyRelationsDrawer.ShowDiplomacy(false);
        faithPopup.gameObject.SetActive(false);
    }

	public void ClearCitySelections () {
		// Unhighlights every selected city before the set is emptied, then hides the popup and
		// relation lines.
		foreach (City previouslySelectedCity in selectedCities) {
			previouslySelectedCity.HighlightCity (City.HighlightedBy.Selection, false);
		}
		selectedCities.Clear ();
		cityPopup.Hide ();

        drawRelationsLine.DisableRelationsLines();

        firstSelectedCity = null;
    }

	public void ClearFollowerSelections () {
		if (activeFollower) {
			activeFollower.isActiveFollower = false;
		}
		huts.OpenFollowerPopup (false, activeFollower);
		activeFollower = null;
		selectedFollowers.Clear ();
	}

	public void ClearSimpleFollowerSelections () {
		if (activeSimpleFollower) {
			activeSimpleFollower.isActiveSimpleFollower = false;
		}
		huts.OpenSimpleFollowerPopup (false, activeSimpleFollower);
		activeSimpleFollower = null;
		selectedSimpleFollowers.Clear ();
	}

    public void AddCity(City city) {
        // Ensure we don't add the nameplate more than once
        foreach (CityNameplate nameplate in cityNameplates) {
            if (nameplate.city == city) {
                Debug.LogWarning("Attempting to add a city nameplate that already exists");
                return;
            }
        }

        // The city's reactions are parented under the new nameplate, so they follow it on screen.
        CityNameplate nameplate2 = PrefabHelper.Spawn<CityNameplate>(cityNameplatePrefab, cityNameplateParent);
        nameplate2.SetCity(city, true);
        cityNameplates.Add(nameplate2);
        city.cityReactions.SetReactionsParent(nameplate2.transform);
    }

    public void RemoveCity(City city) {
        for (int i = 0; i < cityNameplates.Count; i++) {
            if (cityNameplates[i].city == city) {
                // The i-- rechecks the element that shifts into slot i, so every nameplate for the
                // city is removed.
                cityNameplates.RemoveAt(i--);
            }
        }
    }
}
