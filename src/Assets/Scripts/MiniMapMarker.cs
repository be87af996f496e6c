using UnityEngine;

public class MiniMapMarker : MonoBehaviour 
{
	#region Variables
	[SerializeField] private			float 				height;
	[SerializeField] private			Vector3 			rotation;
	#endregion
	#region Methods
	#region Monobehaviour

	/// <summary>
	/// Runs after Update so it overrides other movement: x and z are kept, while height and
	/// rotation are forced to fixed values.
	/// </summary>
	void LateUpdate()
	{
		transform.position = new Vector3(transform.position.x, height, transform.position.z);
		transform.rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
	}

	#endregion
	#endregion
} 
