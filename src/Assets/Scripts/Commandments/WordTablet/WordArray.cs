/*
 * Builds a grid of word buttons under this transform and keeps them in step with word discovery.
 * Each Item gets a background slot (parentObj), a button inside it (obj) and a word image inside
 * the button (childObj). On enable and on each non-start discovery, SortWords pours the words
 * listed in wordOrder into the items, shows discovered ones, blanks undiscovered ones and
 * highlights newly shown ones until hovered or the tablet closes. wordDic maps a word to its
 * button for lookups. Init wires discovery and builds the grid and wordDic; EnableWord and the
 * lookup methods call it first if Awake has not run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;
using UnityEngine.UI;

public class WordArray : MonoBehaviour {
  /// <summary>
  /// Chooses how EnableItem turns a button off: Active deactivates its GameObject, Interactable
  /// keeps it shown but switches off its CmdButton and Selectable.
  /// </summary>
  private enum Mode {
    Active,
    Interactable
  }

  [SerializeField]
  private Mode mode;
  [Tooltip("How many words per row")]
  public int wordsPerRow = 5;
  [Tooltip("Should one item be removed every other row?")]
  public bool oneLessUnevenRows = true;
  [Tooltip("The horizontal spacing between each word")]
  public float horizontalSpacing = 100f;
  [Tooltip("The amount of extra horizontal space between words. Added to the normal spacing, used for the larger gaps")]
  public float horizontalSpacingExtra = 32.5f;
  [Tooltip("The vertical spacing between rows")]
  public float verticalSpacing = 70f;
  [SerializeField]
  Vector2 startPosition = new Vector2(-420, 70); //The start (and reset) position of the buttons. The buttons always wrap back to this start position.

  /// <summary>
  /// Grid slots in layout order; SortWords overwrites their word and key from wordOrder at matching
  /// indices.
  /// </summary>
  public Item[] words;
  /// <summary>
  /// Paired with words by index; Zip stops at the shorter array, so slots past its end are not
  /// reassigned.
  /// </summary>
  [SerializeField]
  private Word[] wordOrder;
  /// <summary>
  /// Holds the same Item instances as words once SortWords has run; EnableWord, DisableUnableWords
  /// and GetGameObjectByWordFromSorted search this array.
  /// </summary>
  Item[] sortedWords;
  [SerializeField]
  private CommandmentManager commandmentManager = null;
  [SerializeField]
  private TooltipGraphic tooltip = null;
  [SerializeField]
  private Font font = null;
  [SerializeField]
  private Notifier notifyer = null;

  /// <summary>
  /// Word to button object; SortWords sets undiscovered words' entries to null, so a present key
  /// can still yield null.
  /// </summary>
  Dictionary<Word, GameObject> wordDic;

  /// <summary>
  /// hasCreatedWords makes the grid get built once; isInitialized stops Awake and the public
  /// methods from subscribing to discovery twice.
  /// </summary>
  bool hasCreatedWords = false;
  bool isInitialized = false;
  /// <summary>
  /// One shared, inactive shadow image handed to every CmdButton that CreateWordGameObject builds.
  /// </summary>
  GameObject shadow;

  WordDiscovery wordDiscovery;

  /// <summary>
  /// Items currently highlighted through ObjectHighlighter; HighlightNewWord keeps each in the list
  /// at most once.
  /// </summary>
  private List<Item> highlightedItems = new List<Item>();

  /// <summary>
  /// Re-applies discovery state, then plays the tab-change sound.
  /// </summary>
  private void SwitchDiscoveredUndiscovered() {
    SortWords();
    SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletChangeTab);
  }

  [Serializable]
  public class Item {
    public Word word;
    public string key;
    [NonSerialized]
    public GameObject obj, parentObj, childObj;
  }

  /// <summary>
  /// Skips Init when a public method already ran it before Awake.
  /// </summary>
  void Awake() {
    if (!isInitialized) {
      Init();
    }
  }

  /// <summary>
  /// Removes the handler that Init added.
  /// </summary>
  void OnDestroy() {
    if (wordDiscovery) {
      wordDiscovery.OnWordDiscovered -= OnWordDiscovered;
    }
  }

  private void OnEnable() {
    // Refreshes the grid each time the array is enabled and clears the count of discoveries
    // gathered while it was hidden.
    SortWords();
    if (notifyer) {
      notifyer.Notifications = 0;
    }
  }

  private void OnDisable() {
    // Don't want tablet to highlight the same objects every time it opens, so get rid highlights
    var itemsToRemove = ListPool<Item>.Instance.Borrow();
    // Iterates a pooled copy because HighlightNewWord removes items from highlightedItems, and
    // changing a List during its own ForEach throws.
    itemsToRemove.AddRange(highlightedItems);
    itemsToRemove.ForEach(i => HighlightNewWord(i, false));
    highlightedItems.Clear();
    ListPool<Item>.Instance.Release(itemsToRemove);
  }

  public void Init() {
    isInitialized = true;
    // Keeps a WordDiscovery assigned earlier, else falls back to the singleton.
    if (!wordDiscovery) {
      wordDiscovery = WordDiscovery.instance;
    }
    wordDiscovery.OnWordDiscovered += OnWordDiscovered;
    sortedWords = Memory.NewArray<Item>(words.Length);
    Array.Copy(words, sortedWords, words.Length);

    //Only create words etc the first time the commandments are open, might make things a bit faster
    if (!hasCreatedWords) {
      CreateWordShadow();
      CreateWords();
      // LoadDictionary must follow CreateWords, since it stores each item's obj, which CreateWords
      // creates.
      LoadDictionary();
      hasCreatedWords = true;
    }
  }

  void Start() {
    //Make sure the word button shadow is the first sibling (aka the button will be rendered on top of the shadow)
    shadow.transform.SetAsFirstSibling();
  }

  void SortWords() {
    Array.Copy(words, sortedWords, words.Length);
    // Zip pairs words[k] with wordOrder[k] and SetWord writes the word onto that item and enables
    // its button; ToList runs this at once, before the discovery checks below read item.word.
    // Slots blanked to Unassigned by an earlier sort get their word back here.
    var sortedList = words
      .Zip(wordOrder.Select(ps => ps), (i, w) => SetWord(w, i))
      .ToList();

    var discoverdWords = words.Where(w => wordDiscovery.IsWordDiscovered(w.word));
    var unDiscoverdWords = words.WhereNot(w => wordDiscovery.IsWordDiscovered(w.word));

    var highlights = ListPool<Item>.Instance.Borrow();
    discoverdWords.ToList().ForEach(i => {
      var parentImg = i.parentObj.GetComponent<Image>();
      var bgImg = i.obj.GetComponent<Image>();
      var childImg = i.childObj.GetComponent<Image>();
      if (!wordDiscovery.IsStartWord(i.word)) {
        // A disabled background image means the slot was blank before this sort, so the word is
        // newly shown; start words are left unhighlighted.
        var newWord = !bgImg.enabled;
        if (newWord) {
          highlights.Add(i);
        }
      }
      parentImg.enabled = true;
      childImg.enabled = true;
      bgImg.enabled = true;
      i.obj.GetComponent<CmdButton>().enabled = true;
      i.obj.GetComponent<Button>().enabled = true;
    });
    // Undiscovered slots keep their background but hide the button and word image, set their
    // wordDic entry to null and lose their word until the next Zip restores it.
    unDiscoverdWords.ToList().ForEach(i => {
      var parentImg = i.parentObj.GetComponent<Image>();
      var bgImg = i.obj.GetComponent<Image>();
      var childImg = i.childObj.GetComponent<Image>();
      parentImg.enabled = true;
      childImg.enabled = false;
      bgImg.enabled = false;
      i.obj.GetComponent<CmdButton>().enabled = false;
      i.obj.GetComponent<Button>().enabled = false;
      if (i.word != Word.Unassigned && wordDic.ContainsKey(i.word)) {
        wordDic[i.word] = null;
      }
      i.word = Word.Unassigned;
    });

    // Done after the above foreach, so that it gets the correct item.obj's, etc
    highlights.ForEach(i => HighlightNewWord(i, true));

    ListPool<Item>.Instance.Release(highlights);
    // Zip yields the items of words in order, so sortedWords ends up matching words.
    sortedWords = sortedList.ToArray();
  }

  /// <summary>
  /// Switches ObjectHighlighter on or off for the slot background; the highlightedItems check makes
  /// a repeated call in either direction do nothing.
  /// </summary>
  void HighlightNewWord(Item item, bool highlight = true) {
    if (highlight) {
      if (!highlightedItems.Contains(item)) {
        ObjectHighlighter.GetInstance().HighlightObject(item.parentObj);
        highlightedItems.Add(item);
      }
    } else if (highlightedItems.Contains(item)) {
      ObjectHighlighter.GetInstance().HighlightObject(item.parentObj, false);
      highlightedItems.Remove(item);
    }
  }

  /// <summary>
  /// Lays out one slot per item, row by row from startPosition. Odd rows shift right by half a
  /// spacing and, with oneLessUnevenRows, hold one word fewer. The extra gap follows every odd
  /// overall index s, not every second word of a row. With the defaults, row 0 puts s=0..4 at x
  /// -420, -320, -187.5, -87.5, 45, and row 1 starts at x -370, y 0.
  /// </summary>
  void CreateWords() {
    Vector2 pos = startPosition;
    int s = 0;
    int length = words.Length;
    for (int rowi = 0; s < length; rowi++) {
      bool isEvenRow = rowi % 2 == 0;
      int rowwordcount = wordsPerRow;
      if (!isEvenRow) {
        pos.x += horizontalSpacing / 2;
        if (oneLessUnevenRows) {
          rowwordcount--;
        }
      }
      for (int wi = 0; wi < rowwordcount && s < length; s++, wi++) {

        words[s].obj = CreateWordGameObject(words[s], pos);

        pos.x += horizontalSpacing;
        if (s % 2 != 0) {
          pos.x += horizontalSpacingExtra;
        }
      }
      pos.x = startPosition.x;
      pos.y -= verticalSpacing;
    }
  }

  GameObject CreateWordGameObject(Item item, Vector2 position) {
    // Builds a three-level hierarchy: a background holding the button, which holds the word image
    // as child 0. SetWord relies on that shape through GetChild(0) and transform.parent.
    var wordbuttonobject = new GameObject(item.word.ToString(), new Type[] {
      typeof (Image), typeof (Button), typeof (CmdButton), typeof (Tooltip), typeof (LocalizedTooltip), typeof (CanvasGroup), typeof (OnHoverAction)
    });
    var tooltipcomponent = wordbuttonobject.GetComponent<Tooltip>();
    tooltipcomponent.tooltip = tooltip;
    tooltipcomponent.positionRef = Tooltip.PositionRef.Center;
    var localizedtooltipcomponent = wordbuttonobject.GetComponent<LocalizedTooltip>();
    localizedtooltipcomponent.SetKey(item.key);
    var wordbutton = wordbuttonobject.GetComponent<RectTransform>();
    wordbutton.SetParent(transform, true);
    wordbutton.localPosition = position;
    wordbutton.localScale = new Vector3(1, 1, 1);
    wordbutton.localRotation = Quaternion.identity;
    var cmdbutton = wordbuttonobject.GetComponent<CmdButton>();
    cmdbutton.ID = item.word.ToString();
    cmdbutton.isVerb = false;
    cmdbutton.commandmentManager = commandmentManager;
    cmdbutton.shadow = shadow;
    var buttonimg = wordbuttonobject.GetComponent<Image>();
    buttonimg.sprite = Values.commandment.wordBackgroundSprite;
    var buttoncanvasgroup = wordbuttonobject.GetComponent<CanvasGroup>();
    buttoncanvasgroup.ignoreParentGroups = true;
    var wordbackgroundobject = new GameObject(item.word.ToString(), new Type[] {
      typeof (Image), typeof (CanvasGroup)
    });
    item.parentObj = wordbackgroundobject;
    var wordbackground = wordbackgroundobject.GetComponent<RectTransform>();
    // The button moves under the background so that its local position (0,0,-1), set below,
    // centres it in the 105x105 slot.
    wordbutton.SetParent(wordbackground, true);
    wordbackground.SetParent(transform, true);
    wordbackground.localPosition = position;
    wordbackground.sizeDelta = new Vector2(105, 105);
    wordbackground.localScale = new Vector3(1, 1, 1);
    wordbackground.localRotation = Quaternion.identity;
    wordbutton.localPosition = new Vector3(0, 0, -1);
    wordbutton.sizeDelta = new Vector2(88, 88);
    wordbutton.localScale = new Vector3(1, 1, 1);
    wordbutton.localRotation = Quaternion.identity;
    var buttonbackground = wordbackgroundobject.GetComponent<Image>();
    buttonbackground.sprite = Values.commandment.wordUndiscoveredSlotSprite;
    var buttonbgcanvasgroup = wordbackgroundobject.GetComponent<CanvasGroup>();
    buttonbgcanvasgroup.blocksRaycasts = true;
    buttonbgcanvasgroup.interactable = true;

    var hovercomp = wordbuttonobject.GetComponent<OnHoverAction>();
    // Hovering a highlighted button clears its highlight.
    hovercomp.Setup(() => HighlightNewWord(item, false));

    var wordimageobject = new GameObject("Word", new [] {
      typeof (Image), typeof (CopyButtonGraphicAlpha)
    });
    item.childObj = wordimageobject;
    var wordimage = wordimageobject.GetComponent<RectTransform>();
    wordimage.SetParent(wordbuttonobject.transform, true);
    wordimage.localPosition = new Vector3(0, 0, -1);
    wordimage.sizeDelta = new Vector2(88, 88);
    wordimage.localScale = new Vector3(1, 1, 1);
    wordimage.localRotation = Quaternion.identity;

    var wordtexture = wordimageobject.GetComponent<Image>();
    if (item.word != Word.Unassigned) {
      wordtexture.sprite = commandmentManager.GetWordSprite(item.word);
      wordbutton.sizeDelta = wordtexture.sprite.rect.size;
    }

    var wbtn = wordbuttonobject.GetComponent<Button>();
    wbtn.onClick.AddListener(cmdbutton.OnButtonClick);
    wbtn.navigation = new Navigation { mode = Navigation.Mode.None };

    var baseComponent = wordimageobject.GetComponent<CopyButtonGraphicAlpha>();
    baseComponent.targetButton = wbtn;
    wbtn.colors = new ColorBlock {
      normalColor = new Color32(255, 255, 255, 255),
        highlightedColor = new Color32(210, 210, 210, 255),
        pressedColor = new Color32(171, 171, 171, 255),
        disabledColor = new Color32(141, 146, 146, 128),
        colorMultiplier = 1f,
        fadeDuration = .1f
    };
    wordbutton.sizeDelta = new Vector2(88, 88);
    wordbutton.localScale = new Vector3(1, 1, 1);

    //Disable buttons that are empty
    if (item.word == Word.Unassigned || item.word == Word.WordMask) {
      wordbuttonobject.SetActive(false);
    }
    return wordbuttonobject;
  }

  /// <summary>
  /// Returns the item untouched for Unassigned, WordMask or a slot without a button; otherwise
  /// renames the button, refreshes its tooltip, ID and sprites, enables it and points wordDic at
  /// it. The key comes from the upper-cased enum name, e.g. Word.Happy gives
  /// WORDTABLET_WORD_TOOLTIP_HAPPY.
  /// </summary>
  Item SetWord(Word word, Item item) {
    if (word == Word.Unassigned || word == Word.WordMask || item.obj == null) {
      return item;
    }
    string wordName = word.ToString();
    item.key = "WORDTABLET_WORD_TOOLTIP_" + wordName.ToUpper();
    item.word = word;
    item.obj.name = wordName;

    var wordbuttonobject = item.obj;
    var tooltipcomponent = wordbuttonobject.GetComponent<Tooltip>();
    tooltipcomponent.tooltip = tooltip;
    var localizedtooltipcomponent = wordbuttonobject.GetComponent<LocalizedTooltip>();
    localizedtooltipcomponent.SetKey(item.key);
    var cmdbutton = wordbuttonobject.GetComponent<CmdButton>();
    cmdbutton.ID = wordName;
    var buttonimg = wordbuttonobject.GetComponent<Image>();
    buttonimg.sprite = Values.commandment.wordBackgroundSprite;

    var wordimageobject = wordbuttonobject.transform.GetChild(0).gameObject; //Get the menubutton word child of the cmd wordbutton
    var wordtexture = wordimageobject.GetComponent<Image>();
    if (item.word != Word.Unassigned) {
      wordtexture.sprite = commandmentManager.GetWordSprite(item.word);
    }

    var wordbackgroundobject = wordbuttonobject.transform.parent.gameObject;
    var buttonbackground = wordbackgroundobject.GetComponent<Image>();
    var wordbackground = wordbackgroundobject.GetComponent<RectTransform>();
    wordbackground.sizeDelta = new Vector2(105, 105);
    wordbackground.localScale = new Vector3(1, 1, 1);

    EnableItem(item, true);

    // wordDic stays null until LoadDictionary has run.
    if (wordDic != null) {
      if (wordDic.ContainsKey(word)) {
        wordDic[word] = item.obj;
      } else {
        wordDic.Add(word, item.obj);
      }
    }

    return item;
  }

  /// <summary>
  /// The shadow starts inactive and is not a raycast target, so it doesn't catch clicks meant for
  /// buttons.
  /// </summary>
  void CreateWordShadow() {
    shadow = new GameObject("WordShadow");
    var img = shadow.AddComponent<Image>();
    img.sprite = Values.commandment.wordShadowSprite;
    img.raycastTarget = false;
    RectTransform shadowrt = shadow.GetComponent<RectTransform>();
    shadowrt.sizeDelta = new Vector2(93, 93);
    shadowrt.SetParent(transform, true);
    shadowrt.localScale = new Vector3(1, 1, 1);
    shadowrt.localRotation = Quaternion.identity;
    shadow.SetActive(false);
  }

  /// <summary>
  /// Builds wordDic once; later calls return at once. WordMask slots only log a warning, Unassigned
  /// ones are skipped, and a word appearing twice makes Add throw.
  /// </summary>
  void LoadDictionary() {
    if (wordDic != null) {
      return;
    }

    int length = words.Length;
    wordDic = new Dictionary<Word, GameObject>(length);
    for (int i = 0; i < length; i++) {
      Item item = words[i];
      if (item.word == Word.WordMask) {
        Debug.LogWarningFormat("WordArray element {0} is {1}!", i, item.word);
      } else if (item.word != Word.Unassigned) {
        wordDic.Add(item.word, item.obj);
      }
    }
  }

  /// <summary>
  /// Loads wordDic first, then toggles only the first slot in sortedWords holding the word; nothing
  /// changes if none does.
  /// </summary>
  public void EnableWord(Word word, bool enable) {
    if (!isInitialized) {
      Init();
    }
    LoadDictionary();

    for (int i = 0; i < sortedWords.Length; i++) {
      if (word == sortedWords[i].word) {
        EnableItem(sortedWords[i], enable);
        break;
      }
    }
  }

  void EnableItem(Item item, bool enable) {
    if (!hasCreatedWords) {
      CreateWordShadow();
      CreateWords();
      hasCreatedWords = true;
    }

    var button = item.obj;
    if (!button) {
      Debug.LogWarning("item has no object");
    }
    // Active switches the whole button's active state; Interactable keeps it visible but toggles
    // its CmdButton component and its Selectable's interactability.
    switch (mode) {
    case Mode.Active:
      button.SetActive(enable);
      break;
    case Mode.Interactable:
      var selectable = button.GetComponent<Selectable>();
      button.GetComponent<CmdButton>().enabled = enable;
      if (selectable) {
        selectable.SetInteractable(enable);
      }
      break;
    }
  }

  /// <summary>
  /// Re-enables every slot, then disables the chosen word and the words it excludes: Happy/Unhappy,
  /// Old/Young and Hungry/Overfed block each other, and any of Savannah, Desert or Jungle blocks
  /// all three. E.g. Old disables Old and Young.
  /// </summary>
  public void DisableUnableWords(Word word) {
    for (int i = 0; i < sortedWords.Length; i++) {
      EnableItem(sortedWords[i], true);
    }

    EnableWord(word, false);
    if (word == Word.Happy) {
      EnableWord(Word.Unhappy, false);
    }
    if (word == Word.Unhappy) {
      EnableWord(Word.Happy, false);
    }
    if (word == Word.Old) {
      EnableWord(Word.Young, false);
    }
    if (word == Word.Young) {
      EnableWord(Word.Old, false);
    }
    if (word == Word.Hungry) {
      EnableWord(Word.Overfed, false);
    }
    if (word == Word.Overfed) {
      EnableWord(Word.Hungry, false);
    }
    if (word == Word.Savannah || word == Word.Desert || word == Word.Jungle) {
      EnableWord(Word.Savannah, false);
      EnableWord(Word.Desert, false);
      EnableWord(Word.Jungle, false);
    }
  }

  /// <summary>
  /// Reads sortedWords as it stands, without resorting; returns null when no slot holds w.
  /// </summary>
  public GameObject GetGameObjectByWordFromSorted(Word w) {
    if (!isInitialized) {
      Init();
    }

    return sortedWords
      .Where(i => i.word == w)
      .Select(i => i.obj)
      .FirstOrDefault();
  }

  /// <summary>
  /// Resorts first so wordDic reflects current discovery; returns null for a word with no entry.
  /// </summary>
  public GameObject GetGameObjectByWord(Word p_word) {
    if (!isInitialized) {
      Init();
    }

    SortWords();
    // When wordtablet is closing, itemclick require a gameobject to be returned from this function even though it can be a stale object returned from wordDic
    if (wordDic != null && wordDic.ContainsKey(p_word)) {
      return wordDic[p_word];
    }

    return null;
  }

  /// <summary>
  /// Start words are ignored; the notification count only grows while the array is hidden, and
  /// OnEnable resets it.
  /// </summary>
  void OnWordDiscovered(Word word) {
    if (wordDiscovery.IsStartWord(word)) {
      return;
    }
    if (notifyer && !gameObject.activeInHierarchy) {
      notifyer.Notifications++;
    }
    SortWords();
  }
}
