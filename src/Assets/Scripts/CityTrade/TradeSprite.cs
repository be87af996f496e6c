/*
 * Shows a resource icon floating above a trade line. SetSprite picks the icon, SetProgress places
 * it on a spline, and Update turns it each frame to match the main camera's rotation.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TradeSprite : MonoBehaviour
{
	public float heightAboveLine = 2.5f;
	public Sprite foodSprite;
	public Sprite metalSprite;
	public Sprite gemSprite;
	public Sprite goldSprite;
	public Sprite obsidianSprite;
	public Sprite wealthSprite;

    [System.NonSerialized]
    public BezierSpline spline;
    private SpriteRenderer renderer;
    private Camera camera;
    private float progress;
    private Vector3 pos = Vector3.zero;

    public float Progress{
        get{return progress;}
    }

    /// <summary>
    /// Caches the main camera and renderer. SetSprite and Update rely on these, so Awake must run
    /// before them.
    /// </summary>
    private void Awake()
    {
        camera  = Camera.main;
        renderer = GetComponent<SpriteRenderer>();
    }

    public void SetSprite(Resource resource)
    {
        switch (resource)
        {
        case Resource.Metal:
            renderer.sprite = metalSprite;
            break;
        case Resource.Food:
            renderer.sprite = foodSprite;
            break;
        case Resource.Gems:
            renderer.sprite = gemSprite;
            break;
        case Resource.Gold:
            renderer.sprite = goldSprite;
            break;
        case Resource.Obsidian:
            renderer.sprite = obsidianSprite;
            break;
        case Resource.Wealth:
            renderer.sprite = wealthSprite;
            break;
        // Undefined and any unlisted resource clear the sprite, so nothing is drawn.
        case Resource.Undefined:
        default:
            renderer.sprite = null;
            break;
        }
    }
    
    private void Update ()
    {
        transform.rotation = camera.transform.rotation;
    }

    /// <summary>
    /// f is the spline parameter given to GetPoint. The point is raised by heightAboveLine in world
    /// y, then offset is added to local x. For example, point (4,0,2) with height 2.5 gives world
    /// (4,2.5,2).
    /// </summary>
    public void SetProgress(float f, float offset, BezierSpline spline)
    {
        progress = 50;

        pos = spline.GetPoint(f);

        pos.y += heightAboveLine;

        transform.position = new Vector3(pos.x, pos.y, pos.z);
        transform.localPosition = new Vector3(transform.localPosition.x + offset, transform.localPosition.y, transform.localPosition.z);
    }
}
