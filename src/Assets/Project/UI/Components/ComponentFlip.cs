/*
 * Enables componentOn and disables componentOff for true, and the reverse for false, applying
 * initial in Start; Switch is ignored while this behaviour is inactive.
 */
using UnityEngine;

public class ComponentFlip : MonoBehaviour {

    [SerializeField] private bool initial;
    [SerializeField] private Behaviour componentOff;
    [SerializeField] private Behaviour componentOn;
	
    private void Start() {
        Switch(initial);
    }

    public void Switch(bool on) {
        if (isActiveAndEnabled) {
            componentOff.enabled = !on;
            componentOn.enabled = on;
        }
    }
}
