/*
 * Holds one bulletin entry: its category, localization keys for the title and description, an
 * optional icon with a relative size, an optional click action, and a sound played on click. The
 * sound has a per-message cooldown whose timer only advances through Update, which BulletinBoard
 * calls for each message it still stores.
 */
using System;
using UnityEngine;

public class BulletinMessage
{
  public BulletinMessage.MessageCategory category;
  public KeyString[] titleKeys;
  public KeyString[] descriptionKeys;
  public Sprite iconSprite;
  public float spriteSize = 1f;
  public Action buttonAction;
  public AudioClip audioClip;
  private Timer soundCooldownTimer = new Timer();
  private bool soundOnCooldown;

  public BulletinMessage(
    BulletinMessage.MessageCategory category,
    KeyString[] titleKeys,
    KeyString[] descriptionKeys,
    Sprite iconSprite,
    float spriteSize,
    Action buttonAction,
    AudioClip audioClip)
  {
    // Count is a sentinel for the number of categories; using it is logged, but the message is
    // still built.
    if (category == BulletinMessage.MessageCategory.Count)
      Debug.LogError("BulletinMessage: creating message with Count as category. it shouldn't be used like this.");
    this.category = category;
    this.titleKeys = titleKeys;
    this.descriptionKeys = descriptionKeys;
    this.iconSprite = iconSprite;
    this.spriteSize = spriteSize;
    this.buttonAction = buttonAction;
    this.audioClip = audioClip;
  }

  public BulletinMessage(
    BulletinMessage.MessageCategory category,
    string titleKey,
    string descriptionKey,
    Sprite iconSprite,
    float spriteSize,
    Action buttonAction,
    AudioClip audioClip)
  {
    if (category == BulletinMessage.MessageCategory.Count)
      Debug.LogError("BulletinMessage: creating message with Count as category. it shouldn't be used like this.");
    this.category = category;
    // Each single key is wrapped in a one-element key array, so both constructors store the same
    // shape.
    this.titleKeys = KeyString.FromParams(KeyString.Key(titleKey));
    this.descriptionKeys = KeyString.FromParams(KeyString.Key(descriptionKey));
    this.iconSprite = iconSprite;
    this.spriteSize = spriteSize;
    this.buttonAction = buttonAction;
    this.audioClip = audioClip;
  }

  public void OnClick()
  {
    // An exception from the action is logged rather than propagated, so the click sound below
    // still plays.
    try
    {
      if (this.buttonAction != null)
        this.buttonAction();
    }
    catch (Exception ex)
    {
      Debug.LogErrorFormat("Critical error in BulletinMessage OnClick: {0}", ex.Message);
    }
    this.AttemptPlaySound();
  }

  private void AttemptPlaySound()
  {
    // For SoundEffectCooldown seconds (2) after a play, further clicks on this message are silent.
    if (this.soundOnCooldown || !(this.audioClip != null))
      return;
    SFXPlayer.Instance.PlayOneShot(this.audioClip, 1f);
    this.soundOnCooldown = true;
    this.soundCooldownTimer.delay = BulletinBoard.SoundEffectCooldown;
    this.soundCooldownTimer.Reset();
  }

  public void Update()
  {
    if (!this.soundOnCooldown || !this.soundCooldownTimer.AddTime(Time.unscaledDeltaTime))
      return;
    this.soundOnCooldown = false;
  }

  public enum MessageCategory
  {
    Nature,
    Follower,
    City,
    Commandment,
    Project,
    Count,
  }
}
