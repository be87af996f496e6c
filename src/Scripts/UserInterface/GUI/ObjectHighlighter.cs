/*
 * Keeps one pulsing frame per highlighted UI object. Each frame is an Image made the last child of
 * its object, so it draws on top of the object's other children, sized to the object plus padding.
 * It ignores raycasts, so clicks still reach what lies under it. The single instance is set in
 * Awake, cleared in OnDestroy and reached through GetInstance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a pulsing frame over UI objects the player should look at.
/// </summary>
public class ObjectHighlighter : MonoBehaviour
{
    private static ObjectHighlighter instance;

    [SerializeField] private Sprite highlightSprite;
    [SerializeField] private Color highlightColor = Color.white;
    [Tooltip("How much bigger than the highlighted object the frame is.")]
    [SerializeField] private Vector2 padding = new Vector2(10f, 10f);
    [Tooltip("Pulses per second.")]
    [SerializeField] private float pulseSpeed = 1f;

    private Dictionary<GameObject, Image> highlights = new Dictionary<GameObject, Image>();

    public static ObjectHighlighter GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        // Alpha runs from 0 to 1. With pulseSpeed 1 it is 1 at 0.25 s and 0 at 0.75 s. It uses
        // unscaled time, so the pulse continues while the time scale is zero.
        float alpha = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * pulseSpeed * 2f * Mathf.PI);
        foreach (var highlight in highlights.Values)
        {
            // A frame destroyed along with its parent still has an entry; skip it.
            if (highlight)
            {
                Color color = highlightColor;
                color.a *= alpha;
                highlight.color = color;
            }
        }
    }

    public void HighlightObject(GameObject p_object, bool on = true)
    {
        Image highlight;
        // An entry whose Image was destroyed counts as not highlighted, so turning it on again
        // builds a new frame and overwrites that entry.
        bool isHighlighted = highlights.TryGetValue(p_object, out highlight) && highlight;

        if (on && !isHighlighted)
        {
            var highlightObject = new GameObject("Highlight", typeof(RectTransform), typeof(Image));
            RectTransform rect = highlightObject.GetComponent<RectTransform>();
            rect.SetParent(p_object.transform, false);
            rect.SetAsLastSibling();
            RectTransform targetRect = p_object.transform as RectTransform;
            // A target without a RectTransform gets a frame of just the padding size.
            rect.sizeDelta = (targetRect != null ? targetRect.rect.size : Vector2.zero) + padding;
            highlight = highlightObject.GetComponent<Image>();
            highlight.sprite = highlightSprite;
            highlight.color = highlightColor;
            highlight.raycastTarget = false;
            highlights[p_object] = highlight;
        }
        else if (!on && highlights.ContainsKey(p_object))
        {
            if (highlight)
            {
                Destroy(highlight.gameObject);
            }
            highlights.Remove(p_object);
        }
    }
}
