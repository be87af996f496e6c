/*
 * Keeps a static handle to itself and writes each city's follower count into Text labels tagged
 * "CityUI". Until labels are found, Update scans for tagged objects every frame.
 * MatchCitiesAndTexts later updates every label whose parent hierarchy holds the given City.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityUIController : MonoBehaviour
{
    //spawn these as childs of the cities
    public List<Text> followerNumberTexts;

    public List<CityFollowerText> followerTexts;

    public City selectedCity;

    public static CityUIController instance { get; private set; }

    void Awake() {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    private void Update()
    {
        // An empty list triggers a new scan every frame. Once at least one label has been found,
        // it stops scanning, so labels created later are never picked up.
        if (followerNumberTexts.Count == 0)
        {
            FindCityText();
        }
    }

    void FindCityText()
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("CityUI");

        for (int i = 0; i < objects.Length; i++)
        {
            // Each tagged object is expected to carry a Text component.
            Text text = objects[i].GetComponent<Text>();
            followerNumberTexts.Add(text);
        }
    }
    
    /// <summary>
    /// Compares each label's nearest City in its parents with the one passed, so labels must be
    /// spawned under their city's hierarchy.
    /// </summary>
    public void MatchCitiesAndTexts(City city)
    {
        for (int i = 0; i < followerNumberTexts.Count; ++i)
        {
            if (followerNumberTexts[i].GetComponentInParent<City>() == city)
                followerNumberTexts[i].text = city.followers.Count.ToString();
        }
    }

}

public class CityFollowerText
{
	Text textObject;
    City thisCity;
}
