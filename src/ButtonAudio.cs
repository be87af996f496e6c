using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach this script to any Button or Toggle to play a sound on click.
/// </summary>
public class ButtonAudio : MonoBehaviour {

    private Toggle toggle;
    private Button button;

    private void Start() {
        // Check for Toggle on GameObject 
        {
            toggle = GetComponent<Toggle>();
            if (toggle) {
                // Fires on every value change, both on and off; with both a Toggle and a Button
                // present, both get listeners.
                toggle.onValueChanged.AddListener(OnToogle);
            }
        }
        
        // Check for Button on GameObject 
        {
            button = GetComponent<Button>();
            if (button) {
                button.onClick.AddListener(OnClick);
            }
        }
        
        // Destroy also triggers OnDestroy, which then has no listeners to remove.
        if (!button && !toggle) {
            Debug.LogErrorFormat("No Button or Toggle component found. Deleting Button Audio in {0}.", gameObject);
            Destroy(this);
        }
    }

    /// <summary>
    /// Removes the listeners added in Start so the Button or Toggle no longer calls into a
    /// destroyed component.
    /// </summary>
    private void OnDestroy() {
        // Destroy Toggle
        if (toggle) {
            toggle.onValueChanged.RemoveListener(OnToogle);
        }

        // Destroy Button
        if (button) {
            button.onClick.RemoveListener(OnClick);
        }
    }
    
    private void OnToogle(bool value) {
        // Silently skips the sound when no SFXPlayer instance exists.
        if (SFXPlayer.Instance != null) {
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.clickLight, 1f);
        }
    }

    private void OnClick() {
        if (SFXPlayer.Instance != null) {
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.clickLight, 1f);
        }
    }

}
