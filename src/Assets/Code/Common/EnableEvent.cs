/*
 * Forwards this component's enable and disable callbacks to two inspector-assigned UnityEvents.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnableEvent : MonoBehaviour
{
    public UnityEvent onEnable;
    public UnityEvent onDisable;

    private void OnEnable() => onEnable.Invoke();
    private void OnDisable() => onDisable.Invoke();
}
