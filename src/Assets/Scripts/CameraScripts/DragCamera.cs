/*
 * Tells a click apart from a drag of the CameraDrag input. It projects the mouse onto a horizontal
 * plane, stores where a press started, and flags a drag once the pointer moves far enough across
 * that plane. A release without a drag sets the static click flag until the next update.
 */
using UnityEngine;

[AddComponentMenu("Camera/Drag")]
public class DragCamera : MonoBehaviour
{
    [Tooltip("Uses main camera if left empty")]
    [SerializeField]
    new Camera camera;
    [SerializeField]
    float planeHeight;
    [SerializeField]
    float dragThreshold;
    Plane plane;
    Vector3 planePoint;
    bool drag;
    [System.NonSerialized]
    public bool isOn = true;

    PressTracker tracker = new PressTracker();

    public static bool click { get; private set; }

    void Awake()
    {
        if (camera == null)
        {
            camera = Camera.main;
        }

        UpdatePlane();
    }

    void UpdatePlane()
    {
        // A downward normal with distance planeHeight gives the plane y = planeHeight, so 2 puts
        // it two units above the origin.
        plane = new Plane(Vector3.down, planeHeight);
    }

    Vector3 GetPlanePoint(Vector3 screenPoint)
    {
        Ray ray = camera.ScreenPointToRay(screenPoint);
        float t;

        plane.Raycast(ray, out t);
        return ray.GetPoint(t);
    }

    void Update()
    {
        if (!isOn)
        return;

        click = false;

        // A press over a MouseFunctionBlocker is invalidated, so its release cannot count as a
        // click.
        if (PointerChecker.IsPointerOverComponent<MouseFunctionBlocker>(true))
        {
            tracker.InvalidPress();
        }

        if (cInput.GetKeyUp("CameraDrag"))
        {
            if (!drag && tracker.isValid)
            {
                click = true;
            }

            drag = false;
        }
        if (tracker.Press(cInput.GetKey("CameraDrag")))
        {
            planePoint = GetPlanePoint(Input.mousePosition);
        }
        if (tracker.isPressed)
        {
            Vector3 pointNow = GetPlanePoint(Input.mousePosition);
            // Only the horizontal offset from the anchor counts, and it is compared squared: a
            // threshold of 0.5 needs a squared distance of 0.25. Once drag is set, it stays set
            // until the key is released.
            Vector3 worldDelta = new Vector3(planePoint.x - pointNow.x, 0, planePoint.z - pointNow.z);
            if (drag || worldDelta.sqrMagnitude >= dragThreshold * dragThreshold)
            {
                drag = true;
            }

        }
    }

}
