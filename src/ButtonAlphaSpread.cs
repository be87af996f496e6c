/*
 * Copies the sibling Button's state onto the alpha of extra graphics and texts every LateUpdate,
 * keeping their RGB. The alphas come from the button's ColorBlock or, with useCustomAlphas, from
 * the normal, highlighted and disabled fields. Pointer enter and exit set the hover flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof (Button))]
public class ButtonAlphaSpread : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  [SerializeField]
  private MaskableGraphic[] targetGraphics;
  [SerializeField]
  private Text[] targetTexts;
  [Header("Custom Alphas")]
  [SerializeField]
  private bool useCustomAlphas;
  [SerializeField]
  private float normal;
  [SerializeField]
  private float highlighted;
  [SerializeField]
  private float disabled;
  private bool hovering;
  private Button button;

  private void Awake() => this.button = this.GetComponent<Button>();

  private void Start() => this.SetAlphas(!this.useCustomAlphas ? this.button.colors.normalColor.a : this.normal);

  private void LateUpdate()
  {
    if (this.useCustomAlphas)
    {
      // A non-interactable button uses the disabled alpha even while it is hovered.
      if (!this.button.interactable)
        this.SetAlphas(this.disabled);
      else
        this.SetAlphas(this.hovering ? this.highlighted : this.normal);
    }
    else if (!this.button.interactable)
      this.SetAlphas(this.button.colors.disabledColor.a);
    else
      this.SetAlphas(this.hovering ? this.button.colors.highlightedColor.a : this.button.colors.normalColor.a);
  }

  public void OnPointerEnter(PointerEventData eventData) => this.hovering = true;

  public void OnPointerExit(PointerEventData eventData) => this.hovering = false;

  private void SetAlphas(float alpha)
  {
    // Only alpha is replaced; the red, green and blue of each colour stay as they were.
    foreach (MaskableGraphic targetGraphic in this.targetGraphics)
      targetGraphic.color = new Color(targetGraphic.color.r, targetGraphic.color.g, targetGraphic.color.b, alpha);
    foreach (Text targetText in this.targetTexts)
      targetText.color = new Color(targetText.color.r, targetText.color.g, targetText.color.b, alpha);
  }
}
