/*
 * Scales a RectTransform between two inspector scales from the UI-scale option, and keeps a static
 * list of all scalers so one call can rescale them together. Each instance registers in Start and
 * removes itself in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScalerMinMax : MonoBehaviour {
    [SerializeField]
    private Vector3 minScale;
    [SerializeField]
    private Vector3 maxScale;

    private RectTransform rectTransform;
    /// <summary>
    /// Shared by all instances; rebuilt from active scene objects whenever it is null or empty.
    /// </summary>
    private static List<UIScalerMinMax> cachedUIScalers;

    /// <summary>
    /// Needs a RectTransform on this object; the option value is mapped the same way as in
    /// UpdateScaleToAllWrapper.
    /// </summary>
    private void Start() {
        rectTransform = GetComponent<RectTransform>();
        AddScaler(this);
        // Initialise scale to current Options.UIScale
        UpdateScale((Options.UIScale - 0.35f) / 0.4f);
    }

    private void OnDestroy() {
        if (cachedUIScalers != null) {
            cachedUIScalers.Remove(this);
        }
    }

    private static void AddScaler(UIScalerMinMax uiScaler) {
        if (cachedUIScalers == null || cachedUIScalers.Count == 0) {
            cachedUIScalers = new List<UIScalerMinMax>(FindObjectsOfType<UIScalerMinMax>());
        }

        // The rebuild above may already include this instance, so Contains prevents a duplicate
        // entry.
        if (!cachedUIScalers.Contains(uiScaler)) {
            cachedUIScalers.Add(uiScaler);
        }
    }

    public static void UpdateScaleToAll(float scaleValue) {
        if (cachedUIScalers == null || cachedUIScalers.Count == 0) {
            cachedUIScalers = new List<UIScalerMinMax>(FindObjectsOfType<UIScalerMinMax>());
        }

        for (int i = 0; i < cachedUIScalers.Count; i++) {
            cachedUIScalers[i].UpdateScale(scaleValue);
        }
    }

    public void UpdateScale(float scaleValue) {
        // Vector3.Lerp clamps scaleValue to 0..1, so values outside that range give exactly
        // minScale or maxScale.
        rectTransform.localScale = Vector3.Lerp(minScale, maxScale, scaleValue);
    }
    public void UpdateScaleToAllWrapper(float scaleValue) {
        // Maps the raw option range to 0..1. For example, 0.35 gives 0 (minScale), 0.55 gives 0.5,
        // and 0.75 gives 1 (maxScale).
        scaleValue = (scaleValue - 0.35f) / 0.4f;
        UpdateScaleToAll(scaleValue);
    }
}
