// Replacement for cInput (plugin): named actions bound to one or two keys and named axes made of two actions,
// read through the Input stand-in. Key names are KeyCode names plus "Mouse Wheel Up/Down" and
// "Mouse Left/Right/Up/Down" (mouse movement).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	static readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>();
	static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();

	/// <summary>
	/// In this stub the flag is only stored, and bindings are never saved to or loaded from
	/// PlayerPrefs as cInput does.
	/// </summary>
	public static bool usePlayerPrefs { get; set; }

	public static void Init()
	{
		keys.Clear();
		axes.Clear();
	}

	public static void SetKey(string action, string primary, string secondary = null)
	{
		keys[action] = secondary == null ? new[] { primary } : new[] { primary, secondary };
	}

	public static void ChangeKey(string action, string primary, string secondary = null)
	{
		SetKey(action, primary, secondary);
	}

	public static void SetAxis(string axis, string negative, string positive, float sensitivity = 3f, float gravity = 3f)
	{
		// Sensitivity and gravity are ignored here, so GetAxis jumps straight to the key values
		// instead of easing toward them as cInput does.
		axes[axis] = new[] { negative, positive };
	}

	static float Value(string keyName)
	{
		switch (keyName)
		{
			case "Mouse Wheel Up": return Mathf.Max(0f, Input.GetAxis("Mouse ScrollWheel"));
			case "Mouse Wheel Down": return Mathf.Max(0f, -Input.GetAxis("Mouse ScrollWheel"));
			case "Mouse Right": return Mathf.Max(0f, Input.GetAxis("Mouse X"));
			case "Mouse Left": return Mathf.Max(0f, -Input.GetAxis("Mouse X"));
			case "Mouse Up": return Mathf.Max(0f, Input.GetAxis("Mouse Y"));
			case "Mouse Down": return Mathf.Max(0f, -Input.GetAxis("Mouse Y"));
			default: return Input.GetKey((KeyCode)Enum.Parse(typeof(KeyCode), keyName, true)) ? 1f : 0f;
		}
	}

	static bool Any(string action, Func<KeyCode, bool> test, bool analog)
	{
		if (!keys.TryGetValue(action, out var names))
		{
			Debug.LogError("cInput: no key is set for " + action);
			return false;
		}
		foreach (var name in names)
		{
			if (name.StartsWith("Mouse ")) { if (analog && Value(name) > 0f) return true; }
			else if (test((KeyCode)Enum.Parse(typeof(KeyCode), name, true))) return true;
		}
		return false;
	}

	public static bool GetKey(string action)
	{
		return Any(action, Input.GetKey, true);
	}

	public static bool GetKeyDown(string action)
	{
		return Any(action, Input.GetKeyDown, true);
	}

	public static bool GetKeyUp(string action)
	{
		return Any(action, Input.GetKeyUp, false);
	}

	static float ActionValue(string action)
	{
		float v = 0f;
		if (keys.TryGetValue(action, out var names))
		{
			foreach (var name in names) v = Mathf.Max(v, Value(name));
		}
		return v;
	}

	public static float GetAxis(string axis)
	{
		if (!axes.TryGetValue(axis, out var pair))
		{
			Debug.LogError("cInput: no axis is set for " + axis);
			return 0f;
		}
		return ActionValue(pair[1]) - ActionValue(pair[0]);
	}
}
