/*
 * Draws the decorations on a diplomacy line between two cities. It places an icon near the line's
 * middle and keeps it turned toward the main camera, and it places and colours an end icon turned
 * along the direction to the other city.
 */
using UnityEngine;

public class DiplomacyRelationsLine : MonoBehaviour
{
    public City ourCity;
    public City theirCity;

    public Vector3 ourPosition;
    public Vector3 theirPosition;
    public LineRenderer thisLineRenderer;

    public GameObject thisLinesIcon;
    public float heightAboveLine;
    public GameObject thisLineEndIcon;
    public GameObject backgroundIcon;

    private float progress;
    private Vector3 pos = Vector3.zero;

    public Transform MainCamera { get { return Camera.main.transform; } }

    void Awake()
    {
        thisLineRenderer = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copies the camera's rotation each frame so the sprite always faces the viewer.
        thisLinesIcon.transform.rotation = Camera.main.transform.rotation;

    }

    public void SetSprite (Sprite icon)
    {
        thisLinesIcon.GetComponent<SpriteRenderer>().sprite = icon;
    }

    /// <summary>
    /// Puts the icon 1/2.1 of the way from pos1 toward pos2, just short of the midpoint, then
    /// raises it by heightAboveLine. For example, pos1 (0,0,0) and pos2 (21,0,0) give (10,
    /// heightAboveLine, 0).
    /// </summary>
    public void SetProgress(Vector3 pos1, Vector3 pos2, float offset)
    {
        Vector3 differenceVector = pos1 - pos2;
        pos = pos1 - differenceVector / 2.1f;
        pos.y += heightAboveLine;
        thisLinesIcon.transform.position = new Vector3(pos.x, pos.y, pos.z);
    }

    public void SetLineEndIcon(Vector3 originPos, Vector3 pos, Vector3 otherCityPos, Color lineColor, LineRenderer line)
    {
        Vector3 vectorToWay = otherCityPos - originPos;

        //source: https://gamedev.stackexchange.com/questions/14658/determine-angle-between-a-vector-and-a-plane
        Vector3 heightDirection = Vector3.Cross(Vector3.forward, vectorToWay);
        // The sign of the cross product's y decides which way Vector3.Angle's unsigned angle
        // turns. The direction (1,0,0) gives y = 1, so angle = +90 degrees of yaw.
        var signedAngle = (heightDirection.y < 0) ? -1 :  1;
        float angle = signedAngle*Vector3.Angle(Vector3.forward, vectorToWay);

        transform.rotation = Quaternion.AngleAxis(90, vectorToWay);

        // The height comes from the line's second point, so the line must have at least two
        // positions.
        thisLineEndIcon.transform.position = new Vector3(pos.x, line.GetPosition(1).y, pos.z);
        thisLineEndIcon.transform.eulerAngles = new Vector3(0, angle, 0);
        thisLineEndIcon.GetComponentInChildren<SpriteRenderer>().color = lineColor;
    }
}
