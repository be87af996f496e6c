using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Convenient prefab spawners for instantiating prefabs while conveniently returning a component.
/// </summary>
public static class PrefabHelper
{
	public static T Spawn<T>(GameObject prefab) where T : Component
	{
		// A null parent places the clone at the scene root.
		return Spawn<T>(prefab, null);
	}

	/// <summary>
	/// GetComponent searches only the root object, not its children.
	/// </summary>
	public static T Spawn<T>(this GameObject prefab, Transform parent) where T : Component
	{
		// clone prefab into the scene
		var gameObject = Object.Instantiate(prefab, parent);

		var component = gameObject.GetComponent<T>();
		// The clone is already in the scene when this throws.
		if (component == null) {
			throw new NullReferenceException(string.Format("Prefab did not have {0} component", typeof(T).Name));
		}
		return component;
	}

	public static T Spawn<T>(this GameObject prefab, Vector3 position, Quaternion rotation, Transform parent) where T : Component
	{
		// clone prefab into the scene
		var gameObject = Object.Instantiate(prefab, position, rotation, parent);

		var component = gameObject.GetComponent<T>();
		if (component == null) {
			throw new NullReferenceException(string.Format("Prefab did not have {0} component", typeof(T).Name));
		}
		return component;
	}
}
