/*
 * Splits a text asset into a title, the current release notes and the older history, then sizes
 * each Text to its content. The first line is the title, the text up to the first separator is the
 * current log, and everything after the separator is the history.
 */
using UnityEngine;
using UnityEngine.UI;

public class Changelog : MonoBehaviour
{
  public TextAsset changelog;
  public Text currentTitle;
  public Text currentLog;
  public Text historyLog;
  public float heightMargin;
  /// <summary>
  /// The separator is matched with a CRLF line ending, so the asset must contain this exact line
  /// with Windows line breaks.
  /// </summary>
  public const string SEPARATOR = "----------\r\n";

  private void Start()
  {
    string text = this.changelog.text;
    int separatorIndex = text.IndexOf(Changelog.SEPARATOR, 0);
    int titleEnd = text.IndexOf('\n', 0, separatorIndex);
    this.currentTitle.text = text.Substring(0, titleEnd - 0);
    this.UpdateHorizontalSize(this.currentTitle);
    this.currentLog.text = text.Substring(titleEnd + 1, separatorIndex - titleEnd - 1);
    this.UpdateVerticalSize(this.currentLog);
    this.historyLog.text = text.Substring(separatorIndex + Changelog.SEPARATOR.Length);
    this.UpdateVerticalSize(this.historyLog);
  }

  private void UpdateVerticalSize(Text text)
  {
    RectTransform rectTransform = text.rectTransform;
    Vector2 sizeDelta = rectTransform.sizeDelta;
    sizeDelta.y = text.preferredHeight + this.heightMargin;
    rectTransform.sizeDelta = sizeDelta;
  }

  private void UpdateHorizontalSize(Text text)
  {
    RectTransform rectTransform = text.rectTransform;
    Vector2 sizeDelta = rectTransform.sizeDelta;
    sizeDelta.x = text.preferredWidth;
    rectTransform.sizeDelta = sizeDelta;
  }
}
