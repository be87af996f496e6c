/*
 * Shows either a standard or an expertise object, depending on whether the follower's city has any
 * level in one expertise type. Awake finds the parent FollowerAnimation and its city, and removes
 * this component if there is no parent. While enabled, it listens to the city's requirement-met
 * event and refreshes only for events of its own expertise type. It also refreshes once on every
 * enable.
 */
using UnityEngine;

public class FollowerExpertiseObjectSwitcher : MonoBehaviour {
    [SerializeField]
    GameObject standardObject;

    [SerializeField]
    GameObject expertiseObject;

    CityProperties city;

    [SerializeField]
    ExpertiseType associatedExpertise = ExpertiseType.None;

    private void Awake() {
        FollowerAnimation parent = GetComponentInParent<FollowerAnimation>();
        if (!parent) {
            Debug.LogWarning(this + " destroyed because of no FollowerAnimation in parent object");
            Destroy(this);
            return;
        }

        this.city = FindCity(parent);
    }

    private static CityProperties FindCity(FollowerAnimation animation) {
        var follower = animation.FindFollower();
        if (follower) {
            return follower.homeCity.cProps;
        }

        var simpleFollower = animation.FindSimpleFollower();
        if (simpleFollower) {
            return simpleFollower.GetCity().cProps;
        }

        // Returning null here makes every city use skip and the level count as 0, so the standard
        // object shows.
        return null;
    }

    private void OnEnable() {
        if (city) {
            city.expertise.onRequirementMet.AddListener(UpdateObjects);
        }
        UpdateObjects(associatedExpertise);
    }

    private void OnDisable() {
        if (city) {
            city.expertise.onRequirementMet.RemoveListener(UpdateObjects);
        }
    }

    void UpdateObjects(ExpertiseType type) {
        if(associatedExpertise == type) {
            var expertise = CurrentExpertise() > 0;
            if (standardObject != null) {
                standardObject.SetActive(!expertise);
            }
            if (expertiseObject != null) {
                expertiseObject.SetActive(expertise);
            }
        }        
    }

    int CurrentExpertise() {
        if(city) {
            return city.expertise.GetLevel(associatedExpertise);
        }

        return 0;
    }
}
