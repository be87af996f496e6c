/*
 * Keeps a capped, newest-first list of bulletin messages, shows each accepted one briefly in a
 * pop-up, and shows all of them in a list panel on request. AddMessage filters by the categories
 * enabled in Options, inserts at the front and trims the oldest past maxMessageCount. It then
 * either refreshes the open list or shows the pop-up and raises the unread counter. Update ticks
 * every stored message and hides the pop-up once its timer reaches newMessageTime in unscaled
 * time, while LateUpdate resizes the pop-up a frame after it is filled. UpdateMessageListToUI
 * keeps one spawned BulletinMessageUI per stored message under messageListParent, index for index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BulletinBoard : MonoBehaviour
{
  public const float SoundEffectCooldown = 2f;
  [Header("New Message")]
  [SerializeField]
  private float newMessageTime = 5f;
  [SerializeField]
  private GameObject messageUIPrefab;
  [SerializeField]
  private GameObject newMessageUIPrefab;
  [SerializeField]
  private Text messageCountText;
  [SerializeField]
  private RectTransform newMessageParent;
  [SerializeField]
  private float newMessageBonusWidth;
  [SerializeField]
  private CanvasGroupController newMessageCanvasControl;
  [Header("Message List")]
  [SerializeField]
  private Transform messageListParent;
  [SerializeField]
  private Animator listPanelAnimator;
  [Space]
  public int maxMessageCount = 10;
  [Space(5.0f)]
  public Sprite followerSprite;
  [Space(5.0f)]
  public Sprite associationSprite;
  public Sprite cmdLikeSprite;
  public Sprite cmdDislikeSprite;
  public Sprite cmdNeutralSprite;
  [Space(5.0f)]
  public Sprite rainSeasonSprite;
  public Sprite drySeasonSprite;
  public Sprite temperateSeasonSprite;
  [Space(5.0f)]
  public Sprite influenceSprite;
  [Header("Sprites (sizes are percentages. 0.1 = 10%)")]
  public float wordSpriteSize = 1f;
  public float citySymbolSpriteSize = 1f;
  public float followerSpriteSize = 1f;
  public float cmdJudgementSpriteSize = 1f;
  public float seasonsSpriteSize = 1f;
  public float influenceSpriteSize = 1f;
  /// <summary>
  /// Index 0 holds the newest message, because AddMessage inserts at the front.
  /// </summary>
  private List<BulletinMessage> messages = Memory.New<List<BulletinMessage>>();
  private List<BulletinMessageUI> messageUIs = Memory.New<List<BulletinMessageUI>>();
  [Header("References")]
  [SerializeField]
  private EscapeMenuItem escapeMenu;
  [SerializeField]
  private BulletinMessageUI newMessageUI;
  private Timer newMessageTimer = new Timer();
  /// <summary>
  /// Stays false until the first LateUpdate, so AddMessage drops any message sent before the board
  /// has run one frame.
  /// </summary>
  private bool activated;
  private bool showingNewMessage;
  private bool adjustFrameWasSkipped;
  private bool adjustNewMessageHeight;
  private bool showingList;
  private int unreadMessageCount;
  private List<BulletinMessage.MessageCategory> enabledCategories = Memory.New<List<BulletinMessage.MessageCategory>>();

  public static BulletinBoard instance { get; private set; }

  public bool IsMessageListOpen => this.showingList;

  private void Awake() => BulletinBoard.instance = this;

  private void Start()
  {
    this.newMessageCanvasControl.Hide(0.0f);
    this.UpdateCategoryFiltersToOptions();
  }

  private void OnEnable()
  {
    if (this.showingList)
      return;
    this.listPanelAnimator.gameObject.SetActive(false);
  }

  private void OnDestroy() => BulletinBoard.instance = null;

  private void LateUpdate()
  {
    if (!this.activated)
      this.activated = true;
    if (!this.showingNewMessage || !this.adjustNewMessageHeight)
      return;
    // The width is applied on the second LateUpdate after SetAndShowNewMessage, so the new
    // description text has a frame to be laid out before its width is read. Example: a 400-wide
    // description with newMessageBonusWidth 20 gives 400 / 2 + 20 = 220, with the height kept.
    if (!this.adjustFrameWasSkipped)
    {
      this.adjustFrameWasSkipped = true;
    }
    else
    {
      this.newMessageParent.sizeDelta = new Vector2(this.newMessageUI.GetDescriptionTextWidth() / 2f + this.newMessageBonusWidth, this.newMessageParent.sizeDelta.y);
      this.adjustNewMessageHeight = false;
    }
  }

  public void UpdateCategoryFiltersToOptions()
  {
    this.enabledCategories.Clear();
    if (Options.EnableCityBulletin)
      this.enabledCategories.Add(BulletinMessage.MessageCategory.City);
    if (Options.EnableFollowerBulletin)
      this.enabledCategories.Add(BulletinMessage.MessageCategory.Follower);
    if (Options.EnableCommandmentBulletin)
      this.enabledCategories.Add(BulletinMessage.MessageCategory.Commandment);
    if (Options.EnableNatureBulletin)
      this.enabledCategories.Add(BulletinMessage.MessageCategory.Nature);
    if (Options.EnableProjectBulletin)
      this.enabledCategories.Add(BulletinMessage.MessageCategory.Project);
    this.UpdateMessageListToFilters();
  }

  private void UpdateMessageListToFilters()
  {
    for (int index = 0; index < this.messages.Count; ++index)
    {
      BulletinMessage message = this.messages[index];
      // Decrementing index after RemoveAt makes the loop revisit the slot the next element slid
      // into; for [City, Nature, City] with City disabled it removes index 0, checks Nature at
      // index 0 again, then removes the last entry.
      if (!this.enabledCategories.Contains(message.category))
        this.messages.RemoveAt(index--);
    }
    if (!this.showingList)
      return;
    this.UpdateMessageListToUI();
  }

  public void AddMessage(BulletinMessage message)
  {
    if (!this.activated || !this.enabledCategories.Contains(message.category))
      return;
    this.messages.Insert(0, message);
    // With maxMessageCount 10, the 11th insert drops the entry at the end, which is the oldest;
    // RemoveMessage also resyncs the list UI.
    if (this.messages.Count > this.maxMessageCount)
      this.RemoveMessage(this.messages.Last<BulletinMessage>());
    // The pop-up and unread counting only happen while the list is closed; an open list just gains
    // the new entry at its top.
    if (this.showingList)
    {
      this.UpdateMessageListToUI();
    }
    else
    {
      this.SetAndShowNewMessage(message);
      this.IncrementUnread();
    }
  }

  private void Update()
  {
    foreach (BulletinMessage message in this.messages)
      message.Update();
    // Unscaled time keeps the pop-up duration independent of Time.timeScale.
    if (!this.showingNewMessage || !this.newMessageTimer.AddTime(Time.unscaledDeltaTime))
      return;
    this.HideNewMessage();
  }

  public void SetAndShowNewMessage(BulletinMessage message)
  {
    this.newMessageUI.SetToMessage(message, false, false);
    this.adjustNewMessageHeight = true;
    this.adjustFrameWasSkipped = false;
    this.newMessageCanvasControl.Show(1f);
    this.showingNewMessage = true;
    this.newMessageTimer.delay = this.newMessageTime;
    this.newMessageTimer.Reset();
  }

  public void HideNewMessage()
  {
    this.showingNewMessage = false;
    this.newMessageCanvasControl.Hide(1f);
  }

  public void ToggleMessageList()
  {
    // Entry objects are switched on before opening and off only after closing, so they are
    // inactive whenever the list is closed.
    if (!this.showingList)
    {
      foreach (BulletinMessageUI messageUi in this.messageUIs)
        messageUi.gameObject.SetActive(true);
    }
    this.ShowMessageList(!this.showingList);
    if (this.showingList)
      return;
    foreach (BulletinMessageUI messageUi in this.messageUIs)
      messageUi.gameObject.SetActive(false);
  }

  public void ShowMessageList(bool open)
  {
    if (open)
    {
      this.listPanelAnimator.gameObject.SetActive(true);
      this.UpdateMessageListToUI();
      // Opening the list counts as reading everything, so the badge drops to 0 and the pop-up is
      // hidden.
      this.ResetUnread();
      this.escapeMenu.SetState(true);
      if (this.showingNewMessage)
        this.HideNewMessage();
      TutorialFlags.Set(TutorialFlags.Flag.BulletinBoardShown);
    }
    else
    {
      this.escapeMenu.SetState(false);
      TutorialFlags.Clear(TutorialFlags.Flag.BulletinBoardShown);
    }
    this.listPanelAnimator.SetBool("Closing", !open);
    this.showingList = open;
  }

  private void UpdateMessageListToUI()
  {
    // Entries added since the last sync are the first newMessageCount items, because new messages
    // go in at index 0. Example: 7 messages and 5 children give 2, so indices 0 and 1 get the fade
    // highlight.
    int newMessageCount = this.messages.Count - this.messageListParent.childCount;
    bool hasNewMessages = newMessageCount > 0;
    while (this.messageListParent.childCount < this.messages.Count)
      this.messageUIs.Add(PrefabHelper.Spawn<BulletinMessageUI>(this.messageUIPrefab, this.messageListParent));
    // Extra entries are removed from the front. Detaching each child matters because Destroy is
    // deferred to the end of the frame; without SetParent(null), childCount would not drop and
    // this loop would not end.
    while (this.messageListParent.childCount > this.messages.Count)
    {
      this.messageUIs.RemoveAt(0);
      Transform child = this.messageListParent.GetChild(0);
      UnityEngine.Object.Destroy(child.gameObject);
      child.SetParent(null);
    }
    for (int index = 0; index < this.messages.Count; ++index)
      this.messageUIs[index].SetToMessage(this.messages[index], true, hasNewMessages && index < newMessageCount);
  }

  public void ClearAllMessages()
  {
    this.messages.Clear();
    this.UpdateMessageListToUI();
  }

  public void RemoveMessage(BulletinMessage removeMessage)
  {
    for (int index = 0; index < this.messages.Count; ++index)
    {
      if (this.messages[index] == removeMessage)
      {
        this.messages.RemoveAt(index--);
        break;
      }
    }
    this.UpdateMessageListToUI();
  }

  private void IncrementUnread()
  {
    ++this.unreadMessageCount;
    this.UpdateUnreadMessageCountText();
  }

  private void ResetUnread()
  {
    this.unreadMessageCount = 0;
    this.UpdateUnreadMessageCountText();
  }

  private void UpdateUnreadMessageCountText() => this.messageCountText.text = this.unreadMessageCount.ToString();
}
