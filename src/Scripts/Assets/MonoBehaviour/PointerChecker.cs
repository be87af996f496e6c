using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

// A lot of code relies on checking whether or not the pointer is over UI.
// Centralizing it here allows it to be changed in one place.
public static class PointerChecker
{
	/// <summary>
	/// These static buffers are reused by every query, so each call overwrites the previous
	/// results.
	/// </summary>
	static List<RaycastResult> hitResults = new List<RaycastResult>(8);
	/// <summary>
	/// eventData binds to the EventSystem that is current when the type initialises. CleanUp
	/// rebinds both buffers to whichever one is current then.
	/// </summary>
	static PointerEventData eventData = new PointerEventData(EventSystem.current);

	public static void CleanUp()
	{
		hitResults = new List<RaycastResult>(8);
		eventData = new PointerEventData(EventSystem.current);
	}

	public static bool IsPointerOverGameobject(GameObject obj)
	{
		eventData.position = Input.mousePosition;
		// RaycastAll clears hitResults before filling it, sorted nearest first.
		EventSystem.current.RaycastAll(eventData, hitResults);

		for (int i = 0; i < hitResults.Count; i++) {
			if (hitResults[i].gameObject == obj) {
				return true;
			}
		}

		return false;
	}

	// this is the slow version
	public static bool IsPointerOverComponent<T>(bool alsoCheckParentHierarchy = false)
	{
		eventData.position = Input.mousePosition;
		EventSystem.current.RaycastAll(eventData, hitResults);

		for (int i = 0; i < hitResults.Count; i++) {
			// check self
			if (hitResults[i].gameObject.GetComponent<T>() != null) {
				return true;
			}
			// check parent (optional)
			if (alsoCheckParentHierarchy) {
				// GetComponentInParent also checks the object itself, so the check above only
				// returns earlier.
				if (hitResults[i].gameObject.GetComponentInParent<T>() != null) {
					return true;
				}
			}
		}

		return false;
	}

	public static T GetComponentFromPointerOver<T>(bool alsoCheckParentHierarchy = false)
	{
		eventData.position = Input.mousePosition;
		EventSystem.current.RaycastAll(eventData, hitResults);

		for (int i = 0; i < hitResults.Count; i++) {
			var component = hitResults[i].gameObject.GetComponent<T>();
			if (component != null) {
				return component;
			}

			// check parent (optional)
			if (alsoCheckParentHierarchy) {
				component = hitResults[i].gameObject.GetComponentInParent<T>();
				if (component != null) {
					return component;
				}
			}
		}

		// Returns null for reference types when nothing under the pointer has T.
		return default(T);
	}
}
