/*
 * Lets any scene object broadcast pause and unpause to static subscribers, so every instance fires
 * the same callbacks.
 */
using UnityEngine;

public class PauseEvent : MonoBehaviour
{
    public delegate void PauseDelegate();
    public static PauseDelegate OnPause;
    public static PauseDelegate OnUnpause;

    public void RunOnPause()
    {
        // Invoking a delegate with no subscribers would throw, hence the null check.
        if (OnPause != null)
        {
            OnPause();
        }
    }

    public void RunOnUnpause()
    {
        if (OnUnpause != null)
        {
            OnUnpause();
        }
    }
}
