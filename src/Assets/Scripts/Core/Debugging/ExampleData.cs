/*
 * Holds an inspector-serialized int and float, with no behaviour.
 */
using UnityEngine;

public class ExampleData : MonoBehaviour {
  [SerializeField]
  int testA;

  [SerializeField]
  float testB;
}
