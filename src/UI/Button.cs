/*
 * Extends the Unity UI button with hover, hover-exit and flash events, which can be set in the
 * inspector or through properties. Pointer enter and exit run the base handling first, so the
 * normal transitions still play, and then raise the matching event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
  public class Button : UnityEngine.UI.Button
  {
    [SerializeField]
    private UnityEvent m_OnHover = new UnityEvent();
    [SerializeField]
    private UnityEvent m_OnHoverExit = new UnityEvent();
    [SerializeField]
    private UnityEvent m_OnFlash = new UnityEvent();

    protected Button()
    {
    }

    protected override void Awake() => base.Awake();

    public UnityEvent onHover
    {
      get => this.m_OnHover;
      set => this.m_OnHover = value;
    }

    public UnityEvent onFlash
    {
      get => this.m_OnFlash;
      set => this.m_OnFlash = value;
    }

    public UnityEvent onHoverExit
    {
      get => this.m_OnHoverExit;
      set => this.m_OnHoverExit = value;
    }

    public void Flash()
    {
      // All three events fire only while the button is active and interactable; Flash is called
      // from other code, and the hover events come from the pointer handlers.
      if (!this.IsActive() || !this.IsInteractable())
        return;
      this.m_OnFlash.Invoke();
    }

    private void Hover()
    {
      if (!this.IsActive() || !this.IsInteractable())
        return;
      this.m_OnHover.Invoke();
    }

    private void HoverExit()
    {
      if (!this.IsActive() || !this.IsInteractable())
        return;
      this.m_OnHoverExit.Invoke();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
      base.OnPointerEnter(eventData);
      this.Hover();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
      base.OnPointerExit(eventData);
      this.HoverExit();
    }
  }
}
