/*
 * Exposes a RandomBias.DiscreteInt in the inspector; OnGUI draws nothing.
 */
using UnityEngine;

public class RandomBiasDiscreteTest : MonoBehaviour {
  [SerializeField]
  RandomBias.DiscreteInt discrete;

  private void OnGUI() {
  }
}
