using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A panel that the Back key (Escape) closes. The panel tells it when it opens and closes;
/// EscapeMenuControls closes the panel opened last through onEscape.
/// </summary>
public class EscapeMenuItem : MonoBehaviour
{
  public UnityEvent onEscape = new UnityEvent();

  public void SetState(bool open) => EscapeMenuControls.SetItemState(this, open);

  /// <summary>
  /// Destroying the panel also reports it closed, so Escape does not target a destroyed item.
  /// </summary>
  private void OnDestroy() => EscapeMenuControls.SetItemState(this, false);
}
