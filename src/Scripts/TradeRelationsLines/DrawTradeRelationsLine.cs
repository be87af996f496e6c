/*
 * Keeps a registry of RelationsLine objects and creates or reuses them for trade deals.
 * DrawRelationsFromCityList walks a city's active deals. A deal already linked to a line just
 * reactivates it. Otherwise DrawRelation either adds the deal's resources to an existing line
 * between the same two cities or instantiates a new line. DisableRelationsLines hides lines
 * without forgetting them, and RemoveTradeRelation drops a deal's line from the registry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawTradeRelationsLine : MonoBehaviour
{
    [SerializeField] GameObject relationsLinePrefab;
    [SerializeField] GameObject tradeSpritePrefab;
    [SerializeField] Color myColor;

    public static DrawTradeRelationsLine instance { get; private set; }

    void Awake()
    {
        // The most recent Awake wins. OnDestroy sets this back to null so a destroyed instance is
        // not left reachable.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public List<RelationsLine> allRelationLines = new List<RelationsLine>();

    public void DrawRelationsFromCityList(City ourCity)
    {
        List<TradeDeal> allTradeDeals = ourCity.cProps.trade.activeTradeDeals;
        foreach (var trade in allTradeDeals)
        {
            if (trade.tradeRelationsLine != null)
            {
                trade.tradeRelationsLine.gameObject.SetActive(true);
            }
            else
            {
                // Razed cities get no new lines, but lines already tied to their deals are still
                // reactivated above.
                if (!ourCity.isRazed)
                {
                    // The arguments are reordered so myCity is always ourCity. Either way,
                    // resourceSold ends up in cityAResources and resourceBought in cityBResources.
                    if (ourCity == trade.tradeCityA)
                    {
                        DrawRelation(trade.tradeCityA, trade.tradeCityB, trade.resourceSold, trade.resourceBought, trade, true);
                    }
                    else if (ourCity == trade.tradeCityB)
                    {
                        DrawRelation(trade.tradeCityB, trade.tradeCityA, trade.resourceBought, trade.resourceSold, trade, false);
                    }
                }
            }
        }

        if (allTradeDeals.Count > 0)
        {
            TutorialFlags.Set(TutorialFlags.Flag.FirstTradeRouteShown);
        }
    }

    public void DrawRelation(City myCity, City theirCity, Resource weSellResource, Resource theySellResource, 
        TradeDeal thisTradeDeal, bool areWeCity1)
    {
        GameObject newRelationsLine;
        RelationsLine relationsLine = null;
        bool isAreWeCity1 = areWeCity1;
        int positions = 0;
        // Matches a line joining the same pair of cities in either orientation. If several lines
        // match, each receives the resources and the last one is linked to the deal.
        foreach (var rl in allRelationLines)
        {
            if (myCity == rl.city || myCity == rl.otherCity)
            {
                if (theirCity == rl.city || theirCity == rl.otherCity)
                {
                    positions++;

                    if (isAreWeCity1)
                    {
                        rl.cityAResources.Add(weSellResource);
                        rl.cityBResources.Add(theySellResource);
                    }
                    else
                    {
                        rl.cityAResources.Add(theySellResource);
                        rl.cityBResources.Add(weSellResource);
                    }
                    relationsLine = rl;
                    relationsLine.gameObject.SetActive(true);
                }
            }
        }

        // positions counts the matching lines, so zero means no line joins this pair yet.
        if (positions > 0)
        {
            thisTradeDeal.tradeRelationsLine = relationsLine;
            UpdateTradeSprites(relationsLine, positions);
        }
        else
        {
            if (isAreWeCity1)
            {
                // As called from DrawRelationsFromCityList, both branches build the same line:
                // parented under the deal's tradeCityA and holding it as city. Here myCity is
                // tradeCityA; in the other branch theirCity is.
                newRelationsLine = Instantiate(relationsLinePrefab, myCity.transform, false);
                newRelationsLine.SetActive(true);
                relationsLine = newRelationsLine.GetComponent<RelationsLine>();
                relationsLine.city = myCity;
                relationsLine.otherCity = theirCity;
                relationsLine.cityAResources.Add(weSellResource);
                relationsLine.cityBResources.Add(theySellResource);
                // SetSpline, called below, resets both renderers to numPoints samples and replaces
                // these two-point positions.
                relationsLine.outgoingLine.SetPosition(0, thisTradeDeal.tradeCityA.transform.position);
                relationsLine.outgoingLine.SetPosition(1, thisTradeDeal.tradeCityB.transform.position);
                relationsLine.inComingLine.SetPosition(0, thisTradeDeal.tradeCityB.transform.position);
                relationsLine.inComingLine.SetPosition(1, thisTradeDeal.tradeCityA.transform.position);
            }
            else
            {
                newRelationsLine = Instantiate(relationsLinePrefab, theirCity.transform, false);
                newRelationsLine.SetActive(true);
                relationsLine = newRelationsLine.GetComponent<RelationsLine>();
                relationsLine.city = theirCity;
                relationsLine.otherCity = myCity;
                relationsLine.cityAResources.Add(theySellResource);
                relationsLine.cityBResources.Add(weSellResource);
                relationsLine.outgoingLine.SetPosition(0, thisTradeDeal.tradeCityA.transform.position);
                relationsLine.outgoingLine.SetPosition(1, thisTradeDeal.tradeCityB.transform.position);
                relationsLine.inComingLine.SetPosition(0, thisTradeDeal.tradeCityB.transform.position);
                relationsLine.inComingLine.SetPosition(1, thisTradeDeal.tradeCityA.transform.position);
            }
            thisTradeDeal.tradeRelationsLine = relationsLine;
            allRelationLines.Add(relationsLine);
            // This call must come after city and otherCity are set, because the spline property
            // builds its curve only when both exist.
            relationsLine.SetSpline();
            UpdateTradeSprites(relationsLine, 1);
        }
    }

    void UpdateTradeSprites(RelationsLine line, int position)
    {
        line.SetTradeSprites(position);
        line.SetTradeSpritePosition(position);
    }

    public void DisableRelationsLines()
    {
        if (allRelationLines.Count > 0)
        {
            foreach (var rl in allRelationLines)
            {
                // Hidden lines stay registered and stay linked to their deals, so the next
                // DrawRelationsFromCityList reactivates them instead of building new ones.
                rl.gameObject.SetActive(false);
            }
        }
    }

    public void RemoveTradeRelation(TradeDeal td)
    {
        // Only the registry entry is removed. The line object stays alive and the deal keeps its
        // reference to it.
        allRelationLines.Remove(td.tradeRelationsLine);
    }
}
