/*
 * Controls a relations panel that starts hidden and exposes its visibility through isActive. The
 * panel can also be scaled and moved to a screen point.
 */
using UnityEngine;

public class RelationsManager : MonoBehaviour
{
    [SerializeField] GameObject panel;
    [SerializeField] UnityEngine.UI.Image knob;
    [SerializeField] UnityEngine.UI.Image lnob;
    [SerializeField] UnityEngine.UI.Image hnob;
    [SerializeField] UnityEngine.UI.Image inob;
    [SerializeField] UnityEngine.UI.Image tnob;

    City activeCity;
    City otherCity;

    public bool shouldShow;
    [System.NonSerialized]
    public bool hasBeenActivated;
    
    public bool isActive
    {
        get
        {
            // activeInHierarchy is false whenever a parent is inactive, even if the panel itself
            // was set active.
            return panel.activeInHierarchy;
        }
        set
        {
            panel.SetActive(value);
        }
    }

    void Awake()
    {
        panel.SetActive(false);
    }

    void Start()
    {
        panel.SetActive(false);
        shouldShow = false;
        hasBeenActivated = false;
    }

    public void ClearMe()
    {
        panel.SetActive(false);
        shouldShow = false;
    }

    public void ScalePanel(float scale, Vector3 screenPoint)
    {
        // A scale of 1 gives 0.8 on x and y, and z stays 1. The whole object moves to screenPoint,
        // not just the panel.
        panel.transform.localScale = new Vector3(scale * .8f, scale * .8f, 1f);
        this.transform.position = screenPoint;
    }
}
