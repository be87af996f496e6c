/*
 * Lists one CityInfoUI row for each city that is not razed, in a grid padded with placeholder
 * cells. Enabling the panel builds the rows and subscribes to map events, so creating or unrazing
 * a city adds a row, and razing or removing one deletes it. Disabling destroys the rows and
 * unsubscribes. Activate gates the toggle, and clicking any row's city button hides the panel.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class WorldOverviewUI : MonoBehaviour {

   public Toggle toggle;
   public CityInfoUI cityInfoUIPrefab;
   public GameObject emptyCityInfoUIPrefab;
   public Transform cityInfoUIParent;

   public Sprite darkBackground;
   public Sprite lightBackground;

   [SerializeField] private EscapeMenuControls escapeMenuControls;
   [SerializeField] private WordTreeUI wordTreeUI;
   List<CityInfoUI> cityInfoUIs;
   List<GameObject> emptyCityInfoUIs;

   bool activated;

   /// <summary>
   /// Created lazily so the lists exist whichever of OnEnable or an event handler touches them
   /// first.
   /// </summary>
   public List<CityInfoUI> CityInfoUIs { get { return cityInfoUIs = cityInfoUIs ?? new List<CityInfoUI>(); } }
   public List<GameObject> EmptyCityInfoUIs { get { return emptyCityInfoUIs = emptyCityInfoUIs ?? new List<GameObject>(); } }

   public bool IsOpen { get { return activated; } }

   private void OnEnable() {
      AddMany(Map.current.cities.Where(c => !c.isRazed));
      Map.current.OnCityCreated += Add;
      Map.current.OnCityUnraized += Add;
      Map.current.OnCityRaized += Remove;
      Map.current.OnCityRemoved += Remove;
      if (toggle != null) {
         toggle.isOn = true;
      }
      TutorialFlags.Set(TutorialFlags.Flag.WorldOverviewShown);

      if (wordTreeUI.IsOpen) {
         wordTreeUI.gameObject.SetActive(false);
      }
      if (!activated) {
         Debug.LogWarning("WorldOverviewUI should not be enabled when not activated");
      }
   }

   private void OnDisable() {
      Clear();

      if (Map.current != null) {
         Map.current.OnCityCreated -= Add;
         Map.current.OnCityUnraized -= Add;
         Map.current.OnCityRaized -= Remove;
         Map.current.OnCityRemoved -= Remove;
      }
      TutorialFlags.Clear(TutorialFlags.Flag.WorldOverviewShown);

      if (toggle != null) {
         toggle.isOn = false;
      }
   }

   void AddMany(IEnumerable<City> cities) {
      foreach (var city in cities) {
         var ui = CityInfoUI.Create(cityInfoUIPrefab, cityInfoUIParent, city);
         CityInfoUIs.Add(ui);
         ui.cityButton.Button.onClick.AddListener(Hide);
      }
      UpdateUI();
   }

   void Add(City city) {
      var ui = CityInfoUI.Create(cityInfoUIPrefab, cityInfoUIParent, city);
      CityInfoUIs.Add(ui);
      ui.cityButton.Button.onClick.AddListener(Hide);
      UpdateUI();
   }

   void Remove(City city) {
      CityInfoUIs.AsEnumerable().Find(ui => ui.City == city).Do(ui => {
         CityInfoUIs.Remove(ui);
         Destroy(ui.gameObject);
      });
      UpdateUI();
   }

   void Clear() {
      // Placeholder cells are not destroyed here; they stay until the next UpdateUI.
      CityInfoUIs.ForEach(ui =>Destroy(ui.gameObject));
      CityInfoUIs.Clear();
   }

   void UpdateUI() {
      EmptyCityInfoUIs.ForEach(Destroy);
      EmptyCityInfoUIs.Clear();

      // Pads the grid up to a multiple of three cells, plus an extra line of three when there are
      // three cities or fewer; 2 cities get 1 + 3 = 4 placeholders, 4 cities get 2, and 6 cities
      // get 0.
      int emptyCount = (CityInfoUIs.Count % 3 == 0) ? 0 : 3 - (CityInfoUIs.Count % 3);
      if (CityInfoUIs.Count <= 3) { emptyCount += 3; }
      for (int i = 0; i < emptyCount; i++) {
         EmptyCityInfoUIs.Add(Instantiate(emptyCityInfoUIPrefab, cityInfoUIParent));
      }

      for (int i = 0; i < CityInfoUIs.Count; i++) {
         // Backgrounds alternate by index, starting dark.
         CityInfoUIs[i].background.sprite = (i % 2 == 0) ? darkBackground : lightBackground;
      }
   }

   void Hide() {
      gameObject.SetActive(false);
   }

   /// <summary>
   /// This is where the toggle becomes interactable, and ToggleShow does nothing until it is
   /// called; OnEnable warns if the panel opens while not activated.
   /// </summary>
   public void Activate(bool activate = true) {
      activated = activate;
      toggle.interactable = activate;
   }

   public void ToggleShow() {
      if (activated) {
         toggle.isOn = !toggle.isOn;
      }
   }
}
