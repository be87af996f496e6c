/*
 * Supplies an inspector-set city ID as ICityID and, during play, raises cityIndexChanged one frame
 * after the value is edited.
 */
using System.Collections;
using UnityEngine;

public class FakeCityIndex : MonoBehaviour, ICityID {
  [SerializeField]
  private int _cityID;

  public int cityID {
    get { return _cityID; }
  }

  public event NewCityEvent cityIndexChanged;

  private void OnValidate() {
    if (Application.isPlaying) {
      StartCoroutine(CallEvent());
    }
  }

  private IEnumerator CallEvent() {
    yield return null;
    if (cityIndexChanged != null) {
      cityIndexChanged(cityID);
    }
  }
}
