/*
 * Builds a grid of verb buttons at runtime from the serialized verbs array, plus one shared,
 * hidden shadow object that every CmdButton receives. Each button sits inside a slot object that
 * shows the undiscovered-slot sprite. Creation is guarded by hasCreatedVerbs, so whichever of
 * Awake, EnableVerb or GetGameObjectByVerb runs first builds the objects, and only once.
 * LoadDictionary then maps each verb to its button, and EnableVerb uses that map to show, hide or
 * lock a verb according to mode.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class VerbArray : MonoBehaviour
{
    /// <summary>
    /// The verb and localization key come from the inspector; obj and parentObj are filled at
    /// runtime and are not serialized.
    /// </summary>
    [Serializable]
    public struct Item
    {
        public Verb verb;
        public string key;
        [NonSerialized]
        public GameObject obj;
        [NonSerialized]
        public GameObject parentObj;
    }

    /// <summary>
    /// Selects what EnableVerb changes: Active toggles the whole button object, while Interactable
    /// keeps it visible and toggles the button and its CmdButton.
    /// </summary>
    private enum Mode
    {
        Active,
        Interactable
    }

    [SerializeField]
    private Mode mode;
    public Item[] verbs;
    [TooltipAttribute("How many verbs per row")]
    public int verbsPerRow = 4;
    [TooltipAttribute("The horizontal spacing between each verb")]
    public float horizontalSpacing = 127.5f;
    [TooltipAttribute("The vertical spacing between each verb")]
    public float verticalSpacing = 72.5f;
    /// <summary>
    /// Local position of the top-left slot; columns advance right by horizontalSpacing and rows
    /// move down by verticalSpacing.
    /// </summary>
    readonly Vector2 startPosition = new Vector2(-190, 70);

    [SerializeField]
    private CommandmentManager commandmentManager;
    [SerializeField]
    private TooltipGraphic tooltip;

    /// <summary>
    /// Filled once by LoadDictionary; a verb listed twice in the array makes Dictionary.Add throw.
    /// </summary>
    Dictionary<Verb, GameObject> verbDic;

    /// <summary>
    /// EnableVerb can set this without setting isInitialized, so a later Awake still calls Init,
    /// but Init then skips creation.
    /// </summary>
    private bool hasCreatedVerbs = false;

    private bool isInitialized;

    private GameObject shadow;

    private void Awake()
    {
        if (!isInitialized)
        {
            Init();
        }
    }

    private void Init()
    {
        isInitialized = true;

        // The shadow is created first because each CmdButton is handed a reference to it.
        if (!hasCreatedVerbs)
        {
            CreateVerbShadow();
            CreateVerbs();

            hasCreatedVerbs = true;
            // Runs after CreateVerbs so that every obj field is already set when it is copied into
            // the dictionary.
            LoadDictionary();
        }
    }

    /// <summary>
    /// The shadow was created before the verbs, so they followed it in sibling order; making it the
    /// last sibling draws it over them.
    /// </summary>
    private void Start()
    {
        //Bring shadow to the top
        shadow.transform.SetAsLastSibling();
    }

    private void CreateVerbs()
    {
        //Find out number of rows
        int rows = verbs.Length / verbsPerRow;

        // Ceiling division: 10 verbs at 4 per row gives 2 rows plus a remainder, so 3 rows.
        // verbsPerRow must be positive, or the division throws.
        if (verbs.Length % verbsPerRow != 0)
        {
            ++rows;
        }

        Vector2 localPos = startPosition;

        int verbIndex = 0;

        for (int row = 0; row < rows; ++row)
        {
            // Stops at the row width or the end of the array, so the last row can be partial; with
            // 10 verbs, the third row holds items 8 and 9.
            for (int colms = 0; colms < verbsPerRow && verbIndex < verbs.Length; ++verbIndex, ++colms)
            {
                verbs[verbIndex].obj = CreateVerbGameObject(verbs[verbIndex], localPos);
                localPos.x += horizontalSpacing;
            }

            localPos.x = startPosition.x;
            localPos.y -= verticalSpacing;
        }
    }

    private GameObject CreateVerbGameObject(Item item, Vector2 position)
    {
        // Placeholder verb values get no button and store null; LoadDictionary skips the same
        // three values.
        if (item.verb == default(Verb) || item.verb == Verb.DontFlag || item.verb == Verb.VerbMask)
        {
            return null;
        }

        //Element
        var components = Memory.NewArray<System.Type>
            (
                typeof(Image),
                typeof(Button),
                typeof(CmdButton),
                typeof(Tooltip),
                typeof(LocalizedTooltip)
            );

        // Image requires a RectTransform, so the GetComponent<RectTransform> calls below find one.
        var verbElem = new GameObject(item.verb.ToString(), components);

        //Get Tooltip 
        var tooltip = verbElem.GetComponent<Tooltip>();
        tooltip.tooltip = this.tooltip;
        tooltip.positionRef = Tooltip.PositionRef.Center;

        //Get Localized
        var localized = verbElem.GetComponent<LocalizedTooltip>();
        localized.SetKey(item.key);

        //CmdButton component
        var cmdButton = verbElem.GetComponent<CmdButton>();
        // Matches the GameObject name, since both come from the enum name.
        cmdButton.ID = item.verb.ToString();
        cmdButton.isVerb = true;
        cmdButton.commandmentManager = commandmentManager;
        cmdButton.shadow = shadow;

        //Get Image
        Image elemImage = verbElem.GetComponent<Image>();
        elemImage.sprite = commandmentManager.GetVerbSprite(item.verb);

        //Button
        Button button = verbElem.GetComponent<Button>();
        button.onClick.AddListener(cmdButton.OnButtonClick);

        // Turns off keyboard and gamepad navigation between verb buttons.
        button.navigation = new Navigation()
        {
            mode = Navigation.Mode.None
        };

        // Hover tints to about 82% brightness (210/255), press to about 67% (171/255), and the
        // disabled state is grey at half alpha.
        button.colors = new ColorBlock()
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(210, 210, 210, 255),
            pressedColor = new Color32(171, 171, 171, 255),
            disabledColor = new Color32(141, 146, 146, 128),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };

        //Parent slot
        var components2 = new System.Type[]
            {
                        typeof(Image)
            };

        //Parent slot
        var parentSlot = item.parentObj = new GameObject(item.verb.ToString(), components2);
        var parentRect = parentSlot.GetComponent<RectTransform>();

        //Scale board
        Image parentImage = parentSlot.GetComponent<Image>();

        //Set the first child to be the Element
        verbElem.transform.SetParent(parentRect, true);

        //Set gameobject parent and reset transformations
        parentRect.SetParent(transform, true);
        parentRect.localPosition = position;
        // The slot takes the verb sprite's pixel size, and the button below is 10 smaller on each
        // axis; a 126x126 sprite gives a 116x116 button, leaving a 5-unit border of slot sprite.
        parentRect.sizeDelta = elemImage.sprite.rect.size;
        parentRect.localScale = new Vector3(1f, 1f, 1f);
        parentRect.localRotation = Quaternion.identity;

        //Change Sprite
        parentImage.sprite = Values.commandment.verbUndiscoveredSlotSprite;

        //Scale Verb
        var rect = verbElem.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(elemImage.sprite.rect.size.x - 10, elemImage.sprite.rect.size.y - 10);
        // Centres the button inside its slot.
        rect.localPosition = Vector3.zero;
        rect.localScale = new Vector3(1f, 1f, 1f);
        rect.localRotation = Quaternion.identity;

        return verbElem;
    }

    private void CreateVerbShadow()
    {
        shadow = new GameObject("VerbShadow");

        //Image
        var image = shadow.AddComponent<Image>();
        image.sprite = Values.commandment.verbShadowSprite;
        // Keeps the shadow from catching clicks meant for the verbs beneath it.
        image.raycastTarget = false;

        //RectTransform
        var rect = shadow.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(126f, 126f);

        rect.SetParent(transform, true);
        rect.localScale = new Vector3(1f, 1f, 1f);
        rect.localRotation = Quaternion.identity;

        // Starts hidden; the CmdButtons hold the reference and use it from there.
        shadow.SetActive(false);
    }

    private void LoadDictionary()
    {
        // Builds only once; later calls return at once.
        if (verbDic != null)
            return;

        var len = verbs.Length;
        verbDic = new Dictionary<Verb, GameObject>(len);

        for (int i = 0; i < len; ++i)
        {
            var item = verbs[i];
            
            if (item.verb == default(Verb) || item.verb == Verb.DontFlag || item.verb == Verb.VerbMask)
            {
                Debug.LogWarningFormat("VerbArray element {0} is {1}!", i, item.verb.ToString());
                continue;
            }

            verbDic.Add(item.verb, item.obj);
        }
    }

    public void EnableVerb(Verb verb, bool enable)
    {
        // Repeats Init's creation step so the verbs can be enabled before Awake has run.
        if (!hasCreatedVerbs)
        {
            CreateVerbShadow();
            CreateVerbs();

            hasCreatedVerbs = true;
        }

        LoadDictionary();

        GameObject obj;
        
        if (!verbDic.TryGetValue(verb, out obj))
        {
            Debug.LogWarningFormat(this, "Verb {0} does not exist in array", verb);
            return;
        }

        switch (mode)
        {
            case Mode.Active:
                obj.SetActive(enable);
                break;
            case Mode.Interactable:
                {
                    Selectable select = obj.GetComponent<Selectable>();
                    // In Interactable mode the CmdButton is disabled as well, and the Selectable
                    // is toggled only if one is present.
                    obj.GetComponent<CmdButton>().enabled = enable;

                    if (select)
                        select.SetInteractable(enable);
                }
                break;
        }
    }

    /// <summary>
    /// Linear search over the array; returns the first match, or null for an unknown verb or a
    /// placeholder entry that got no button.
    /// </summary>
    public GameObject GetGameObjectByVerb(Verb verb)
    {
        if (!isInitialized)
        {
            Init();
        }

        int len = verbs.Length;

        for (int i = 0; i < len; ++i)
        {
            if (verbs[i].verb == verb)
            {
                return verbs[i].obj;
            }
        }

        return null;
    }
}
