/*
 * Draws a dotted horizontal marker across a meter's border graphic and moves it to a height given
 * as a 0–1 fraction. The dots are instantiated once, on the first SetLineHeightByPercentage call
 * or ShowLine(true), centred on this transform and spaced by the prefab width plus
 * DotHorizontalSpacing. dotWidth is read in Start, so the line must be built after Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityButtonMeterMaxLine : MonoBehaviour
{
    public enum DotAlignment
    {
        OverLine,
        Centered,
        UnderLine
    }

    [Tooltip("Prefab is required to have an UI.Image component.")]
    public GameObject dotGraphicPrefab;
    public Image borderGraphic;
    public DotAlignment dotsAlignment = DotAlignment.Centered;

    /// <summary>
    /// Starts at -1, outside the accepted 0–1 range, so the first valid height is always applied.
    /// </summary>
    private float lastMaxPercent = -1;
    private List<Image> Dots = new List<Image>();

    public Vector2 dotInstanceOffset = Vector2.zero;
    public float DotHorizontalSpacing = 1.1f;
    public float borderGraphicHeightOffsetScale;

    private float alignmentHeightOffset;

    float dotWidth;

    private void Start()
    {
        dotWidth = (dotGraphicPrefab.transform as RectTransform).rect.width;
    }

    private bool lineIsShown;
    private bool lineIsBuilt;

    public void BuildDotLine()
    {
        // With a border width of 100, a dot width of 10 and spacing 1.1, 100/11.1 truncates to 9
        // dots, and half is 4, so indices -4 to 4 are built. An even count loses one dot, because
        // the loop spans -half to +half.
        int DotLineLength = (int)((borderGraphic.transform as RectTransform).rect.width / (dotWidth + DotHorizontalSpacing));
        int dotLineHalf = (DotLineLength - 1) / 2;

        //calculate the alignment offset
        alignmentHeightOffset = dotInstanceOffset.y;
        // The OverLine and UnderLine settings replace dotInstanceOffset.y with plus or minus half
        // the dot height.
        if(dotsAlignment == DotAlignment.OverLine)
        {
            alignmentHeightOffset = (dotGraphicPrefab.transform as RectTransform).rect.height / 2;
        }
        if (dotsAlignment == DotAlignment.UnderLine)
        {
            alignmentHeightOffset = -(dotGraphicPrefab.transform as RectTransform).rect.height / 2;
        }

        //instantiate the dots
        for (int i = -dotLineHalf; i < dotLineHalf + 1; i++)
        {
            GameObject newObj = Instantiate(dotGraphicPrefab, transform.position, Quaternion.identity) as GameObject;
            newObj.transform.SetParent(transform);
            float xPos = (dotWidth + DotHorizontalSpacing) * i;
            (newObj.transform as RectTransform).localPosition = new Vector3(xPos + dotInstanceOffset.x, alignmentHeightOffset);
            newObj.transform.localScale = Vector3.one;
            this.Dots.Add(newObj.GetComponent<Image>());
        }
        lineIsBuilt = true;
    }

    /// <summary>
    /// Sets the location of the line from a 0-1 value, where 0 is the min and 1 is the max
    /// </summary>
    /// <param name="p_heightPercent"></param>
    public void SetLineHeightByPercentage(float p_heightPercent)
    {
        // Values outside 0–1, or equal to the last value applied, are ignored; they neither move
        // nor show the line.
        if(p_heightPercent < 0 || p_heightPercent > 1 || p_heightPercent == lastMaxPercent)
        {
            return;
        }

        lastMaxPercent = p_heightPercent;

        if (!lineIsBuilt)
        {
            BuildDotLine();
        }

        // With a height of 200 and an offset scale of 0.1, the offset is 20 and the range is -80
        // to 80. A value of 0.25 then maps to -40 before the alignment offset is added.
        float offsetHeight = (borderGraphic.transform as RectTransform).rect.height * borderGraphicHeightOffsetScale;

        float height = (borderGraphic.transform as RectTransform).rect.height * 0.5f;
        height -= offsetHeight;

        float minValue = -height;
        float maxValue = height;

        float heightPosition = Mathf.Lerp(minValue, maxValue, p_heightPercent);
        heightPosition += alignmentHeightOffset;

        // Setting a height also shows every dot.
        lineIsShown = true;
        for (int i = 0; i < Dots.Count; i++)
        {
            Dots[i].transform.localPosition = new Vector3(Dots[i].transform.localPosition.x, heightPosition);
            Dots[i].enabled = true;
        }
    }

    public void ShowLine(bool p_show = true)
    {
        // Calling with the current state does nothing.
        if (lineIsShown == p_show)
        {
            return;
        }

        lineIsShown = p_show;

        if (p_show && !lineIsBuilt)
        {
            BuildDotLine();
        }

        for (int i = 0; i < Dots.Count; i++)
        {
            Dots[i].enabled = p_show;
        }
    }
}
