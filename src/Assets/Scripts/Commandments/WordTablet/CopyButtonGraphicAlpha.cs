using UnityEngine;
using UnityEngine.UI;

//Gives this graphic the alpha the button's colour tint gives the button, so a child image fades with a disabled button
[RequireComponent(typeof(Graphic))]
public class CopyButtonGraphicAlpha : MonoBehaviour {
  public Button targetButton;
  Graphic graphic;

  void Awake() {
    graphic = GetComponent<Graphic>();
  }

  void LateUpdate() {
    if (!targetButton) {
      return;
    }
    ColorBlock colors = targetButton.colors;
    Color color = graphic.color;
    color.a = (targetButton.IsInteractable() ? colors.normalColor.a : colors.disabledColor.a) * colors.colorMultiplier;
    graphic.color = color;
  }
}
