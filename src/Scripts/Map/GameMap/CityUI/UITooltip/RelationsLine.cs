/*
 * Draws a trade connection between two cities as two opposing line renderers that follow one
 * shared Bezier arc, with resource icons placed along it. The arc is built lazily from both
 * cities' positions and then cached. DrawTradeRelationsLine fills city, otherCity and the two
 * resource lists, then calls SetSpline. It then calls SetTradeSprites and SetTradeSpritePosition,
 * which rebuild the active icon lists from the full resource lists on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelationsLine : MonoBehaviour
{
    public City city;
    public City otherCity;
    public float xOffset;

    Material mat;

    [System.NonSerialized] BezierSpline _spline;
    const int numPoints = 15;

    public TradeSprite outGoingTradeSprite;
    public TradeSprite inComingTradeSprite;

    public LineRenderer outgoingLine;
    /// <summary>
    /// Resources sold by city, shown by the icons whose names start with out.
    /// </summary>
    public List<Resource> cityAResources;
    public LineRenderer inComingLine;
    /// <summary>
    /// Resources sold by otherCity, shown by the icons without the out prefix.
    /// </summary>
    public List<Resource> cityBResources;

    public GameObject foodSpriteGO;
    public GameObject metalSpriteGO;
    public GameObject gemsSpriteGO;
    public GameObject goldSpriteGO;
    public GameObject obsidianSpriteGO;
    public GameObject wealthSpriteGO;

    public GameObject outfoodSpriteGO;
    public GameObject outmetalSpriteGO;
    public GameObject outgemsSpriteGO;
    public GameObject outgoldSpriteGO;
    public GameObject outobsidianSpriteGO;
    public GameObject outwealthSpriteGO;

    public List<GameObject> activeOutgoingIcons;
    public List<GameObject> activeIncomingIcons;

    public BezierSpline spline
    {
        get
        {
            // The curve is built only once, when both cities are set. Moving either city later
            // does not reshape the cached curve.
            if (_spline == null && city && otherCity)
            {
                Vector3 me = new Vector3(city.transform.position.x, city.transform.position.y, city.transform.position.z);
                Vector3 other = new Vector3(otherCity.transform.position.x, otherCity.transform.position.y, otherCity.transform.position.z);
                Vector3 distance = me - other;

                // The control points sit a quarter of the way in from each end and are then raised
                // by GenerateHeight, which arches the curve between the cities.
                Vector3[] points = new Vector3[] { me, me - distance / 4, other + distance / 4, other };
                _spline = new BezierSpline(points);

                float height = GenerateHeight(distance);

                _spline.positions[1].y += height;
                _spline.positions[2].y += height;
            }
            return _spline;
        }
    }

    bool isXDistanceGreater(Vector3 one, Vector3 two)
    {
        return true;
    }

    public void SetSpline()
    {
        inComingTradeSprite.spline = spline;
        outGoingTradeSprite.spline = spline;

        outgoingLine.positionCount = numPoints;
        inComingLine.positionCount = numPoints;

        for (int i = 0; i < numPoints; i++)
        {
            // Outgoing samples run from t = 0 to 1 in steps of 1/14. Incoming samples use t = (15
            // - i) / 14, counting down from 15/14 to 1/14, so that line runs backward.
            Vector3 pos1 = spline.GetPoint(i / ((float)numPoints - 1));
            Vector3 pos2 = spline.GetPoint((numPoints - i) / ((float)numPoints - 1));

            outgoingLine.SetPosition(i, new Vector3(pos1.x, pos1.y, pos1.z));
            inComingLine.SetPosition(i, new Vector3(pos2.x, pos2.y, pos2.z));
        }

        // Pins the incoming line's ends to the outgoing line's last and first points, so both
        // lines share the same endpoints in opposite directions.
        inComingLine.SetPosition(0, outgoingLine.GetPosition(outgoingLine.positionCount - 1));
        inComingLine.SetPosition(inComingLine.positionCount - 1, outgoingLine.GetPosition(0));

        // Scales the arrow texture inversely to line width. For example, a width multiplier of 0.5
        // gives an x scale of 2.
        outgoingLine.material.SetTextureScale("_ArrowTexture", new Vector2(1 / outgoingLine.widthMultiplier, 1f));
        inComingLine.material.SetTextureScale("_ArrowTexture", new Vector2(1 / inComingLine.widthMultiplier, 1f));
    }

    float GenerateHeight(Vector3 length)
    {
        //Add 2 units for each 13 distance between points
        float value = length.magnitude;
        // numPoints - 2 is 13, so a span of 13 gives 13 / 13 * 2 = 2 and a span of 39 gives 6.
        // Spans under 13 are raised to 2, and spans over 117 are capped at 18.
        value /= (numPoints - 2);
        value *= 2f;
        return Mathf.Clamp(value, 2, 18);
    }

    public void SetTradeSprites(int positions)
    {
        DisableAllResourceSprites();
        
        // Every entry must be one of the six resources in this switch. Contains keeps one icon per
        // resource even when several deals trade the same resource.
        for (int i = 0; i < cityAResources.Count; i++)
        {
            GameObject resource = null;
            switch (cityAResources[i])
            {
                case Resource.Food:
                    resource = outfoodSpriteGO;
                    break;
                case Resource.Metal:
                    resource = outmetalSpriteGO;
                    break;
                case Resource.Gems:
                    resource = outgemsSpriteGO;
                    break;
                case Resource.Gold:
                    resource = outgoldSpriteGO;
                    break;
                case Resource.Obsidian:
                    resource = outobsidianSpriteGO;
                    break;
                case Resource.Wealth:
                    resource = outwealthSpriteGO;
                    break;
            }
            resource.SetActive(true);
            if (!activeOutgoingIcons.Contains(resource))
            {
                activeOutgoingIcons.Add(resource);
            }
        }
        
        for (int i = 0; i < cityBResources.Count; i++)
        {
            GameObject resource = null;
            switch (cityBResources[i])
            {
                case Resource.Food:
                    resource = foodSpriteGO;
                    break;
                case Resource.Metal:
                    resource = metalSpriteGO;
                    break;
                case Resource.Gems:
                    resource = gemsSpriteGO;
                    break;
                case Resource.Gold:
                    resource = goldSpriteGO;
                    break;
                case Resource.Obsidian:
                    resource = obsidianSpriteGO;
                    break;
                case Resource.Wealth:
                    resource = wealthSpriteGO;
                    break;
            }
            resource.SetActive(true);
            if (!activeIncomingIcons.Contains(resource))
            {
                activeIncomingIcons.Add(resource);
            }
        }
    }
    
    void DisableAllResourceSprites()
    {
        // The lists are cleared along with the icons, so the loops in SetTradeSprites rebuild both
        // from scratch.
        activeIncomingIcons.Clear();
        activeOutgoingIcons.Clear();
        
        foodSpriteGO.SetActive(false);
        metalSpriteGO.SetActive(false);
        gemsSpriteGO.SetActive(false);
        goldSpriteGO.SetActive(false);
        obsidianSpriteGO.SetActive(false);
        wealthSpriteGO.SetActive(false);

        outfoodSpriteGO.SetActive(false);
        outmetalSpriteGO.SetActive(false);
        outgemsSpriteGO.SetActive(false);
        outgoldSpriteGO.SetActive(false);
        outobsidianSpriteGO.SetActive(false);
        outwealthSpriteGO.SetActive(false);
    }
    
    public void SetTradeSpritePosition(int positionOfSprite)
    {
        for (int i = 0; i < activeIncomingIcons.Count; i++)
        {
            // Incoming icons start at 0.6 and step 1/15 toward the far end. Outgoing icons start
            // at 0.4 and step back toward the start, with the opposite x offset. Each list holds
            // at most six distinct icons, so the sixth lands at 0.933 or 0.067, still on the
            // curve.
            var adjustedProgress = (.6f + (float)i / 15);
            activeIncomingIcons[i].GetComponent<TradeSprite>().SetProgress(adjustedProgress, xOffset, spline);
        }
        
        for (int i = 0; i < activeOutgoingIcons.Count; i++)
        {
            var adjustedProgress = (.4f - (float)i / 15);
            activeOutgoingIcons[i].GetComponent<TradeSprite>().SetProgress(adjustedProgress, -xOffset, spline);
        }
    }
}
