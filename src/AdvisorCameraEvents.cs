/*
 * Tracks whether a camera transition is running; other advisor code polls IsTransitioning.
 */
using UnityEngine;

public class AdvisorCameraEvents : MonoBehaviour {
	public bool IsTransitioning { get; private set; }

	void OnTransitionDone() {
		IsTransitioning = false;
	}

	void OnTransitioning() {
		IsTransitioning = true;
	}

}
