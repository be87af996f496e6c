/*
 * Flies the object through the scene each frame. Holding the right mouse button locks the cursor
 * and turns the object by mouse motion. The W, A, S, D, Q and E keys move it along its own axes,
 * faster while left shift is held. Yaw and pitch are kept separately, seeded from the starting
 * transform, and rebuilt into a rotation with no roll.
 */
using UnityEngine;

/*
 * Unreal Engine-Style Camera Controls for building and testing scenery.
 * Right mouse button to rotate, WASD to move, Q and E to control height, and shift to speed up movement 2x
 */

[AddComponentMenu("Camera/Free Camera")]
public class FreeCamera : MonoBehaviour
{
    [SerializeField]
    private float translateSpeed = 10.0f;
    [SerializeField]
    private float speedMultiplier = 2.0f;
    [SerializeField]
    private float rotationSpeed = 10.0f;
    [SerializeField]
    private float lookDownLimit = -20.0f;
    [SerializeField]
    private float lookUpLimit = 80.0f;

	private Vector2 rotation = Vector2.zero;

    void Start()
    {
        Vector2 eulerAngles = transform.eulerAngles;
        // Yaw is held in x and pitch in y, matching the Euler order used later.
        rotation.Set(eulerAngles.y, eulerAngles.x);
    }

	// since Unity's Clamp can't do more than 360
	static float ClampAngle(float angle, float min, float max)
	{
		// Wraps once before clamping; e.g. -370 becomes -10, which stays inside the default -20 to
		// 80 range.
		if (angle < -360f)
			angle += 360f;
		if (angle > 360f)
			angle -= 360f;
		return Mathf.Clamp (angle, min, max);
	}

    void RotationUpdate()
    {
        if (Input.GetMouseButton(1))
        {
            // The cursor stays locked only while the button is held, and is freed otherwise.
            Cursor.lockState = CursorLockMode.Locked;
			rotation.x += Input.GetAxis("Mouse X") * rotationSpeed;
            rotation.y -= Input.GetAxis("Mouse Y") * rotationSpeed;
            rotation.y = ClampAngle(rotation.y, lookDownLimit, lookUpLimit);
            transform.rotation = Quaternion.Euler(rotation.y, rotation.x, 0);
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }

    void TranslationUpdate()
    {
        Vector3 translation = Vector3.zero;
        if (Input.GetKey(KeyCode.W))
        {
            translation.z += 1;
        }
        if (Input.GetKey(KeyCode.S))
        {
            translation.z -= 1;
        }
        if (Input.GetKey(KeyCode.A))
        {
            translation.x -= 1;
        }
        if (Input.GetKey(KeyCode.D))
        {
            translation.x += 1;
        }
        if (Input.GetKey(KeyCode.Q))
        {
            translation.y -= 1;
        }
        if (Input.GetKey(KeyCode.E))
        {
            translation.y += 1;
        }

        // Normalizing keeps diagonals from being faster; e.g. W plus D gives (1,0,1), length about
        // 1.41, scaled to 1.
        translation.Normalize();
        float speedMult = translateSpeed;
        if (Input.GetKey(KeyCode.LeftShift))
        {
            speedMult *= speedMultiplier;
        }
        // Unscaled time keeps the camera moving even when the time scale is zero.
        transform.Translate(translation * speedMult * Time.unscaledDeltaTime, Space.Self);
    }

    void Update()
    {
        RotationUpdate();
        TranslationUpdate();
    }
}
