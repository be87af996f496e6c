/*
 * Marks the commandment tablet as open, through a static flag and a tutorial flag, while the
 * object is enabled. Each frame it shows the placeholder text when CommandmentManager has no
 * commandments and hides it once there is at least one.
 */
using UnityEngine;

public class CommandmentTablet : MonoBehaviour
{
    public static bool IsOpen
    {
        get;
        private set;
    }

    [SerializeField] private GameObject noCommandmentTextObject;

    private void OnEnable()
    {
        IsOpen = true;
        TutorialFlags.Set(TutorialFlags.Flag.CmdTabletOpen);
        ToggleNoCommandmentText();
    }

    private void OnDisable()
    {
        IsOpen = false;
        TutorialFlags.Clear(TutorialFlags.Flag.CmdTabletOpen);
        ToggleNoCommandmentText();
    }

    private void Update()
    {
        ToggleNoCommandmentText();
    }

    private void ToggleNoCommandmentText()
    {
        // The activeInHierarchy check avoids calling SetActive when the text is already visible.
        if (CommandmentManager.instance.commandments.Count == 0 
            && !noCommandmentTextObject.activeInHierarchy)
        {
            noCommandmentTextObject.SetActive(true);
        }
        else if (CommandmentManager.instance.commandments.Count > 0)
        {
            noCommandmentTextObject.SetActive(false);
        }
    }
}
