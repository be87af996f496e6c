/*
 * Draws one BulletinMessage into title, description and icon widgets and wires up its action and
 * remove buttons; BulletinBoard uses it both for the pop-up and for each list entry. Text is
 * rebuilt from the message keys when a message is assigned and again whenever the language
 * changes.
 */
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BulletinMessageUI : MonoBehaviour
{
  [SerializeField]
  private Text titleText;
  [SerializeField]
  private Text descriptionText;
  [SerializeField]
  private GameObject iconBackground;
  [SerializeField]
  private Image iconImage;
  [SerializeField]
  private Button actionButton;
  [SerializeField]
  private CanvasGroupController newFadeCanvas;
  [SerializeField]
  private Button removeButton;
  private BulletinMessage currentMessage;

  private void Start() => LanguageManager.Instance.OnChangeLanguage += new ChangeLanguageEventHandler(this.OnChangeLanguage);

  private void OnDestroy()
  {
    if (!LanguageManager.HasInstance)
      return;
    LanguageManager.Instance.OnChangeLanguage -= new ChangeLanguageEventHandler(this.OnChangeLanguage);
  }

  public void StartNewFade() => this.newFadeCanvas.Hide(4f);

  public void SetToMessage(BulletinMessage message, bool showRemoveButton, bool fade)
  {
    // Assigning the same message again does nothing, including its remove-button and fade
    // arguments; this lets the board resync a list without redrawing unchanged entries.
    if (message == this.currentMessage)
      return;
    this.currentMessage = message;
    this.UpdateText();
    bool hasIcon = message.iconSprite != null;
    this.iconBackground.SetActive(hasIcon);
    this.iconImage.enabled = hasIcon;
    if (hasIcon)
    {
      // spriteSize shrinks the icon symmetrically inside its parent: 0.8 gives anchors 0.2 to 0.8,
      // and any value of 1 or more fills the parent from 0 to 1.
      float anchorMinValue = Mathf.Max(1f - message.spriteSize, 0.0f);
      float anchorMaxValue = Mathf.Min(message.spriteSize, 1f);
      this.iconImage.rectTransform.anchorMin = new Vector2(anchorMinValue, anchorMinValue);
      this.iconImage.rectTransform.anchorMax = new Vector2(anchorMaxValue, anchorMaxValue);
      this.iconImage.rectTransform.anchoredPosition = Vector2.zero;
      this.iconImage.sprite = message.iconSprite;
    }
    // Clearing first stops a reused entry from keeping the previous message's click handler.
    this.actionButton.onClick.RemoveAllListeners();
    if (message.buttonAction != null)
      this.actionButton.onClick.AddListener(new UnityEngine.Events.UnityAction(message.OnClick));
    this.removeButton.gameObject.SetActive(showRemoveButton);
    if (!fade)
      return;
    this.StartNewFade();
  }

  private void UpdateText()
  {
    if (this.currentMessage == null)
      return;
    this.titleText.text = KeyString.ToString(this.currentMessage.titleKeys);
    this.descriptionText.text = KeyString.ToString(this.currentMessage.descriptionKeys);
    // A title that starts with a lowercase letter gets that letter upper-cased.
    if (!char.IsLower(this.titleText.text, 0))
      return;
    this.titleText.text = this.titleText.text.UppercaseFirstLetter();
  }

  public void OnRemoveButtonClick()
  {
    if (this.currentMessage == null)
      return;
    BulletinBoard.instance.RemoveMessage(this.currentMessage);
  }

  private void OnChangeLanguage(LanguageManager mngr) => this.UpdateText();

  public float GetDescriptionTextWidth() => (this.descriptionText.gameObject.transform as RectTransform).rect.width;
}
