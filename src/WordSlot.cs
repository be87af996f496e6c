/*
 * A commandment slot that accepts one kind of dragged word button: non-verbs for Condition and
 * Target, verbs for Action. A valid drop hides the dragged object inside the slot and, unless
 * TabletExtension is set, replaces that word in the CommandmentManager. Starting a drag on a
 * filled slot hands the hidden object back to the pointer. Clicking clears the word, either
 * through the manager or, in tablet mode, through TabletItem.SelectWord. UpdateText refreshes the
 * condition sprite, tooltip, unaffected marker and the commandment text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class WordSlot : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler {
    public Type type;
    public CommandmentManager cmdManager;
    public Image image;
    [SerializeField]
    private TabletItem tItem;
    public bool TabletExtension;
    [HideInInspector]
    public GameObject droppedObject;
    public Text text;
    private Tooltip tooltip;
    public Image unaffectedImage;

    /// <summary>
    /// Requires a Button component on the same object. Click listeners run in the order added, so
    /// UpdateText runs before the word is removed or reselected.
    /// </summary>
    private void Start() {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(() => { UpdateText(); });
        if (!TabletExtension)
        {
            button.onClick.AddListener(() => { cmdManager.RemoveWord(type); });
        }
        else
        {
            button.onClick.AddListener(() => { tItem.SelectWord(type, Word.Unassigned, Verb.Unassigned, true); });
            text = CommandmentManager.GetInstance().GetTabletGUI().CommandmentSubtitle;
        }
        if (Options.SymbolSubtitles)
        {
            SetTextVisibility(true);
        }
        else
        {
            SetTextVisibility(false);
        }
        // Only non-tablet Condition slots fetch a tooltip, so the tooltip branch of UpdateText
        // applies only to them. Condition slots must have unaffectedImage assigned.
        if (!TabletExtension && type == Type.Condition) { tooltip = GetComponent<Tooltip>(); }
        if (type == Type.Condition) { unaffectedImage.enabled = false; }
    }

    public enum Type {
        Condition,
        Action,
        Target
    }

    /// <summary>
    /// The three cases differ only in the verb check and in which TryAdd method is called.
    /// </summary>
    public void OnDrop(PointerEventData ped) {
        CmdButton cmdButton = ped.pointerDrag.GetComponent<CmdButton>();
        CmdButtonDrag cmdButtonDrag = ped.pointerDrag.GetComponent<CmdButtonDrag>();
        // Drops from objects without both components are ignored.
        if (cmdButton == null || cmdButtonDrag == null) { return; }
        switch (type) {
            case Type.Condition:
                if (cmdButton.isVerb == false) {
                    if (!TabletExtension)
                    {
                        cmdManager.RemoveWord(type);
                        cmdManager.TryAddCondition(cmdButton.ID);
                    }
                    // A previously held word object is destroyed, unless it is the same object
                    // being dropped back.
                    if (droppedObject != null && droppedObject != ped.pointerDrag) { Destroy(droppedObject); }
                    // The flag is set before calling OnEndDrag directly. The object is hidden
                    // rather than destroyed so that OnBeginDrag can reactivate it later.
                    cmdButtonDrag.hasOnDropRun = true;
                    droppedObject = ped.pointerDrag;
                    droppedObject.SetActive(false);
                    cmdButtonDrag.OnEndDrag(ped);
                    UpdateText();
                }
                break;
            case Type.Action:
                if (cmdButton.isVerb == true) {
                    if (!TabletExtension)
                    {
                        cmdManager.RemoveWord(type);
                        cmdManager.TryAddAction(cmdButton.ID);
                    }
                    if (droppedObject != null && droppedObject != ped.pointerDrag) { Destroy(droppedObject); }
                    cmdButtonDrag.hasOnDropRun = true;
                    droppedObject = ped.pointerDrag;
                    droppedObject.SetActive(false);
                    cmdButtonDrag.OnEndDrag(ped);
                    UpdateText();
                }
                break;
            case Type.Target:
                if (cmdButton.isVerb == false) {
                    if (!TabletExtension)
                    {
                        cmdManager.RemoveWord(type);
                        cmdManager.TryAddTarget(cmdButton.ID);
                    }
                    if (droppedObject != null && droppedObject != ped.pointerDrag) { Destroy(droppedObject); }
                    cmdButtonDrag.hasOnDropRun = true;
                    droppedObject = ped.pointerDrag;
                    droppedObject.SetActive(false);
                    cmdButtonDrag.OnEndDrag(ped);
                    UpdateText();
                }
                break;
        }
    }

    /// <summary>
    /// Works only while the slot holds an object and the manager reports this word type as
    /// assigned; the manager is checked even in tablet mode.
    /// </summary>
    public void OnBeginDrag(PointerEventData ped) {
        if (droppedObject == null) { return; }
        if (cmdManager.IsWordTypeAssigned(type) == false) { return; }
        CmdButtonDrag cmdButtonDrag = droppedObject.GetComponent<CmdButtonDrag>();
        if (cmdButtonDrag == null) { return; }
        if (!TabletExtension)
        {
            cmdManager.RemoveWord(type);
        }
        droppedObject.SetActive(true);
        droppedObject.transform.position = ped.position;
        cmdButtonDrag.hasOnDropRun = false;
        // Replacing pointerDrag makes the EventSystem continue this drag with the word object
        // instead of the slot, and the slot then forgets that object.
        ped.pointerDrag = droppedObject;
        droppedObject = null;
    }

    /// <summary>
    /// Left empty on purpose: the EventSystem only starts drags on objects that implement
    /// IDragHandler, so OnBeginDrag depends on this method existing.
    /// </summary>
    public void OnDrag(PointerEventData ped) {

    }

    /// <summary>
    /// Stores and hides an object without telling the manager, and destroys any object held before.
    /// </summary>
    public void AssignDroppedObject(GameObject obj) {
        if (droppedObject != null) { Destroy(droppedObject); }
        droppedObject = obj;
        droppedObject.SetActive(false);
        UpdateText();
    }

    /// <summary>
    /// Does nothing in tablet mode. With clear set, the condition sprite is left unchanged and the
    /// unaffected marker is hidden.
    /// </summary>
    public void UpdateText(bool clear = false) {
        if (!TabletExtension)
        {
            if (tooltip != null && type == Type.Condition)
            {
                if (cmdManager.IsCommandmentUnaffected(cmdManager.currentCmd))
                {
                    tooltip.text = cmdManager.GetTabletGUI().GetUnaffectedText(cmdManager.currentCmd.foundation.condition);
                }
                else
                {
                    if (!clear && cmdManager.currentCmd.foundation.condition != Word.Unassigned)
                    {
                        image.sprite = cmdManager.GetWordSprite(cmdManager.currentCmd.foundation.condition);
                    }
                    tooltip.text = string.Empty;
                    if (tooltip.showing) { tooltip.tooltip.ClearTooltip(); }
                }
                if (!clear)
                {
                    // The marker shows only when a condition is assigned and the manager reports
                    // the current commandment as unaffected.
                    unaffectedImage.enabled = (cmdManager.currentCmd.foundation.condition != Word.Unassigned && cmdManager.IsCommandmentUnaffected(cmdManager.currentCmd));
                }
                else
                {
                    unaffectedImage.enabled = false;
                }
            }
            // Runs for every non-tablet slot, whatever its type.
            text.text = cmdManager.GetTabletGUI().CreateTextFromCommandment(cmdManager.currentCmd, false);
        }
    }

    /// <summary>
    /// The text field may be unassigned, so it is checked before use.
    /// </summary>
    public void SetTextVisibility(bool isVisible)
    {
        if (text)
        {
            text.gameObject.SetActive(isVisible);
        }
    }
}
