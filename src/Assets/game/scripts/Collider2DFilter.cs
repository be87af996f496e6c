/*
 * Limits UI raycast hits to the shapes of the 2D colliders on this object, so a hit counts only
 * where one of them contains the point.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Collider2DFilter : MonoBehaviour, ICanvasRaycastFilter 
{
	#region Fields
	
	////////////////////
	// PRIVATE
	//---------------------
	
	Collider2D[] colliders;
	
	#endregion
	
	
	#region Unity methods
	
	void Awake()
	{
		colliders = GetComponents<Collider2D>();
	}
	
	#endregion
	
	
	#region Public methods
	
	/// <summary>
	/// Returns true at the first collider that contains sp.
	/// </summary>
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		for (int i = 0, n = colliders.Length; i < n; ++i)
		{
			Collider2D curr = colliders[i];
			
			if (curr.OverlapPoint(sp))
			{
				return true;
			}
		}
		
		return false;
	}

	#endregion
}
