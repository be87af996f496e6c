/*
 * Progress indicator set from a float, optionally with a sprite and text, and cleared by
 * StopReset.
 */
using UnityEngine;

public interface IProgressDisplay
{
    void Set(float f);
    void Set(float f, Sprite sprite, string p_text = "");
    void StopReset ();
}
