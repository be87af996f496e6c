// Stand-in for UnityEngine.GUI, GUILayout, GUIStyle, GUISkin, GL and Gizmos (Unity engine): immediate-mode
// drawing draws nothing, but the texts of labels and buttons drawn in this frame's OnGUI are kept for the
// `screen` command (buttons as [text]); a button is pressed when the input script clicks GUI/text; other controls
// return their value unchanged.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// What the OnGUI calls of this frame drew, with the path of the object whose script drew it.
		internal static readonly List<string> lines = new List<string>();
		internal static string owner = "";
		// The text of the button the input script clicks, until an OnGUI draws it.
		internal static string pendingClick;

		internal static void BeginFrame()
		{
			lines.Clear();
		}

		internal static void Draw(string text)
		{
			if (!string.IsNullOrEmpty(text)) lines.Add(owner + ": " + text.Replace("\n", " / "));
		}

		internal static bool Pressed(string text)
		{
			Draw("[" + text + "]");
			if (pendingClick == null || pendingClick != text) return false;
			pendingClick = null;
			return true;
		}

		public static Color color { get; set; } = Color.white;

		public static GUISkin skin { get; set; } = new GUISkin();

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.Draw(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.Pressed(text);
		}

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Pressed(text) ? !value : value;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}

		public static void Space(float pixels)
		{
		}

		public static void BeginArea(Rect screenRect, GUIStyle style)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
		}

		public string name { get; set; } = "";

		public static implicit operator GUIStyle(string name)
		{
			return new GUIStyle { name = name };
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };

		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
	}

	public static class GL
	{
		public const int LINES = 1;

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
