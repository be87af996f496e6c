/*
 * Keeps a stack of TabletItem rows in step with CommandmentManager.commandments, spawning or
 * destroying rows until there is one per commandment and writing each commandment's icons, votes
 * and tooltip into its row. After each refresh, UpdateHeight resizes the tablet to fit the rows
 * and UpdateItemPositions reorders them by the chosen sort. Rows the chosen filter accepts move
 * ahead of the rest, and each row gets a goal position stacked under the ones above it. The sort
 * and filter dropdowns are filled on enable, and the filter list is rebuilt whenever a city or
 * commandment event fires. Filter options are plain strings that FilterFunctionFromString parses
 * back into predicates, so how options are written and how they are read must stay in step.
 * Tooltip sentences come from localization keys built from the condition, verb and target enum
 * names and are wrapped to a set line length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Beliefs;
using System;
using UnityEngine.UI;
using System.Linq;

public class TabletGUI : MonoBehaviour
{
    /// <summary>
    /// Values are cast straight from the sort dropdown index, and the dropdown lists Enum.GetNames
    /// in declaration order, so reordering members changes which option selects which sort.
    /// </summary>
    public enum ItemSortingType
    {
        NewestFirst,
        OldestFirst,
        LowestLifeForceFirst,
        HighestLifeForceFirst
    }

    [SerializeField] private GameObject noCommandmentsText;
    [SerializeField] private GameObject itemPrefab;
    /// <summary>
    /// Gap added after every row in both UpdateHeight and GetPosition.
    /// </summary>
    [SerializeField] private float itemSpacing;
    /// <summary>
    /// Offset above the first row; UpdateHeight counts it twice, once for the top and once for the
    /// bottom.
    /// </summary>
    [SerializeField] private float itemMargin;
    public CommandmentManager cmdManager;
	[SerializeField] TooltipGraphic tooltip;
	/// <summary>
	/// Last value of Options.CmdTabletTooltip pushed to the rows, so Update only touches row
	/// tooltips when the option changes.
	/// </summary>
	bool tooltips = true;
    [Tooltip("How many characters should each line in the tooltip have at max? Text will be split at whitespace closest to the end")]
    [SerializeField] int charactersPerLine;

    /// <summary>
    /// Key prefixes for LocalizationUtility; upper-cased enum names are appended to complete them.
    /// </summary>
    private const string ConditionKey = "CMDTABLET_TOOLTIP_CONDITION_";
    private const string TargetKey = "CMDTABLET_TOOLTIP_ACTIONTARGET_";
    private const string ActionKey = "TOOLTIP_VERB_";
    private const string NegativeVerbNoTargetKey = "CMDTABLET_TOOLTIP_NEGATIVE_VERBPREFIX_WITHOUTTARGET";
    private const string UnaffectedTooltipKey = "CMDTABLET_TOOLTIP_UNAFFECTED_START";
    private const string WordKey = "WORDTABLET_WORD_TOOLTIP_";

    /// <summary>
    /// Display order of the rows: UpdateItemPositions reassigns it in sorted order, and
    /// UpdateTablet matches commandments to rows by index in this list.
    /// </summary>
    public List<TabletItem> items;
    /// <summary>
    /// Height of a collapsed row, read from the prefab's RectTransform in Awake.
    /// </summary>
    private float itemHeight;
    public bool tabletItemRepositionInstant;
    public float tabletItemRepositionTime = 0.5f;
    /// <summary>
    /// Starts with an empty handler, so Invoke can be called without a null check.
    /// </summary>
    public event Action<TabletItem> OnItemAdded = a => { };
    public event Action<TabletItem> OnItemRemoved = a => { };

    public RectTransform OtherWordParent;
    public Text CommandmentSubtitle;
    public Sprite UnaffectedIcon;

    [SerializeField] private Notifier discoPanelNotifyer;


    public bool shown { get; private set; }
    /// <summary>
    /// Vertical space one collapsed row takes; for example, a row height of 40 and spacing of 5
    /// give 45.
    /// </summary>
    private float StandardTabletItemHeight { get { return itemHeight + itemSpacing; } }
    public ItemSortingType CurrentSorting { get; private set; }

    [Space]
    public Dropdown sortDropdown;
    public Dropdown filterDropdown;
    /// <summary>
    /// Null until OnEnable first applies a filter; FilterItemsWithCurrentFiltering passes it
    /// straight to Where.
    /// </summary>
    public Func<TabletItem, bool> FilterFunction { get; private set; }

    [Space]
    public Scrollbar scrollbar;


    /// <summary>
    /// Reads the collapsed row height and wires the dropdown callbacks once; OnEnable relies on
    /// both dropdowns being set, even though these subscriptions are guarded.
    /// </summary>
    private void Awake()
    {
        items = Memory.New<List<TabletItem>>();

        itemHeight = (itemPrefab.transform as RectTransform).sizeDelta.y;
        CurrentSorting = ItemSortingType.NewestFirst;

        if (sortDropdown != null) {
            sortDropdown.onValueChanged.AddListener(SetCurrentSortFromDropdownIndex);
        }
        if (filterDropdown != null) { 
            filterDropdown.onValueChanged.AddListener(SetCurrentFilterFromDropdownIndex);
        }
    }

    /// <summary>
    /// Refreshes rows before building and applying the filter, so the filter sees every current
    /// row. The filter list is rebuilt before its value is read, so the index points into fresh
    /// options.
    /// </summary>
    private void OnEnable()
    {
        shown = true;
        UpdateTablet();
        // Clears the unseen-change counter that AddNotificationIfInactive raises while the tablet
        // is hidden.
        discoPanelNotifyer.Notifications = 0;

        UpdateFilterDropdownValues();
        InitializeSortDropdownValues();
        SetCurrentFilterFromDropdownIndex(filterDropdown.value);
        SetCurrentSortFromDropdownIndex(sortDropdown.value);

        // Each subscription here is removed in OnDisable, so toggling the tablet never stacks
        // handlers.
        Map.current.OnCityRaized += OnAnyCityEvent;
        Map.current.OnCityUnraized += OnAnyCityEvent;
        Map.current.OnCityCreated += OnAnyCityEvent;
        Map.current.OnCityRemoved += OnAnyCityEvent;

        CommandmentManager.instance.OnNewCommandment += OnNewCommandment;
    }

    private void OnDisable()
    {
        shown = false;

        // Unsubscribing is skipped when Map.current or the manager instance is already null.
        if (Map.current != null)
        {
            Map.current.OnCityRaized -= OnAnyCityEvent;
            Map.current.OnCityUnraized -= OnAnyCityEvent;
            Map.current.OnCityCreated -= OnAnyCityEvent;
            Map.current.OnCityRemoved -= OnAnyCityEvent;
        }

        if (CommandmentManager.instance != null)
        {
            CommandmentManager.instance.OnNewCommandment -= OnNewCommandment;
        }
    }

    /// <summary>
    /// Polls the option every frame and only walks the row tooltips when it flips.
    /// </summary>
    void Update()
	{
        if(Options.CmdTabletTooltip != tooltips)
        {
            tooltips = Options.CmdTabletTooltip;

            for(int i = 0; i < items.Count; i++)
            {
                Tooltip[] ttp = items[i].GetComponentsInChildren<Tooltip>();

                for(int j = 0; j < ttp.Length; j++)
                {
                    ttp[j].enabled = tooltips;
                }
            }
        }
	}

    #region Administration

    /// <summary>
    /// Updates the view based on the current commandments for each island
    /// </summary>
    /// <param name="overrideActive">If set to <c>true</c> tab will be updated even if inactive.</param>
    public void UpdateTablet(bool overrideActive = false)
    {
        // Runs before the active check, so the notifier visual refreshes even while the tablet is
        // hidden.
        discoPanelNotifyer.UpdateVisual();

        // While hidden, the rows are left as they are unless overrideActive forces the refresh.
        if (!isActiveAndEnabled && !overrideActive)
        {
            return;
        }

        List<Commandment> newCmds = cmdManager.commandments;

        if (newCmds == null)
        {
            return;
        }

        int cmdCount = newCmds.Count;

        // Makes items.Count equal cmdCount, so items[i] below is always in range.
        SetCommandmentCount(cmdCount);

        for (int i = 0; i < cmdCount; i++)
        {
            var commandment = newCmds[i];

            //if item shows a different Commandment than the correct one:
            if (items[i].currentCommandment != commandment)
            {
                //If the correct one is the wrong one somewhere else
                int index = FindTabletItemIndexByCommandment(commandment);

                if (index != -1)//Switch places with it
                {
                    // Swapping keeps a row, with its expansion state, attached to its commandment.
                    // For rows showing [B, A] and commandments [A, B], i = 0 finds A at 1 and
                    // swaps to [A, B], so i = 1 already matches.
                    SwapTabletItemsByIndexes(i, index);
                }
                else//Otherwise just plug your new commandment in
                {
                    // The row takes a commandment it never showed, so its expansion state from the
                    // old one is cleared.
                    items[i].currentCommandment = commandment;
                    items[i].ResetExpansion();
                }
            }

            var tabletItem = items [i].GetComponent<TabletItem> ();
            tabletItem.SetVotes (commandment.GetTotalVotes ());

            UpdateTabletCommandmentGraphics(items[i].commandmentGUI, commandment, tabletItem);
        }

        if (noCommandmentsText != null)
        {
            noCommandmentsText.SetActive(newCmds.Count == 0);
        }

        // Height first, then positions, so the tablet is sized for the new row set before rows
        // move.
        UpdateHeight();
        UpdateItemPositions();
    }

    /// <summary>
    /// Marks both moved commandments' visuals dirty, so each refreshes the parts of its display
    /// that depend on its row.
    /// </summary>
    private void SwapTabletItemsByIndexes(int p_first, int p_second)
    {
        var itemFirst = items[p_first];
        items[p_first] = items[p_second];
        items[p_second] = itemFirst;

        //Refresh affected Commandment's list of associations (because of index change):
        items[p_first].currentCommandment.SetVisualsDirty(true);
        items[p_second].currentCommandment.SetVisualsDirty(true);
    }

    /// <summary>
    /// Sorts by CurrentSorting, then stably moves interactable rows (those the filter accepted)
    /// ahead, keeping the sort order within each group. Positions are taken after the list is
    /// reassigned, so they follow the new order.
    /// </summary>
    public void UpdateItemPositions()
    {
        items = SortTabletItems(items, CurrentSorting)
            .OrderByDescending(item => item.IsInteractable).ToList();

        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetNewGoalPos(GetPosition(i), instant: false);
        }
    }

    /// <summary>
    /// Returns the first row showing the commandment or -1; a null argument finds a freshly spawned
    /// row that has no commandment yet.
    /// </summary>
    private int FindTabletItemIndexByCommandment(Commandment p_commandment)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].currentCommandment == p_commandment)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Grows or shrinks the row pool to count. New rows spawn at the top slot with no commandment
    /// until UpdateTablet fills them in. When shrinking, a row without a commandment goes first,
    /// otherwise the last row, one per step; for example, going from 3 rows to 1 removes two.
    /// </summary>
    private void SetCommandmentCount(int count)
    {
        int num = count - items.Count;

        while (num > 0)
        {
            num--;

            TabletItem item = PrefabHelper.Spawn<TabletItem>(this.itemPrefab, base.transform);

            item.tabletGUI = this;
            item.SetRepositionTime(tabletItemRepositionTime);
            item.SetRepositionInstant(tabletItemRepositionInstant);
            item.transform.localPosition = this.GetPosition(0);

            items.Add(item);
            OnItemAdded.Invoke(item);
            DynamicTargetFinder.instance.SetTabletItem(item);
        }

        while (num < 0)
        {
            num++;

            int indexToRemove = items.Count - 1;

            //First search for an item without an associated commandment
            int findIndex = FindTabletItemIndexByCommandment(null);
            if (findIndex != -1)
            {
                indexToRemove = findIndex;
            }

            OnItemRemoved.Invoke(items[indexToRemove]);
            Destroy(items[indexToRemove].gameObject);
            items.RemoveAt(indexToRemove);
        }
    }

    /// <summary>
    /// Returns the local offset of slot index: the margin plus the heights of all rows above it,
    /// with expanded rows using ExpandedTotalHeight plus spacing. For example, with margin 10, a
    /// collapsed step of 45 and row 0 expanded to 100 with spacing 5, slot 2 gives 10 + 105 + 45 =
    /// 160, or y = -160. Slots past the end add one collapsed step each.
    /// </summary>
    private Vector3 GetPosition(int index)
    {
        if (items.Count == 0)
        {
            //group items
            return new Vector3(0f, -itemMargin - index * StandardTabletItemHeight);
        }

        //group items
        float sumDistance = itemMargin;

        for (int i = 0; i < items.Count && i < index; i++)
        {
            if (items[i].IsExpanded)
            {
                sumDistance += items[i].ExpandedTotalHeight + itemSpacing;
            }
            else {
                sumDistance += StandardTabletItemHeight;
            }
        }

        int indexDifference = index - items.Count;

        if (indexDifference > 0)
        {
            sumDistance += indexDifference * StandardTabletItemHeight;
        }

        return new Vector3(0f, -sumDistance);
    }

    #endregion

    /// <summary>
    /// Static twin of UpdateTabletCommandmentGraphics that fetches the manager itself. The altered
    /// flags swap in the association background for the condition or target slot, and each
    /// background is resized to its sprite's aspect at the current height.
    /// </summary>
    public static void SetCommandmentGUIToCommandmentFoundation(CommandmentGUI cmdGUI, CommandmentFoundation foundation, bool conditionAltered = false, bool targetAltered = false)
    {
        CommandmentManager cmds = CommandmentManager.GetInstance();

        cmdGUI.conditionBackground.sprite = conditionAltered ? Values.commandment.associationBackgroundSprite : Values.commandment.wordBackgroundSprite;
        SetImageSizeBySpriteSize(cmdGUI.conditionBackground, keepHeight: true);

        cmdGUI.targetBackground.sprite = targetAltered ? Values.commandment.associationBackgroundSprite : Values.commandment.wordBackgroundSprite;
        SetImageSizeBySpriteSize(cmdGUI.targetBackground, keepHeight: true);

        cmdGUI.condition.sprite = cmds.GetWordSprite(foundation.condition);
        cmdGUI.condition.enabled = true;
        cmdGUI.action.sprite = cmds.GetVerbSprite(foundation.action);

        cmdGUI.targetBackground.sprite = targetAltered ? Values.commandment.associationBackgroundSprite : Values.commandment.wordBackgroundSprite;
        cmdGUI.target.sprite = cmds.GetWordSprite(foundation.target);
        cmdGUI.target.enabled = true;
    }

    /// <summary>
    /// Always uses the plain word background, unlike the association variant. cmdGUI must carry a
    /// Tooltip, since it is used without a null check. The bless/condemn graphics update only when
    /// a row is passed.
    /// </summary>
    public void UpdateTabletCommandmentGraphics(CommandmentGUI cmdGUI, Commandment cmd, TabletItem tbItem = null) {


		Tooltip ttp = cmdGUI.GetComponent<Tooltip> ();

        cmdGUI.conditionBackground.sprite = Values.commandment.wordBackgroundSprite;
        SetImageSizeBySpriteSize(cmdGUI.conditionBackground, keepHeight: true);

        cmdGUI.targetBackground.sprite = Values.commandment.wordBackgroundSprite;
        SetImageSizeBySpriteSize(cmdGUI.targetBackground, keepHeight: true);

        cmdGUI.conditionBackground.sprite = Values.commandment.wordBackgroundSprite;
        cmdGUI.condition.sprite = cmdManager.GetWordSprite(cmd.foundation.condition);
        cmdGUI.condition.enabled = true;
        cmdGUI.action.sprite = cmdManager.GetVerbSprite(cmd.foundation.action);

        cmdGUI.targetBackground.sprite = Values.commandment.wordBackgroundSprite;
        cmdGUI.target.sprite = cmdManager.GetWordSprite(cmd.foundation.target);
        cmdGUI.target.enabled = true;

        // Text goes through the text member when the tooltip is showing or this commandment has
        // not had its text set yet, and setText is then marked; otherwise only _text is written.
        if (ttp.showing || !cmd.setText) {
            ttp.text = CreateTextFromCommandment (cmd);
            cmd.setText = true;
        } else {
            ttp._text = CreateTextFromCommandment (cmd);
        }

        if (tbItem)
        {
            tbItem.UpdateBlessCondemnGraphics(cmd);
        }
    }

    /// <summary>
    /// Uses the same per-row sum as GetPosition, but over every row with the margin at both ends;
    /// for example, margin 10 and three collapsed rows of 45 give 20 + 135 = 155.
    /// </summary>
    public void UpdateHeight()
    {
        RectTransform tabletRT = (RectTransform)transform;
        Vector2 tabletSize = tabletRT.sizeDelta;
        float newHeight = itemMargin * 2;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].IsExpanded)
            {
                newHeight += items[i].ExpandedTotalHeight + itemSpacing;
            }
            else {
                newHeight += StandardTabletItemHeight;
            }
        }

        tabletSize.y = newHeight;
        tabletRT.sizeDelta = tabletSize;
    }

    /// <summary>
    /// A slot gets the association background only where the association's word differs from the
    /// owning commandment's, so changed words stand out. Unlike UpdateTabletCommandmentGraphics, a
    /// missing Tooltip is allowed.
    /// </summary>
    public void SetCmdGUIByAssociation(CommandmentGUI cmdGUI, CommandmentAssociation association)
    {
		Tooltip ttp = cmdGUI.GetComponent<Tooltip> ();

        if (association.foundation.condition == association.commandment.foundation.condition)
        {
            cmdGUI.conditionBackground.sprite = Values.commandment.wordBackgroundSprite;
        }
        else {
            cmdGUI.conditionBackground.sprite = Values.commandment.associationBackgroundSprite;
        }

        SetImageSizeBySpriteSize(cmdGUI.conditionBackground, keepHeight: true);
        cmdGUI.condition.sprite = cmdManager.GetWordSprite(association.foundation.condition);
        cmdGUI.condition.enabled = true;
        cmdGUI.action.sprite = cmdManager.GetVerbSprite(association.foundation.action);

        if (association.foundation.target == association.commandment.foundation.target)
        {
            cmdGUI.targetBackground.sprite = Values.commandment.wordBackgroundSprite;
        }
        else {
            cmdGUI.targetBackground.sprite = Values.commandment.associationBackgroundSprite;
        }

        SetImageSizeBySpriteSize(cmdGUI.targetBackground, keepHeight: true);
        cmdGUI.target.sprite = cmdManager.GetWordSprite(association.foundation.target);
        cmdGUI.target.enabled = true;

        if (ttp != null)
        {
            if (ttp.showing)
            {
                ttp.text = CreateTextFromCommandment(association.foundation.condition, association.foundation.action, association.foundation.target);
            }
            else
            {
                ttp._text = CreateTextFromCommandment(association.foundation.condition, association.foundation.action, association.foundation.target);
            }
        }
    }

    /// <summary>
    /// Takes the sprite's width-to-height ratio from its bounds. An AspectRatioFitter, if present,
    /// receives the ratio; otherwise the RectTransform is resized. For example, extents of 2 by 1
    /// give a ratio of 2, so with keepHeight a 30-high image becomes 60 wide.
    /// </summary>
    public static void SetImageSizeBySpriteSize(Image image, bool keepHeight)
    {
        var aspectRatioFitter = image.gameObject.GetComponent<AspectRatioFitter>();

        bool hasAspectRatioFitter = aspectRatioFitter != null;

        var sprite = image.sprite;
        float spriteRatio = sprite.bounds.extents.x / sprite.bounds.extents.y;
        var imageRT = image.transform as RectTransform;

        if (hasAspectRatioFitter)
        {
            aspectRatioFitter.aspectRatio = spriteRatio;
        }
        else {
            imageRT.sizeDelta = keepHeight ?
                new Vector2(imageRT.sizeDelta.y * spriteRatio, imageRT.sizeDelta.y) :
                new Vector2(imageRT.sizeDelta.x, imageRT.sizeDelta.x * spriteRatio);
        }
    }

    public string CreateTextFromCommandment(Commandment cmd, bool lineBreaks = true)
    {
        return CreateTextFromCommandment(cmd.foundation, lineBreaks);
    }

    public string CreateTextFromCommandment(CommandmentFoundation foundation, bool lineBreaks = true)
    {
        return CreateTextFromCommandment(foundation.condition, foundation.action, foundation.target, lineBreaks);
    }

    /// <summary>
    /// Builds the sentence in a pooled StringBuilder that is released before returning, so the
    /// builder must not be used after the Release call.
    /// </summary>
    public string CreateTextFromCommandment(Word condition, Verb action, Word target, bool lineBreaks = true)
    {
        int charPerLine = charactersPerLine;
        var sb = Smooth.Pools.StringBuilderPool.Instance.Borrow();

        if (condition != Word.Unassigned)
            sb.Append(LocalizationUtility.GetTextValue(ConditionKey + condition.ToString().ToUpper()));

        if (action != Verb.Unassigned)
        {
            bool hasTarget = target != Word.Unassigned;

            // A negative verb without a target gets a shared prefix, while the verb key below
            // drops "Not" from the name, so negative and positive verbs share one verb key.
            if (WordHelper.VerbIsNegative(action) && !hasTarget)
            {
                sb.Append(LocalizationUtility.GetTextValue(NegativeVerbNoTargetKey));
                sb.Append(" ");
            }

            if (hasTarget)
            {
                // With a target, one key joins the verb and target names, so every verb and target
                // pair needs its own localized entry.
                sb.Append(LocalizationUtility.GetTextValue(TargetKey + action.ToString().ToUpper() + target.ToString().ToUpper()));
            }
            else {
                sb.Append(LocalizationUtility.GetTextValue(ActionKey + action.ToString().Replace("Not", string.Empty).ToUpper()));
            }
        }
        else {
            // With no verb, the last two characters of the condition text already appended are cut
            // before any target is added.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 2, 2);

            if (target != Word.Unassigned)
            {
                // A condition followed by a target is joined by " ... " and the target word is
                // lower-cased; a lone target keeps its own case.
                if (action == Verb.Unassigned && condition != Word.Unassigned)
                {
                    sb.Append(" ... ");
                    sb.Append(LocalizationUtility.GetTextValue(WordKey + target.ToString().ToUpper()).ToLower());
                }
                else {
                    sb.Append(LocalizationUtility.GetTextValue(WordKey + target.ToString().ToUpper()));
                }
            }
        }

        string ret = sb.ToString();
        if (lineBreaks)
        {


            // Checks one break point per full line: for example, 45 characters at 20 per line give
            // 3 periods, so positions 20 and 40 are tried.
            int periods = (ret.Length / charactersPerLine + 1);
            for (int x = 1; x < periods; x++)
            {
                int place = x * charPerLine;

                int actualIndexOfWhitespace = -1;
                if (place < ret.Length)
                {
                    // Searches backward from the break point across one line length for a space; a
                    // space at index 0 is ignored by the check below.
                    actualIndexOfWhitespace = ret.LastIndexOf(" ", x * charPerLine, charPerLine);
                }
                if (actualIndexOfWhitespace > 0)
                {

                    // The last space in the string is never turned into a line break.
                    if (actualIndexOfWhitespace == ret.LastIndexOf(" "))
                    {
                        continue;
                    }

                    // The space is replaced in sb, and ret is refreshed so the next LastIndexOf
                    // checks see the new text.
                    sb.Remove(actualIndexOfWhitespace, 1);
                    sb.Insert(actualIndexOfWhitespace, "\r\n");
                    ret = sb.ToString();
                }
            }
            ret = sb.ToString();
        }
        Smooth.Pools.StringBuilderPool.Instance.Release(sb);
        return ret;
    }
    /// <summary>
    /// Returns an unaffected text for condition
    /// </summary>
    /// <param name="condition">Condition.</param>
    public string GetUnaffectedText(Word condition) {
        CommandmentFoundation foundationUnaffected = new CommandmentFoundation(condition, Verb.Unassigned, Word.Unassigned);

        var text = LocalizationUtility.GetTextValue(UnaffectedTooltipKey);
        text = text + "\n'" + CreateTextFromCommandment(foundationUnaffected).ToLower() + "'.";

        return text;
    }

    /// <summary>
    /// Add a notification (number) if this tablet is disabled currently.
    /// </summary>
    public void AddNotificationIfInactive()
    {
        // activeInHierarchy also treats the tablet as hidden when a parent is inactive; OnEnable
        // resets the count.
        if (!gameObject.activeInHierarchy)
        {
            discoPanelNotifyer.Notifications++;
        }
    }

    #region Item sorting

    /// <summary>
    /// Any int is accepted; an index with no matching member falls through SortTabletItems
    /// unchanged.
    /// </summary>
    private void SetCurrentSortFromDropdownIndex(int index)
    {
        CurrentSorting = (ItemSortingType)index;

        SortItemsWithCurrentSorting();

        //Play SFX if not null
        var clip = GlobalSFXStore.StoreUI.commandmentSorting;
        if (clip != null)
        {
            SFXPlayer.Instance.PlayOneShot(clip, 1F);
        }
    }

    /// <summary>
    /// Reorders without touching the filter or rebuilding dropdowns.
    /// </summary>
    private void SortItemsWithCurrentSorting()
    {
        UpdateHeight();
        UpdateItemPositions();
    }

    private void SetCurrentFilterFromDropdownIndex(int index)
    {
        // The filter is chosen by the option's text, not its index, so it follows the option list
        // rebuilt in UpdateFilterDropdownValues.
        var optionText = filterDropdown.options.Select(o => o.text).ElementAtOrDefault(index);

        var filterFunction = FilterFunctionFromString(optionText);
        SetCurrentFilter(filterFunction);

        //Play SFX if not null
        var clip = GlobalSFXStore.StoreUI.clickMedium;
        if (clip != null)
        {
            SFXPlayer.Instance.PlayOneShot(clip, 1F);
        }
    }

    /// <summary>
    /// Every row is collapsed, and rows from the filter are made interactable while the others are
    /// not. UpdateItemPositions then moves the interactable rows to the top.
    /// </summary>
    private void FilterItemsWithCurrentFiltering()
    {
        var itemsShown = items.Where(FilterFunction);
        var itemsMuted = items.WhereNot(FilterFunction);

        foreach (var itemShown in itemsShown)
        {
            itemShown.SetInteractable(true);
            itemShown.SetExpandToggle(false);
        }

        foreach (var itemMuted in itemsMuted)
        {
            itemMuted.SetInteractable(false);
            itemMuted.SetExpandToggle(false);
        }

        UpdateItemPositions();
    }

    private void SetCurrentFilter(Func<TabletItem, bool> function)
    {
        FilterFunction = function;

        FilterItemsWithCurrentFiltering();
    }

    /// <summary>
    /// Options are title-cased enum names in declaration order, so option index equals the
    /// ItemSortingType value.
    /// </summary>
    private void InitializeSortDropdownValues()
    {
        sortDropdown.ClearOptions();
        sortDropdown.AddOptions(Enum.GetNames(typeof(ItemSortingType))
            .Select(StringExtension.CamelToTitle).ToList());
    }

    /// <summary>
    /// Order: three fixed options, then one per city that is not razed, one numbered entry per
    /// inhabited island, distinct condition and target words, and distinct verbs. Each prefix and
    /// its formatting must match the cases in FilterFunctionFromString, such as Word names
    /// title-cased and Verb names left raw.
    /// </summary>
    private void UpdateFilterDropdownValues()
    {
        var islandsInhabited = World.GetInstance().islands.Where(i => i.isInhabited);

        filterDropdown.ClearOptions();
        filterDropdown.AddOptions(Enumerable.Empty<string>()
            .Concat(Enumerable.Repeat("All", 1))
            .Concat(Enumerable.Repeat("Associated", 1))
            .Concat(Enumerable.Repeat("Unassociated", 1))
            .Concat(Map.current.cities.Where(c => !c.isRazed).Select(c => "City: " + c.CityName))
            .Concat(islandsInhabited.Count() >= 1 ?
                islandsInhabited.Scan(0, (acc, _) => acc + 1).Tail().Select(n => "Island: " + n) :
                Enumerable.Empty<string>())
            .Concat(cmdManager.commandments.Select(c => c.foundation)
                .SelectMany(f => Memory.NewArray<Word>(new Word[] { f.condition, f.target })
                ).Distinct().Select(w => "Word: " + w.ToString().CamelToTitle()))
            .Concat(cmdManager.commandments.Select(c => c.foundation.action).Distinct().Select(v => "Verb: " + v))
            .ToList());
    }

    /// <summary>
    /// Rebuilds the options and reapplies the filter for whatever text now sits at the dropdown's
    /// current value, which may differ from before if entries shifted.
    /// </summary>
    private void OnAnyCityEvent(City a)
    {
        UpdateFilterDropdownValues();
        SetCurrentFilter(FilterFunctionFromString(filterDropdown.options.Select(o => o.text).ElementAtOrDefault(filterDropdown.value)));
        SortItemsWithCurrentSorting();
    }

    /// <summary>
    /// Same refresh as OnAnyCityEvent, since a new commandment can add Word and Verb options.
    /// </summary>
    private void OnNewCommandment(Commandment a)
    {
        UpdateFilterDropdownValues();
        SetCurrentFilter(FilterFunctionFromString(filterDropdown.options.Select(o => o.text).ElementAtOrDefault(filterDropdown.value)));
        SortItemsWithCurrentSorting();
    }


    /// <summary>
    /// First throws if no row shows the commandment. Every row collapses before scrolling, so the
    /// scroll index lines up with uniform row heights.
    /// </summary>
    public void HighlightCommandment(Commandment commandment)
    {
        var highlightedItem = items.First(item => item.currentCommandment == commandment);
        items.ForEach(item => {
            item.Expand(false, false);
        });

        ScrollToTabletItem(highlightedItem);

        highlightedItem.Highlight(3f);
    }

    /// <summary>
    /// Only the owning row is expanded, so its association graphics exist to search; First throws
    /// if none matches.
    /// </summary>
    public void HighlightAssociation(CommandmentAssociation association)
    {
        var highlightedItem = items.First(item => item.currentCommandment == association.commandment);
        items.ForEach(item => item.Expand(item == highlightedItem, false));

        ScrollToTabletItem(highlightedItem);

        var graphic = highlightedItem.AssociationGraphics.First(a => a.CurrentAssociation == association);

        graphic.Highlight(3f);
    }

    public void ScrollToTabletItem(TabletItem item)
    {
        // Treats rows as evenly spaced, with 1 at the top; for example, with 5 rows, index 2 gives
        // 1 - 2 * 0.25 = 0.5.
        float singleItemScrollbarValue = items.Count <= 1 ? 0f : 1f / (items.Count - 1);

        scrollbar.value = 1f - items.IndexOf(item) * singleItemScrollbarValue;
    }



    // Category logic

    private static Func<TabletItem, bool> FilterFunctionFromString(string text)
    {
        // The first word picks the category, and the remaining words are rejoined as the name to
        // match.
        var words = text.Words();
        var wordsTail = words.Tail().ToArray().Unwords();

        //Get first word
        switch (words.FirstOrDefault())
        {
            case "All":
                return item => true;

            case "Associated":
                return item => item.currentCommandment.HasAssociations;

            case "Unassociated":
                return item => !item.currentCommandment.HasAssociations;

            case "City:":
                // City names compare case-insensitively; First throws if no city has that name.
                // The predicate keeps rows whose commandment does not list the city as unaffected.
                var filteredCity = Map.current.cities.First(c => c.CityName.ToUpper() == wordsTail.ToUpper());
                return item => !item.currentCommandment.UnaffectedCities.Contains(filteredCity);

            case "Island:":
                var islNumber = words.Last();
                // Label "1" maps to island 0, "2" to 1, and any other label to 2.
                var intNumber = islNumber == "1" ? 0 : islNumber == "2" ? 1 : 2;
                var island = World.GetInstance().islands[intNumber];
                return item => item.currentCommandment.AffectedCities.Any(c => c.island == island);

            case "Verb:":
                // Verb names match exactly; if none matches, the filter rejects every row.
                var actionMaybe = EnumHelper.Values<Verb>().Find(v => v.ToString() == wordsTail);

                return actionMaybe.Select<Func<TabletItem,bool>>(v => 
                    item => item.currentCommandment.foundation.action == v)
                    .FromMaybe(_ => false);

            case "Word:":
                // Word options were written title-cased, so names are title-cased again here
                // before comparing; the filter keeps rows using the word as condition or target.
                var wordMaybe = EnumHelper.Values<Word>().Find(w => w.ToString().CamelToTitle() == wordsTail);

                return wordMaybe.Select<Func<TabletItem, bool>>(w =>
                    item => item.currentCommandment.foundation.condition == w
                         || item.currentCommandment.foundation.target == w)
                    .FromMaybe(_ => false);

            // An unknown prefix rejects every row, so all rows become non-interactable.
            default:
                return item => false;
        }

    }

    /// <summary>
    /// Each case orders by creation time or life force; an unknown value returns the input order
    /// unchanged.
    /// </summary>
    private static IEnumerable<TabletItem> SortTabletItems(IEnumerable<TabletItem> items, ItemSortingType ordering)
    {
        if (ordering == ItemSortingType.NewestFirst)
        {
            return items.OrderByDescending(i => i.currentCommandment.TimeCreated);
        }
        else if (ordering == ItemSortingType.OldestFirst)
        {
            return items.OrderBy(i => i.currentCommandment.TimeCreated);
        }
        else if (ordering == ItemSortingType.LowestLifeForceFirst)
        {
            return items.OrderBy(i => i.currentCommandment.lifeForce);
        }
        else if (ordering == ItemSortingType.HighestLifeForceFirst)
        {
            return items.OrderByDescending(i => i.currentCommandment.lifeForce);
        }
        else
        {
            return items;
        }
    }

    #endregion
}
