/*
 * Picks index 2, 1 or 0 by comparing the home city's metals per follower with the follower's
 * abundance, then satisfied, level.
 */
using UnityEngine;

[AddComponentMenu("Feedback/FollowerMetal")]
public class FollowerMetalTiers : GameObjectArray {
	protected override void Start() {
		Follower follower = GetComponentInParent<Follower>();
		// Without a parent Follower, no index is set.
		if (follower) {
			if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsAbundanceLevel)
				SetIndex(2);
			else if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsSatisfiedLevel)
				SetIndex(1);
			else
				SetIndex(0);
		}
		base.Start();
	}
}
