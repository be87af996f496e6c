using UnityEngine;

/// <summary>
/// Attach to UI buttons to play following audio files on hover or click,
/// the default callback doesn't exist for a UI element, but it's possible to
/// listen to the on-screen click event from the component.
/// </summary>
public class GUISoundListener : MonoBehaviour {

    /// <summary>
    /// Public so UI events can bind to these methods by name; renaming breaks those bindings.
    /// </summary>
    public void click() {
        // Unlike ButtonAudio, these calls have no null check and need SFXPlayer.Instance to exist.
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.mainMenuButtonClick, 1f);
    }

    public void trigger(){
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.disable, 1f);
    }

    public void hover() {
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.mainMenuHover, 1f);
    }
}
