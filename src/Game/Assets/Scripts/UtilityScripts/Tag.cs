using UnityEngine;

/// <summary>
/// Finds the scene object that carries a tag.
/// </summary>
public static class Tag
{
	/// <summary>
	/// The component of the object tagged so, or null when there is none.
	/// </summary>
	public static T GetComponent<T>(string tag) where T : Component
	{
		var gameObject = GameObject.FindWithTag(tag);
		return gameObject != null ? gameObject.GetComponent<T>() : null;
	}
}
