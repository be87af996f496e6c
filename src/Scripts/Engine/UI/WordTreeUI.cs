/*
 * Drives the word tree panel. On enable it builds one item per entry of wordSortOrder under that
 * word's tier parent, but only the first time. It then dims undiscovered or blocked words and
 * shows or locks tiers against the discovery tier. While enabled it listens for newly discovered
 * words and refreshes both; disabling unhooks the listener, turns the toggles off and clears the
 * tutorial flag. Opening it closes the world overview if that is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class WordTreeUI : MonoBehaviour {
   [System.Serializable]
   public class TierUI {
      public GameObject tier;
      public GameObject locked;
      public Text lockedText;
   }

   [System.Serializable]
   public class WordTreeWord {
      public Word word;
   }

   public float alphaUndiscovered = 0.4f;
   public List<WordTreeItemUI> wordItems;
   public GameObject itemUIPrefab;
   public Transform[] tierParents;
   public WordTreeHoverTextUI wordTreeHoverTextUI;
   public TierUI[] tiers;
   [SerializeField] private EscapeMenuControls escapeMenuControls;
   [SerializeField] private WorldOverviewUI worldOverviewUI;
   public Toggle[] toggles = new Toggle[0];

   [Header("UI Sorting Order")]
   public List<WordTreeWord> wordSortOrder;

   WordTreeData data;

   bool showing;
   public bool IsOpen { get { return showing; } }

   private void OnEnable() {
      // Everything that reads word discovery is skipped when no instance exists, but the toggles,
      // the tutorial flag and the showing state are still set below.
      if( WordDiscovery.instance != null) {
         if (data == null) {
            data = WordDiscovery.instance.WordTreeDiscovery.data;
         }
         WordDiscovery.instance.OnWordDiscovered += OnNewWord;
         // Items are built only when the list is missing or empty, so reopening the panel reuses
         // the items already spawned.
         if (wordItems == null) {
            wordItems = new List<WordTreeItemUI>();
            BuildItemList();
         }
         else if (wordItems.Count == 0) {
            BuildItemList();
         }
         SetAlpha();
         SetTiers();
      }

      SetToggles(true);
      TutorialFlags.Set(TutorialFlags.Flag.WordTreeShown);
      showing = true;
      if (worldOverviewUI.IsOpen) {
         worldOverviewUI.gameObject.SetActive(false);
      }
   }

   private void OnDisable() {
      if ((bool)WordDiscovery.instance) {
         WordDiscovery.instance.OnWordDiscovered -= OnNewWord;
      }
      SetToggles(false);
      wordTreeHoverTextUI.OnHoverExit();
      TutorialFlags.Clear(TutorialFlags.Flag.WordTreeShown);
      showing = false;
   }

   void SetToggles(bool value) {
      foreach (var toggle in toggles) {
         toggle.isOn = value;
      }
   }

   void SetAlpha() {
      var wordDiscovery = WordDiscovery.instance;
      foreach (var wordItem in wordItems) {
         bool blocked = WordTreeConditions.IsBlocked(wordItem.word);
         // Blocked words are dimmed even when discovered; only discovered, unblocked words are
         // fully opaque.
         float alpha = (blocked || !wordDiscovery.IsWordDiscovered(wordItem.word)) ? alphaUndiscovered : 1f;
         wordItem.SetAlpha(alpha, blocked);
      }
   }

   public void OnNewWord(Word word) {
      SetTiers();
      SetAlpha();
   }

   public void BuildItemList() {
      foreach (var wordStruct in wordSortOrder) {
         int tier = WordTreeValues.GetWordTier(wordStruct.word);
         // A tier of int.MinValue is placed under the first tier parent.
         int iTier = (tier == int.MinValue) ? 0 : tier;
         var itemUI = PrefabHelper.Spawn<WordTreeItemUI>(itemUIPrefab, tierParents[iTier]);
         itemUI.Initialize(wordStruct.word, wordTreeHoverTextUI);
         wordItems.Add(itemUI);
      }
   }

   private void SetTiers() {
      var wordDiscovery = WordDiscovery.instance;
      int discoveryTier = wordDiscovery.WordTreeDiscovery.Tier;
      for (int i = 0; i < tiers.Length; i++) {
         var tier = tiers[i];
         // Tiers up to and including the discovery tier are shown. Later tiers show the lock with
         // the count still needed; for example, wordsNeeded[i] of 10 with 7 words discovered reads
         // 3 MORE WORDS, and exactly 1 uses the singular.
         if (i <= discoveryTier) {
            tier.tier.SetActive(true);
            if (tier.locked != null) {
               tier.locked.SetActive(false);
            }
         }
         else {
            tier.tier.SetActive(false);
            tier.locked.SetActive(true);
            int wordsNeeded = Values.wordTree.wordsNeeded[i] - wordDiscovery.discoveredWords.Count;
            string text = $"DISCOVER <color=red>{wordsNeeded} MORE WORDS</color> TO UNLOCK TIER";
            if (wordsNeeded == 1) { text = $"DISCOVER <color=red>1 MORE WORD</color> TO UNLOCK TIER"; }
            tier.lockedText.text = text;
         }
      }
   }

   /// <summary>
   /// Only sets the toggles to the opposite of the current showing state; the panel's own active
   /// state is not changed here.
   /// </summary>
   public void ToggleShow() {
      SetToggles(!showing);
   }

   /// <summary>
   /// Returns the background of the first locked item in list order, or null when no item is
   /// locked.
   /// </summary>
   public GameObject GetAnyLockedWordBackground() {
      foreach (var itemUI in wordItems) {
         if (itemUI.Locked) {
            return itemUI.backgroundImage.gameObject;
         }
      }
      return null;
   }
}
