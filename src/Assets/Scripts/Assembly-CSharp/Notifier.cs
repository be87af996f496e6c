/*
 * Keeps a saved count of notifications and shows the badge only while the count is above zero,
 * with the count as its text. The setter, Start and loading all refresh the display.
 */
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The badge on a tablet button that counts what happened while the tablet was closed.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Notifier : MonoBehaviour
{
    [SerializeField] private GameObject badge;
    [SerializeField] private Text countText;

    [ProtoMember(1)]
    private int notifications;

    public int Notifications
    {
        get { return notifications; }
        set
        {
            notifications = value;
            UpdateVisual();
        }
    }

    private void Start()
    {
        UpdateVisual();
    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        // Loading sets the field directly, not through the setter, so the display is refreshed
        // here.
        UpdateVisual();
    }

    public void UpdateVisual()
    {
        // Unassigned or destroyed references test false and are skipped.
        if (badge)
        {
            badge.SetActive(notifications > 0);
        }
        if (countText)
        {
            countText.text = notifications.ToString();
        }
    }
}
