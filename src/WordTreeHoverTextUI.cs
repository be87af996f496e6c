/*
 * Drives the hover panel of the word tree. OnHoverEnter stores the hovered item, fills one row per
 * requirement through SetKeys, shows and positions the panel, then refreshes values at once.
 * Update keeps rewriting the values each frame while an item is hovered, and OnHoverExit clears
 * the state and hides every row. Blocked and start words show a single message row with an empty
 * value. Values are "current/required" strings built in GetValueString from discovery data and
 * Values.wordTree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WordTreeHoverTextUI : MonoBehaviour
{
    [Serializable]
    public class RequirementTexts
    {
        public Text description;
        public Text value;
        public GameObject parentObject;
    }

    public float xOffset;
    public float yOffset;
    public Text header;
    /// <summary>
    /// Rows are filled by index, so the array needs at least as many entries as the word's
    /// localization keys, and at least one for the blocked and start-word messages.
    /// </summary>
    public RequirementTexts[] requirementTexts;

    /// <summary>
    /// Filled in SetKeys and emptied only in OnHoverExit. A second OnHoverEnter without an exit in
    /// between appends the keys again.
    /// </summary>
    List<string> conditionTextKeys = new List<string>();
    /// <summary>
    /// Fetched on the first GetValueString call and kept afterwards.
    /// </summary>
    WordTreeData data;
    WordTreeItemUI wordTreeItem;

    public void OnHoverEnter(WordTreeItemUI wordTreeItem)
    {
        this.wordTreeItem = wordTreeItem;

        // Uses the enum member name, which is not localized.
        header.text = wordTreeItem.word.ToString();

        // SetKeys runs before the panel is activated and positioned, so the rows are already
        // filled when it appears.
        SetKeys();

        gameObject.SetActive(true);
        SetPosition();

        Word word = wordTreeItem.word;

        // Blocked and start words have no progress value, so the first row's value is blanked.
        if (WordTreeConditions.IsBlocked(word) || WordDiscovery.instance.IsStartWord(word))
        {
            requirementTexts[0].value.text = string.Empty;
        }

        // Calls the per-frame refresh directly so the values are correct on the frame the panel
        // opens.
        this.Update();
    }

    public void OnHoverExit()
    {
        wordTreeItem = null;

        conditionTextKeys.Clear();

        gameObject.SetActive(false);

        // Every row is hidden, so the next hover shows only the rows it needs.
        for (int i = 0; i < requirementTexts.Length; i++)
        {
            requirementTexts[i].parentObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rewrites the values each frame so the counts stay current while the mouse stays on the item.
    /// </summary>
    private void Update()
    {
        if (wordTreeItem != null)
        {
            Word word = wordTreeItem.word;
            bool wordDiscovered = WordDiscovery.instance.IsWordDiscovered(word);

            // For these words conditionTextKeys is empty, so only the blanking is needed.
            if (WordTreeConditions.IsBlocked(word) || WordDiscovery.instance.IsStartWord(word))
            {
                requirementTexts[0].value.text = string.Empty;
                return;
            }

            for (int i = 0; i < conditionTextKeys.Count; i++)
            {
                if (wordDiscovered)
                {
                    // A discovered word's values are wrapped in a rich-text bold tag.
                    requirementTexts[i].value.text = "<b>" + GetValueString(word, i) + "</b>";
                }
                else
                {
                    requirementTexts[i].value.text = GetValueString(word, i);
                }
            }
        }
    }

    private void SetKeys()
    {
        Word word = wordTreeItem.word;

        // Blocked is checked first, so a word that is both blocked and a start word shows the
        // blocked message.
        if (WordTreeConditions.IsBlocked(word))
        {
            requirementTexts[0].parentObject.SetActive(true);
            requirementTexts[0].description.text = LocalizationUtility.GetTextValue("WORDTREE_WORD_ISBLOCKED");
            return;
        }

        if (WordDiscovery.instance.IsStartWord(word))
        {
            requirementTexts[0].parentObject.SetActive(true);
            requirementTexts[0].description.text = LocalizationUtility.GetTextValue("WORDTREE_REQUIREMENT_STARTWORD");
            return;
        }

        // The number of keys sets how many rows are shown; row i gets key i and value index i.
        conditionTextKeys.AddRange(WordTreeValues.GetLocalizationKeys(word));

        for (int i = 0; i < conditionTextKeys.Count; i++)
        {
            requirementTexts[i].parentObject.SetActive(true);
            requirementTexts[i].description.text = LocalizationUtility.GetTextValue(conditionTextKeys[i]);
            requirementTexts[i].value.text = GetValueString(word, i);
        }
    }

    private void SetPosition()
    {
        // A world-space offset from the hovered item's position.
        this.transform.position = new Vector3(xOffset, yOffset, 0f) + wordTreeItem.transform.position;
    }

    /// <summary>
    /// Pairs a tracked count with its target. For example, Alliance with 2 alliances formed and a
    /// target of 5 gives "2/5".
    /// </summary>
    private string GetValueString(Word word, int index)
    {
        if (data == null)
        {
            data = WordDiscovery.instance.WordTreeDiscovery.data;
        }
        
        WordTreeValues values = Values.wordTree;

        string text = string.Empty;

        switch (word)
        {
            case Word.Alliance:
                text = string.Format("{0}/{1}", data.allianceFormedCount, values.allianceNumFormed);
                break;
            case Word.Antelope:
                text = string.Format("{0}/{1}", data.antelopeHuntOstrichCount, values.antelopeHuntOstrichCount);
                break;
            case Word.Coast:
                text = string.Format("{0}/{1}", data.coastHarbourCount, values.coastHarbourCount);
                break;
            case Word.Death:
                text = string.Format("{0}/{1}", data.deathDeadFollowersCount, values.deathFollowersDie);
                break;
            case Word.Farm:
                text = string.Format("{0}/{1}", data.farmExpertiseLevel, values.farmExpertiseLevel);
                break;
            case Word.Fish:
                text = string.Format("{0}/{1}", data.fishCityHasHarbour, values.fishCityWithHarbour);
                break;
            case Word.Gems:
                text = string.Format("{0}/{1}", data.gemsExpertiseLevel, values.gemsExpertiseLevel);
                break;
            case Word.Gold:
                text = string.Format("{0}/{1}", data.goldExpertiseLevel, values.goldExpertiseLevel);
                break;
            case Word.Happy:
                text = string.Format("{0}/{1}", data.happyFollowersCount, values.happyMinFollowerCount);
                break;
            case Word.Hippo:
                // Words with two requirements choose by row index, 0 or 1. Any other index leaves
                // the text empty, and single-requirement words ignore the index.
                if (index == 0)
                {
                    text = string.Format("{0}/{1}", data.hippoCycles, values.hippoCyclesToDiscover);
                }
                else if (index == 1)
                {
                    text = string.Format("{0}/{1}", data.hippoFollowersKilled, values.hippoFollowersKilled);
                }
                break;
            case Word.Hungry:
                text = string.Format("{0}/{1}", data.hungryFollowersCount, values.hungryFollowersCount);
                break;
            case Word.Hyena:
                if (index == 0)
                {
                    text = string.Format("{0}/{1}", data.hyenaCycles, values.hyenaCyclesToDiscover);
                }
                else if (index == 1)
                {
                    text = string.Format("{0}/{1}", data.hyenaFollowersKilled, values.hyenaFollowersKilled);
                }
                break;
            case Word.Lion:
                if (index == 0)
                {
                    text = string.Format("{0}/{1}", data.lionCycles, values.lionCyclesToDiscover);
                }
                else if (index == 1)
                {
                    text = string.Format("{0}/{1}", data.lionFollowersKilled, values.lionFollowersKilled);
                }
                break;
            case Word.MiddleAged:
                text = string.Format("{0}/{1}", data.middleAgedFollowerGrown, values.middleAgedFollowersGrown);
                break;
            case Word.Obsidian:
                text = string.Format("{0}/{1}", data.obsidianExpertiseLevel, values.obsidianMinExpertiseLevel);
                break;
            case Word.Ocean:
                if (index == 0)
                {
                    text = string.Format("{0}/{1}", data.oceanHarbourCount, values.oceanHarbourCount);
                }
                else if (index == 1)
                {
                    text = string.Format("{0}/{1}", data.oceanFollowersGoneFishing, values.oceanFollowersGoneFishing);
                }
                break;
            case Word.Old:
                text = string.Format("{0}/{1}", data.oldFollowersDiedCount, values.oldFollowersDiedOfAge);
                break;
            case Word.Ostrich:
                text = string.Format("{0}/{1}", data.ostrichHuntAntelopeCount, values.ostrichHuntAntelopeCount);
                break;
            case Word.Overfed:
                text = string.Format("{0}/{1}", data.overfedFollowerCount, values.overfedFollowerCount);
                break;
            case Word.Socialise:
                text = string.Format("{0}/{1}", data.socializeCitiesCount, values.socializeCitiesCreated);
                break;
            case Word.Trade:
                text = string.Format("{0}/{1}", data.tradeCitiesCreated, values.tradeCitiesCreated);
                break;
            case Word.Unhappy:
                text = string.Format("{0}/{1}", data.unhappyFollowersCount, values.unhappyMinFollowerCount);
                break;
            case Word.Volcanic:
                if (index == 0)
                {
                    text = string.Format("{0}/{1}", data.volcanicCitiesBuilt, values.volcanicCitiesBuilt);
                }
                else if (index == 1)
                {
                    // The second Volcanic row is a discovery check on Obsidian, shown as "Yes" or
                    // "No" rather than a count.
                    text = WordDiscovery.instance.IsWordDiscovered(Word.Obsidian) ? "Yes" : "No";
                }
                break;
            case Word.War:
                text = string.Format("{0}/{1}", data.warWarsEndedCount, values.warEndedCount);
                break;
            case Word.Young:
                text = string.Format("{0}/{1}", data.youngFollowersGrownUp, values.youngFollowersGrownUp);
                break;
        }
        
        // Words without a case return an empty string.
        return text;
    }
}
