using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A window asking the player a question, answered with yes or no.
/// </summary>
public class Dialog : MonoBehaviour
{
    public delegate void Trigger();

    [SerializeField]
    Text text;

    [SerializeField]
    Button yesButton;

    [SerializeField]
    Button noButton;

    /// <summary>
    /// Shows the dialog with the given text. The dialog closes on either answer, then calls its trigger.
    /// Without a no trigger only the yes button is shown.
    /// </summary>
    public void Show(string text, Trigger yes, Trigger no)
    {
        this.text.text = text;

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() => Answer(yes));

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(() => Answer(no));
        noButton.gameObject.SetActive(no != null);

        gameObject.SetActive(true);
    }

    void Answer(Trigger trigger)
    {
        gameObject.SetActive(false);

        if (trigger != null)
        {
            trigger();
        }
    }
}
