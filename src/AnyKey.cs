using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Simple script to execute an event if the player presses any button or touches the screen.
/// </summary>
public class AnyKey : MonoBehaviour {

    [SerializeField]
    private UnityEvent onPressed;

    private void Update() {
        // True only on the frame a key or mouse button first goes down.
        if (Input.anyKeyDown)
            onPressed.Invoke();
    }
}
