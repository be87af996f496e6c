/*
 * Lays out one challenge entry in the UI: a localized title, an optional word image and a grid of
 * city icons. Initialize positions the entry and fills the title and image by challenge type. It
 * then places one icon per affected city and returns the entry's total height, so the caller can
 * stack entries. Icons are kept in a list and reused across calls; new ones are spawned only when
 * there are more cities than icons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChallengeItem : MonoBehaviour
{

    public Text titleText;
    public Image wordImage;
    public GameObject cityIconPrefab;
    public float standardHeight;
    public int citiesPerRow;
    public Vector2 symbolOffset;
    public Vector2 symbolSize;
    public Vector2 iconStartPos;
    private CommandmentManager cmdManager;
    List<CityIcon> citySymbolList = Memory.New<List<CityIcon>>();

    /// <summary>
    /// The returned height is standardHeight plus the height of the icon rows.
    /// </summary>
    public float Initialize(CommandmentManager CmdManager, Challenge.ChallengeType challenge, Vector2 position, List<City> affectedCities)
    {
        this.cmdManager = CmdManager;
        this.transform.localPosition = position;
        this.chooseChallenge(challenge);
        float cityIconStdHeight = this.createCitySymbols(affectedCities, this.iconStartPos);
        return this.standardHeight + cityIconStdHeight;
    }

    private void chooseChallenge(Challenge.ChallengeType challenge)
    {
        switch (challenge)
        {
            case Challenge.ChallengeType.Undefined:
                break;
            case Challenge.ChallengeType.Starvation:
                // The localization key is built from the enum name, so Starvation gives
                // CHALLENGE_STARVATION.
                this.titleText.text = LocalizationUtility.GetTextValue("CHALLENGE_" + challenge.ToString().ToUpper());
                this.wordImage.sprite = this.cmdManager.GetWordSprite(Word.Hungry);
                break;
            case Challenge.ChallengeType.OldAge:
                this.titleText.text = LocalizationUtility.GetTextValue("CHALLENGE_" + challenge.ToString().ToUpper());
                break;
        }
    }

    private float createCitySymbols(List<City> cities, Vector2 StartPos)
    {
        for (int i = 0; i < cities.Count; i++)
        {
            CityIcon newIcon = null;
            // A reused icon only gets its target city updated; its sizing, initialization and
            // tooltip text come from when it was spawned.
            if (i < this.citySymbolList.Count)
            {
                newIcon = this.citySymbolList[i];
                if (this.citySymbolList[i].targetCity != cities[i])
                    newIcon.targetCity = cities[i];
            }
            else
            {
                newIcon = PrefabHelper.Spawn<CityIcon>(this.cityIconPrefab, transform);
                RectTransform symbolRT = newIcon.GetComponent<RectTransform>();
                symbolRT.anchorMax = new Vector2(0.5f, 0.5f);
                symbolRT.anchorMin = new Vector2(0.5f, 0.5f);
                symbolRT.sizeDelta = new Vector2(this.symbolSize.x, this.symbolSize.y);
                symbolRT.localScale = symbolRT.localScale * 1.2f;
                this.citySymbolList.Add(newIcon);
                newIcon.Initialize(cities[i]);
                newIcon.GetComponent<Tooltip>()._text = titleText.text;
            }
            int x = i;
            // The division is between ints, so the ceiling changes nothing: with 4 cities per row,
            // index 5 lands in row 1, column 5 - 4 = 1. citiesPerRow must not be 0.
            int row = Mathf.CeilToInt((float)(x / this.citiesPerRow));
            int column = x - Mathf.CeilToInt((float)(x / this.citiesPerRow)) * this.citiesPerRow;
            newIcon.transform.localPosition = new Vector2(StartPos.x + this.symbolOffset.x * (float)column, StartPos.y + this.symbolOffset.y * (float)row);

        }

        // The height counts every pooled icon, not only this call's cities: 5 icons at 4 per row
        // give (1 + 1) * symbolOffset.y.
        return (Mathf.CeilToInt((float)(this.citySymbolList.Count / this.citiesPerRow)) + 1) * this.symbolOffset.y;
    }

    void Update()
    {
    }
}
