/*
 * Guides the player through building a commandment from a condition word, an action verb and a
 * target word, followed by a proclaim step. The guide is shown as a CanvasGroup overlay whose
 * highlighted step is taken from the command manager's current commandment. StartHandHolding only
 * requests a start. Update begins the session once the information panel has no page open: it
 * pauses the game, pushes a zero time speed and blocks that panel. Each frame after that it
 * compares the cached slots with the commandment and refreshes the slot images, prompts and
 * highlights when they differ. EndHandHolding undoes the pause, the speed override and the
 * highlights, then deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using SmartLocalization;
using System.Linq;
using UnityEngine.Serialization;
using Smooth.Pools;
using Smooth.Collections;

[RequireComponent(typeof(CanvasGroup))]
public class CommandmentCreationHandholder : MonoBehaviour
{
    /// <summary>
    /// Uniform scale applied to the slot of the step currently being asked for; the other slots are
    /// reset to scale one.
    /// </summary>
    [Header("Options")]
    [SerializeField]
    private float activeScale;

    /// <summary>
    /// Turned into an opening rich-text color tag in Start, which wraps the commandment text inside
    /// the prompts.
    /// </summary>
    [SerializeField]
    private Color32 commandmentDescriptionColor;

    [Header("References")]
    [SerializeField]
    private CommandmentManager cmdManager = null;
    [SerializeField]
    private TabletGUI tabletGUI = null;
    [SerializeField]
    private InformationPanel informationPanel = null;
    [SerializeField]
    private GameTimeSpeeds gameTimeSpeeds = null;
    [SerializeField]
    private WordArray wordArray = null;
    [SerializeField]
    private VerbArray verbArray = null;

    [Header("Images And Texts")]
    [SerializeField]
    private Image conditionSlot = null;
    [SerializeField]
    private Image conditionBG = null;
    [SerializeField]
    private Image conditionImage = null;

    [SerializeField]
    private Image actionSlot = null;
    [SerializeField]
    private Image actionBG = null;
    [SerializeField]
    private Image actionImage = null;

    [SerializeField]
    private Image targetSlot = null;
    [SerializeField]
    private Image targetBG = null;
    [SerializeField]
    private Image targetImage = null;

    [SerializeField]
    private Image proclaimImage = null;

    [SerializeField]
    private Text title = null;
    [SerializeField]
    private Text explanation = null;

    [SerializeField]
    private GameObject conditionPlacementObject = null;
    [SerializeField]
    private GameObject actionPlacementObject = null;
    [SerializeField]
    private GameObject targetPlacementObject = null;
    [SerializeField]
    private GameObject proclaimPlacementObject = null;

    [Header("Sprites")]
    [SerializeField]
    private Sprite wordPlacementSprite;
    [SerializeField]
    private Sprite verbPlacementSprite;
    [SerializeField]
    private Sprite wordBGSprite;
    [SerializeField]
    private Sprite verbBGSprite;

    // Number of commandment constructions parts = words + verbs + proclaim
    public enum CommandmentConstructionPart { Condition, Action, Target, Proclaim, Count, NoPart };

    /// <summary>
    /// Built in Start in the same order as the enum members Condition, Action, Target and Proclaim,
    /// so an enum value cast to int indexes its own slot.
    /// </summary>
    private Image[] partSlots;

    /// <summary>
    /// Starts as NoPart, so the first derived part always differs from it and is applied.
    /// </summary>
    private CommandmentConstructionPart currentPart = CommandmentConstructionPart.NoPart;
    /// <summary>
    /// Records every object highlighted through HighlightObject, so RemoveAllCurrentHighlights can
    /// switch all of them off again.
    /// </summary>
    private List<GameObject> currentHighlights = new List<GameObject>();
    /// <summary>
    /// Filled by the restriction helpers and read by IsWordCurrentlyRestricted; it is cleared
    /// whenever the words are enabled again.
    /// </summary>
    private List<Word> currentlyRestrictedWords = new List<Word>();

    /// <summary>
    /// Last condition, action and target seen on the command manager; CheckPartChange compares them
    /// with the live commandment to detect edits.
    /// </summary>
    private Word currentCondition;
    private Verb currentAction;
    private Word currentTarget;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// startOrdered means a start was requested but is waiting for Update; started means the
    /// session is running and time has been overridden.
    /// </summary>
    private bool startOrdered = false;
    private bool started = false;

    /// <summary>
    /// Snapshot of the tutorial option taken when the session starts; a later difference makes
    /// Update end the session.
    /// </summary>
    private bool tutorialOn;

    private Color nonFadedColor = Color.white;
    /// <summary>
    /// Copied from conditionBG's color in Start, so empty slots reuse whatever tint that background
    /// had.
    /// </summary>
    private Color fadedColor;
    /// <summary>
    /// Opening tag such as &lt;color=#RRGGBBAA&gt;; each use in the prompts is closed with
    /// &lt;/color&gt;.
    /// </summary>
    private string commandmentDescriptionColorHTML;

    /// <summary>
    /// Keys looked up through LocalizationUtility when the prompt texts are built.
    /// </summary>
    [Header("Localization")]
    [Header("- Titles")]
    public string localKeyTutorialTitle = "INSERT_KEY_HERE";
    public string localKeyWhoTitle = "INSERT_KEY_HERE";
    public string localKeyDoTitle = "INSERT_KEY_HERE";
    public string localKeyWhatTitle = "INSERT_KEY_HERE";
    public string localKeyWhereTitle = "INSERT_KEY_HERE";
    public string localKeyProclaimTitle = "INSERT_KEY_HERE";

    [Header("- Questions")]
    public string localKeyWhoQuestion = "INSERT_KEY_HERE";
    public string localKeyDoQuestionPost = "INSERT_KEY_HERE";
    public string localKeyWhatQuestionPre = "INSERT_KEY_HERE";
    public string localKeyWhereQuestionPre = "INSERT_KEY_HERE";
    public string localKeyWhereQuestionPost = "INSERT_KEY_HERE";
    public string localKeyProclaimRequest = "INSERT_KEY_HERE";

    /// <summary>
    /// Assigned only by Init and cleared in OnDestroy, so it is unset until Init has been called.
    /// </summary>
    public static CommandmentCreationHandholder instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Instance accessor that returns the static instance, which is not necessarily this object.
    /// </summary>
    public CommandmentCreationHandholder GetInstance()
    {
        return instance;
    }

    public void Init()
    {
        instance = this;
    }

    /// <summary>
    /// Shows all three slot images hidden, caches the faded color and the color tag, and subscribes
    /// to language changes. OnDestroy removes the subscription.
    /// </summary>
    private void Start()
    {        
        tutorialOn = Options.Tutorial;

        // Definitions
        conditionImage.enabled = false;
        actionImage.enabled = false;
        targetImage.enabled = false;
        partSlots = new Image[] { conditionSlot, actionSlot, targetSlot, proclaimImage };
        // Read before any slot has been recolored, so it captures the background's color as set in
        // the inspector.
        fadedColor = conditionBG.color;

        // Create commandment description color as html elements
        StringBuilder sb = StringBuilderPool.Instance.Borrow();
        // The builder comes from a shared pool, so it is released right after the string is
        // produced.
        commandmentDescriptionColorHTML = sb.Append("<color=#").Append(commandmentDescriptionColor.ToHexStringRGBA()).Append(">").ToString();
        StringBuilderPool.Instance.Release(sb);
        
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    }

    /// <summary>
    /// Makes the object active but keeps it invisible; the actual start, including the pause,
    /// happens in Update once no information page is open.
    /// </summary>
    public void StartHandHolding()
    {
        started = false;
        startOrdered = true;

        if (gameObject.activeSelf == false) {
            gameObject.SetActive(true);
        }

        ShowHandholder(false);
    }

    /// <summary>
    /// While a start is only pending, started is still false, so another toggle renews the request
    /// instead of cancelling it.
    /// </summary>
    public void ToggleFreeHandHolding()
    {
        if (started == false) {
            StartHandHolding();
        } else {
            EndHandHolding();
        }
    }

    /// <summary>
    /// The pause, speed override, panel block and highlights are undone only if Update really
    /// started the session. A pending start is simply dropped. The object is deactivated in every
    /// case, which also stops Update.
    /// </summary>
    public void EndHandHolding()
    {
        if (started) {
            startOrdered = false;
            started = false;
            informationPanel.BlockPanel(false);
            EnableAllWordsAndVerbs(true);
            RemoveAllCurrentHighlights();

            startOrdered = false;
            ShowHandholder(false);

            // Old speed is returned
            gameTimeSpeeds.PopOverrideSpeed();

            // Unpause
            PauseEvent.OnUnpause.Invoke();
        } else if (startOrdered) {
            startOrdered = false;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides by setting alpha, raycast blocking and interactivity together, so the hidden overlay
    /// neither shows nor catches input.
    /// </summary>
    private void ShowHandholder(bool show = true)
    {
        CanvasGroupCheck();
        canvasGroup.alpha = show ? 1 : 0;
        canvasGroup.blocksRaycasts = show;
        canvasGroup.interactable = show;
    }

    /// <summary>
    /// Fetches the CanvasGroup lazily, because ShowHandholder can run from StartHandHolding before
    /// this object's Start.
    /// </summary>
    private void CanvasGroupCheck()
    {
        if (canvasGroup == false) {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// The first block runs once per start request and the second runs every frame while the
    /// session is active.
    /// </summary>
    void Update()
    {
        // The start waits for any open information page to close, so the panel is not blocked
        // while a page is still showing.
        if (started == false && startOrdered && informationPanel.IsAnyPageOpen == false) {            

            tutorialOn = Options.Tutorial;
            started = true;
            startOrdered = false;
            informationPanel.BlockPanel(true);

            ShowHandholder(true);

            // Both calls are forced here, so slot images, texts and restrictions are rebuilt even
            // when the commandment has not changed since the last session.
            CheckPartChange(true);
            ApplyPartChange(true);

            // Stop time
            gameTimeSpeeds.PushOverrideSpeed(0);

            // Pause
            PauseEvent.OnPause.Invoke();
        }
        if (started) {
            // Check continuously whether tutorial is on or off, used to determine whether to continue or restart tutorial
            if (tutorialOn != Options.Tutorial) {
                // The snapshot is updated before ending, so the next session starts without
                // immediately ending again.
                tutorialOn = Options.Tutorial;
                EndHandHolding();
                return;
            }
            // Texts and highlights are recomputed only on frames where a slot value actually
            // changed.
            bool changed = CheckPartChange(false);
            if (changed) {
                ApplyPartChange();
            }
        }
    }

    /// <summary>
    /// Reports whether any of the three slots differs from the cached value and restyles every slot
    /// that changed. With force set, all three are restyled and true is returned. An unassigned
    /// slot gets the faded color and the placement sprite, while an assigned one gets full color,
    /// the background sprite and the sprite supplied by the command manager.
    /// </summary>
    private bool CheckPartChange(bool force)
    {
        bool change = false;
        if (currentCondition != cmdManager.currentCmd.foundation.condition || force) {
            currentCondition = cmdManager.currentCmd.foundation.condition;
            conditionImage.enabled = (currentCondition == Word.Unassigned) ? false : true;
            if (currentCondition != Word.Unassigned) {
                SetWordSlotColorByEmptiness(conditionBG, false);
                conditionBG.sprite = wordBGSprite;
                // Continuously set the condition sprite, so that expansion pills are taken into account
                conditionImage.sprite = cmdManager.GetWordSprite(currentCondition);
            } else {
                SetWordSlotColorByEmptiness(conditionBG, true);
                conditionBG.sprite = wordPlacementSprite;
            }
            change = true;
        }
        if (currentAction != cmdManager.currentCmd.foundation.action || force) {
            currentAction = cmdManager.currentCmd.foundation.action;
            actionImage.enabled = (currentAction == Verb.Unassigned) ? false : true;
            if (currentAction != Verb.Unassigned) {
                SetWordSlotColorByEmptiness(actionBG, false);
                actionBG.sprite = verbBGSprite;
                actionImage.sprite = cmdManager.GetVerbSprite(currentAction);
            } else {
                SetWordSlotColorByEmptiness(actionBG, true);
                actionBG.sprite = verbPlacementSprite;
            }
            change = true;
        }
        if (currentTarget != cmdManager.currentCmd.foundation.target || force) {
            currentTarget = cmdManager.currentCmd.foundation.target;
            targetImage.enabled = (currentTarget == Word.Unassigned) ? false : true;
            if (currentTarget != Word.Unassigned) {
                SetWordSlotColorByEmptiness(targetBG, false);
                targetBG.sprite = wordBGSprite;
                targetImage.sprite = cmdManager.GetWordSprite(currentTarget);
            } else {
                SetWordSlotColorByEmptiness(targetBG, true);
                targetBG.sprite = wordPlacementSprite;
            }
            change = true;
        }

        return change;
    }

    /// <summary>
    /// Picks the first missing element in the order condition, action, target. For example, with a
    /// condition and a target set but no action, the step is Action; a target is only counted once
    /// both earlier elements are present, and Proclaim is chosen when all three are set.
    /// </summary>
    private void ApplyPartChange(bool forceChange = false)
    {
        CommandmentConstructionPart partOfConstruction = CommandmentConstructionPart.NoPart;

        bool commandmentHasTargetAssigned = cmdManager.currentCmd.foundation.condition != Word.Unassigned
                                         && cmdManager.currentCmd.foundation.action != Verb.Unassigned
                                         && cmdManager.currentCmd.foundation.target != Word.Unassigned;

        bool commandmentHasActionAssigned = cmdManager.currentCmd.foundation.condition != Word.Unassigned
                                         && cmdManager.currentCmd.foundation.action != Verb.Unassigned;

        bool commandmentHasConditionAssigned = cmdManager.currentCmd.foundation.condition != Word.Unassigned;

        partOfConstruction = commandmentHasTargetAssigned ? CommandmentConstructionPart.Proclaim
                                              : (commandmentHasActionAssigned ? CommandmentConstructionPart.Target
                                              : (commandmentHasConditionAssigned ? CommandmentConstructionPart.Action
                                                 : CommandmentConstructionPart.Condition));

        // When the step is the same as before, the texts and highlights are left alone unless the
        // call is forced.
        if (partOfConstruction != currentPart || forceChange) {
            SetConstructionPart(partOfConstruction);
        }
    }

    /// <summary>
    /// The old highlights are cleared first, so that each step ends up with only the highlights for
    /// the new part. NoPart leaves nothing highlighted and keeps the previous texts.
    /// </summary>
    public void SetConstructionPart(CommandmentConstructionPart part)
    {
        currentPart = part;

        RemoveAllCurrentHighlights();

        if (part != CommandmentConstructionPart.NoPart) {
            UpdateTexts();
            SetWordRestrictionsByPart(part);
            UpdateImageScalesAndHighlights(part);
        }
    }

    private void UpdateTexts()
    {
        SetTextsByPartAndCommandmentSoFar(currentPart, cmdManager.currentCmd.foundation.condition,
                                          cmdManager.currentCmd.foundation.action, cmdManager.currentCmd.foundation.target);
    }

    /// <summary>
    /// Loops over the four slots only, up to Count. Passing NoPart matches none of them, so every
    /// slot is reset.
    /// </summary>
    public void UpdateImageScalesAndHighlights(CommandmentConstructionPart part)
    {
        for (int i = 0; i < (int)CommandmentConstructionPart.Count; i++) {
            if ((int)part != i) {
                partSlots[i].transform.localScale = Vector3.one;
                // Inactive slots are turned off directly on the highlighter rather than through
                // currentHighlights, because they may never have been recorded there.
                ObjectHighlighter.GetInstance().HighlightObject(partSlots[i].gameObject, false);
            } else {
                partSlots[i].transform.localScale = new Vector3(activeScale, activeScale, activeScale);
                HighlightObject(partSlots[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Builds the title and prompt for the given step from the localized keys, with the commandment
    /// so far shown in the description color. The pooled builder is released after every case,
    /// including the default case that writes nothing.
    /// </summary>
    private void SetTextsByPartAndCommandmentSoFar(CommandmentConstructionPart part, Word condition = Word.Unassigned,
                                                   Verb action = Verb.Unassigned, Word target = Word.Unassigned)
    {
        StringBuilder sb = StringBuilderPool.Instance.Borrow();
        switch (part) {
            case CommandmentConstructionPart.Condition:
                title.text = LocalizationUtility.GetTextValue(localKeyWhoTitle);
                explanation.text = LocalizationUtility.GetTextValue(localKeyWhoQuestion);
                break;
            case CommandmentConstructionPart.Action:
                title.text = LocalizationUtility.GetTextValue(localKeyDoTitle);
                sb.Append(LocalizationUtility.GetTextValue(localKeyWhatQuestionPre)).Append(" ").Append(commandmentDescriptionColorHTML);
                // Only the condition is passed, so the prompt shows just the subject, lowercased
                // to fit into the middle of the question.
                sb.Append(tabletGUI.CreateTextFromCommandment(condition, Verb.Unassigned, Word.Unassigned, true).ToLower());
                sb.Append("</color>");
                sb.Append(" ").Append(LocalizationUtility.GetTextValue(localKeyDoQuestionPost));
                explanation.text = sb.ToString();
                break;
            case CommandmentConstructionPart.Target:
                // Migrate and NotMigrate ask for a place, so they use the where-title and
                // where-question; every other verb uses the what-variants with a closing question
                // mark.
                bool isTargetPlace = action == Verb.Migrate || action == Verb.NotMigrate;
                title.text = isTargetPlace ? LocalizationUtility.GetTextValue(localKeyWhereTitle)
                                           : LocalizationUtility.GetTextValue(localKeyWhatTitle);
                sb.Append(isTargetPlace ? LocalizationUtility.GetTextValue(localKeyWhereQuestionPre)
                                        : LocalizationUtility.GetTextValue(localKeyWhatQuestionPre)).Append(" ").Append(commandmentDescriptionColorHTML);
                sb.Append(tabletGUI.CreateTextFromCommandment(condition, action, Word.Unassigned, true).ToLower());
                sb.Append("</color>");
                if (isTargetPlace) {
                    sb.Append(" ").Append(LocalizationUtility.GetTextValue(localKeyWhereQuestionPost));
                } else {
                    sb.Append("?");
                }
                // Removes commas and periods from the whole built prompt, including the localized
                // text around the commandment.
                sb.Replace(",", string.Empty); sb.Replace(".", string.Empty);
                explanation.text = sb.ToString();
                break;
            case CommandmentConstructionPart.Proclaim:
                title.text = LocalizationUtility.GetTextValue(localKeyProclaimTitle);
                sb.Append(LocalizationUtility.GetTextValue(localKeyProclaimRequest)).Append("\n");
                sb.Append(commandmentDescriptionColorHTML);
                // Unlike the earlier steps, the full commandment is shown without lowercasing or
                // punctuation removal.
                sb.Append(tabletGUI.CreateTextFromCommandment(condition, action, target, true));
                sb.Append("</color>");
                explanation.text = sb.ToString();
                break;
            default:
                break;
        }
        StringBuilderPool.Instance.Release(sb);
    }

    private void SetWordSlotColorByEmptiness(Image image, bool empty)
    {
        image.color = empty ? fadedColor : nonFadedColor;
    }

    /// <summary>
    /// Highlights the placement object of the given part and records it for later removal. Any part
    /// other than the four steps returns without highlighting.
    /// </summary>
    public void SetWordRestrictionsByPart(CommandmentConstructionPart part)
    {
        switch (part) {
            case CommandmentConstructionPart.Condition:
                HighlightObject(conditionPlacementObject);
                // No restrictions
                break;
            case CommandmentConstructionPart.Action:
                HighlightObject(actionPlacementObject);
                break;
            case CommandmentConstructionPart.Target:
                HighlightObject(targetPlacementObject);
                break;
            case CommandmentConstructionPart.Proclaim:
                HighlightObject(proclaimPlacementObject);
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Highlights the tablet object for a word only when the word array returns one for it.
    /// </summary>
    private void HighlightWordInTablet(Word word)
    {
        GameObject requestedWord = wordArray.GetGameObjectByWordFromSorted(word);
        if (requestedWord) {
            HighlightObject(requestedWord);
        }
    }

    /// <summary>
    /// Despite the Restrict names, passing true enables everything and passing false disables
    /// everything.
    /// </summary>
    private void EnableAllWordsAndVerbs(bool enable = true)
    {
        RestrictAllWords(enable);
        RestrictAllVerbs(enable);
    }

    private void RestrictAllWords(bool enable = true)
    {
        currentlyRestrictedWords.Clear();
        // Steps the int value by 0x10000 from Desert through Berries inclusive, so only values on
        // that stride are touched. Words are recorded as restricted only when disabling, and the
        // list is cleared first, so enabling leaves it empty.
        for (int word = (int)Word.Desert; word <= (int)Word.Berries; word += 0x10000) {
            Word foundationWord = (Word)word;
            if (enable == false) {
                currentlyRestrictedWords.Add(foundationWord);
            }
            wordArray.EnableWord(foundationWord, enable);
        }
    }

    private void RestrictAllVerbs(bool enable = true)
    {
        int verbIterator = 5;
        // Walks the verb values upward from 1 to NotDistribute. When i reaches 5 it jumps to
        // NotProduce and handles that value at once, so the values from 6 up to just below
        // NotProduce are skipped.
        for (int verb = (int)Verb.NotDistribute, i = 1; i <= verb; i++) {
            verbArray.EnableVerb((Verb)i, enable);
            if (i == verbIterator) {
                i = (int)Verb.NotProduce;
                verbArray.EnableVerb((Verb)i, enable);
            }
        }
    }

    /// <summary>
    /// Goes over every entry in the word array instead of a fixed value range, enabling only theOne
    /// and recording all other words as restricted.
    /// </summary>
    private void RestrictAllWordsExceptOne(Word theOne)
    {
        currentlyRestrictedWords.Clear();
        for (int i = 0; i < wordArray.words.Length; i++) {
            Word word = wordArray.words[i].word;
            bool enable = word == theOne;
            if (enable == false) {
                currentlyRestrictedWords.Add(word);
            }
            wordArray.EnableWord(word, enable);
        }
    }

    /// <summary>
    /// Uses the same skipping walk as RestrictAllVerbs, enabling only the verb equal to theOne and
    /// disabling all the others.
    /// </summary>
    private void DisableAllVerbsExceptOne(Verb theOne)
    {
        int verbIterator = 5;
        for (int v = (int)Verb.NotDistribute, i = 1; i <= v; i++) {
            Verb verb = (Verb)i;
            verbArray.EnableVerb(verb, verb == theOne ? true : false);
            if (i == verbIterator) {
                i = (int)Verb.NotProduce;
                verb = (Verb)i;
                verbArray.EnableVerb(verb, verb == theOne ? true : false);
            }
        }
    }

    /// <summary>
    /// This is a linear search of the list, and it is true only for words disabled by the
    /// restriction helpers since the last clear.
    /// </summary>
    public bool IsWordCurrentlyRestricted(Word theWord)
    {
        return currentlyRestrictedWords.Contains(theWord);
    }

    /// <summary>
    /// Every call appends to currentHighlights, even when the object is already in it, and
    /// RemoveAllCurrentHighlights then switches it off once per entry.
    /// </summary>
    private void HighlightObject(GameObject _object)
    {
        ObjectHighlighter.GetInstance().HighlightObject(_object, true);
        currentHighlights.Add(_object);
    }

    /// <summary>
    /// Un-highlights the objects in recording order and then clears the list, so a second call does
    /// nothing.
    /// </summary>
    private void RemoveAllCurrentHighlights()
    {
        for (int i = 0; i < currentHighlights.Count; i++) {
            ObjectHighlighter.GetInstance().HighlightObject(currentHighlights[i], false);
        }
        currentHighlights.Clear();
    }

    // If language is changed afterwards, HandHolder texts are also refreshed
    private void OnChangeLanguage(LanguageManager languageManager)
    {
        // Rebuilds texts for the stored step only; if the step is still NoPart, the switch writes
        // nothing.
        UpdateTexts();
    }

    private void OnDestroy()
    {
        // The check avoids reaching LanguageManager.Instance during teardown when no manager
        // exists anymore.
        if (LanguageManager.HasInstance) {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
        instance = null;
    }
}
