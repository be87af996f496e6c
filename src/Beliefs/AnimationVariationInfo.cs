/*
 * Holds an inspector-set animator layer name and trigger name, resolves them once against an
 * Animator into a layer index and trigger hash, and flags whether the layer exists.
 */
using UnityEngine;

[System.Serializable]
public class AnimationVariationInfo
{
    public string layerName;
    public string triggerName;

    [System.NonSerialized]
    public int layerID;
    [System.NonSerialized]
    public int triggerID;
    [System.NonSerialized]
    public bool valid;

    public void Init(Animator p_animator)
    {
        layerID = p_animator.GetLayerIndex(layerName);
        triggerID = Animator.StringToHash(triggerName);

        if (layerID == -1)
        {
            Debug.LogWarningFormat("Invalid. animation layer {0} does not exist.", layerName);
            valid = false;
            return;
        }

        valid = true;
    }
}
