/*
 * Each frame, turns the minimap UI rect and this minimap camera to match the camera controller's
 * yaw, running in the editor as well. While touchingMiniMap is set, a left click is converted from
 * screen pixels inside the rect into a world position, which is handed to the camera controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MiniMapCamera : MonoBehaviour 
{
	#region Variables
	
	#region Public variables
	/// <summary>
	/// Public and never set in this class, so other code decides when clicks count as minimap
	/// clicks.
	/// </summary>
	public bool						touchingMiniMap = false;
	#endregion 

	#region Private Variables
	[SerializeField] private				Camera 			miniMapCamera;
	public									Vector3 		screenToWorldCoordinates;
	[SerializeField] private				Vector3			screenPoint;
	public									GameObject 		mainCameraObject;
	public																CameraController 				cameraController;
	public															RectTransform 					miniMapRect;
	public															float 							mapWidth;
	public															float 							mapHeight;
	public															float							mouseClickPosOffsetZ;
	public															float 							mouseClickPosOffsetX;
	[SerializeField] private										Vector3 						desiredRotation;

	private Ray 		ray;
	#endregion

	public Vector3 lastClickedPos;
	#endregion

	#region Methods

	#region MonoBehaviours

	void Awake()
	{	
		miniMapCamera = GetComponent<Camera>();	
	}
	void Update()
	{
		screenToWorldCoordinates = miniMapCamera.ScreenToWorldPoint(Input.mousePosition);

		desiredRotation = cameraController.transform.eulerAngles;
		
		// The rect turns around z by the yaw while the camera looks straight down with the negated
		// yaw, so the two turn in opposite directions.
		miniMapRect.eulerAngles = new Vector3 (0, 0, (desiredRotation.y)); 
		transform.eulerAngles = new Vector3(90,-desiredRotation.y,0);
		
		if (touchingMiniMap)
		{
			if (Input.GetMouseButtonDown(0))
				MiniMapClicked ();
		}
	}
	#endregion
	
	public void MiniMapClicked()
	{
		Rect rect = miniMapRect.rect;
		Rect bounds = new Rect (miniMapRect.transform.position.x, miniMapRect.transform.position.y, rect.width, rect.height);

		Vector3 mousePos = Input.mousePosition;

		// Makes the mouse position relative to the rect's transform position before scaling.
		mousePos.y -= bounds.y;
		mousePos.x -= bounds.x;

        // Pixels are scaled by the map size over the rect size. For example, with a rect width of
        // 200, mapWidth 1000 and the mouse 50 pixels right, x is 250 plus the X offset. The height
        // stays at the controller's current y.
        Vector3 localMiniMapPos = new Vector3 (mousePos.x * (mapWidth/rect.width) + mouseClickPosOffsetX,
                                               cameraController.transform.position.y,
                                               mousePos.y * (mapHeight/rect.height) + mouseClickPosOffsetZ);

		cameraController.SetPosition (localMiniMapPos);
	}
	#endregion
}
