/*
 * Calls the callback last passed to Setup each time the pointer enters; nothing before Setup.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnHoverAction : MonoBehaviour, IPointerEnterHandler {
  Action action;

  public void Setup(Action onHover) {
    action = onHover;
  }

  public void OnPointerEnter(PointerEventData ped) {
    if (action != null) {
      action();
    }
  }
}
