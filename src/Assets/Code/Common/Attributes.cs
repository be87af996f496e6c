/*
 * Declares inspector markers, each a PropertyAttribute subclass with no logic of its own; code
 * that reads them supplies any behavior. Only ProgressBar and TestButton carry settings.
 */
using System;
using UnityEngine;
using Behaviors.Serializable;

public class BlendShapeAttribute : PropertyAttribute { }
public class EnumFlagsAttribute : PropertyAttribute { }

public class KeyActionAttribute : PropertyAttribute { }
public class AxisActionAttribute : PropertyAttribute { }

public class LayerAttribute : PropertyAttribute { }
public class ProgressBarAttribute : PropertyAttribute
{
	public bool hideWhenZero;
	public string label;
}

public class SceneAttribute : PropertyAttribute { }

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class TestButtonAttribute : PropertyAttribute
{
	public string buttonLabel;
	public string methodName;
	public bool isActiveAtRuntime = true;
	public bool isActiveInEditor = true;

	public TestButtonAttribute(string buttonLabel, string methodName, int order = 1)
	{
		this.buttonLabel = buttonLabel;
		this.methodName = methodName;
		// order is PropertyAttribute's field, which Unity uses to sort several attributes on one
		// field; AllowMultiple lets one field carry several buttons.
		this.order = order;
	}
}
