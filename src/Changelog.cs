using UnityEngine;
using UnityEngine.UI;

public class Changelog : MonoBehaviour
{
  public TextAsset changelog;
  public Text currentTitle;
  public Text currentLog;
  public Text historyLog;
  public float heightMargin;
  public const string SEPARATOR = "----------\r\n";

  private void Start()
  {
    string text1 = this.changelog.text;
    int num1 = text1.IndexOf(Changelog.SEPARATOR, 0);
    int num2 = text1.IndexOf('\n', 0, num1);
    this.currentTitle.text = text1.Substring(0, num2 - 0);
    this.UpdateHorizontalSize(this.currentTitle);
    this.currentLog.text = text1.Substring(num2 + 1, num1 - num2 - 1);
    this.UpdateVerticalSize(this.currentLog);
    this.historyLog.text = text1.Substring(num1 + Changelog.SEPARATOR.Length);
    this.UpdateVerticalSize(this.historyLog);
  }

  private void UpdateVerticalSize(Text text)
  {
    RectTransform rectTransform = (RectTransform) text.rectTransform;
    Vector2 sizeDelta = rectTransform.sizeDelta;
    sizeDelta.y = text.preferredHeight + this.heightMargin;
    rectTransform.sizeDelta = sizeDelta;
  }

  private void UpdateHorizontalSize(Text text)
  {
    RectTransform rectTransform = (RectTransform) text.rectTransform;
    Vector2 sizeDelta = rectTransform.sizeDelta;
    sizeDelta.x = text.preferredWidth;
    rectTransform.sizeDelta = sizeDelta;
  }
}
