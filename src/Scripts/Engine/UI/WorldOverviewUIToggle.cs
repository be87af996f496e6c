/*
 * Keeps the world overview toggle disabled until the map has at least two cities, then activates
 * the overview and removes this component so the check stops.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class WorldOverviewUIToggle : GameTimeSystem, ITimeUpdate {

   [SerializeField] private WorldOverviewUI worldOverviewUI;
   Toggle toggle;

   void Awake() {
      toggle = GetComponent<Toggle>();
      toggle.interactable = false;
   }

   void ITimeUpdate.TimeUpdate() {
      if (Map.current.cities.Count >= 2) {
         worldOverviewUI.Activate();
         Destroy(this);
      }
   }
}
