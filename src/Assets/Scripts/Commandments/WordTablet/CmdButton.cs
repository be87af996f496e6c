using UnityEngine;
using UnityEngine.EventSystems;

public class CmdButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler {
  public string ID;
  public bool isVerb;
  public CommandmentManager commandmentManager;
  public GameObject shadow;

  //Places the word in the first free slot that takes it: verbs in the action slot, words in the condition slot and then the target slot
  public void OnButtonClick() {
    if (!enabled) {
      return;
    }
    if (isVerb) {
      commandmentManager.TryAddAction(ID);
      commandmentManager.WordSlots[1].UpdateText();
    } else if (!commandmentManager.IsWordTypeAssigned(WordSlot.Type.Condition)) {
      commandmentManager.TryAddCondition(ID);
      commandmentManager.WordSlots[0].UpdateText();
    } else {
      commandmentManager.TryAddTarget(ID);
      commandmentManager.WordSlots[2].UpdateText();
    }
  }

  public void OnPointerEnter(PointerEventData ped) {
    if (shadow) {
      shadow.transform.position = transform.position;
      shadow.SetActive(true);
    }
  }

  public void OnPointerExit(PointerEventData ped) {
    if (shadow) {
      shadow.SetActive(false);
    }
  }

  void OnDisable() {
    if (shadow) {
      shadow.SetActive(false);
    }
  }

  //Drags a copy of the word, the button stays on the tablet. The copy is dropped on a WordSlot or destroyed.
  public void OnBeginDrag(PointerEventData ped) {
    var canvas = GetComponentInParent<Canvas>();
    var copy = Instantiate(gameObject, canvas ? canvas.transform : transform.parent, true);
    copy.name = gameObject.name;
    copy.GetComponent<CmdButton>().enabled = false;
    copy.AddComponent<CmdButtonDrag>();
    copy.transform.position = ped.position;
    ped.pointerDrag = copy;
  }

  public void OnDrag(PointerEventData ped) {

  }
}
