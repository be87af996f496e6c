// Stand-in for UnityEngine.Input (Unity engine): a device stand-in. The player's actions come from a text file that
// the host names (Input.Play), one command a line, read frame by frame:
//   wait N | frame N | press KEY | down KEY | up KEY | mouse X Y | wheel D | click PATH | hover PATH |
//   drag PATH PATH | type TEXT | screen | quit | # comment
// KEY is a KeyCode name (C, Space, Alpha1, F2, Escape, Mouse0); PATH is a hierarchy path (Canvas/Menu/NewGame), or
// GUI/text for a button an OnGUI draws. `type` types TEXT a character a frame: each is pressed as its key and goes
// into the focused InputField; Return ends the edit. `screen` prints what the player would see: every active UI Text
// and TextMesh with its path, and what OnGUI drew.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();
		static Queue<string> script = new Queue<string>();
		static readonly Queue<char> typing = new Queue<char>();
		static int resumeFrame;
		static float wheel;
		static Vector3 mouse;
		static Vector3 lastMouse;
		static bool printScreen;

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			releaseNext.Clear();
			typing.Clear();
			script = new Queue<string>();
			resumeFrame = 0;
			wheel = 0f;
			mouse = lastMouse = Vector3.zero;
			printScreen = false;
		}

		/// <summary>Host side: the player's actions to replay, one command a line.</summary>
		public static void Play(IEnumerable<string> lines)
		{
			foreach (var line in lines) script.Enqueue(line);
		}

		public static void PlayFile(string path)
		{
			Play(File.ReadAllLines(path));
		}

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var k in releaseNext)
			{
				held.Remove(k);
				up.Add(k);
			}
			releaseNext.Clear();
			wheel = 0f;
			lastMouse = mouse;
			while (script.Count > 0 && typing.Count == 0 && Time.frameCount >= resumeFrame)
			{
				Execute(script.Dequeue().Trim());
			}
			if (typing.Count > 0) Type(typing.Dequeue());
		}

		internal static void EndFrame()
		{
			if (!printScreen) return;
			printScreen = false;
			PrintScreen();
		}

		static KeyCode Key(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		static void Execute(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return;
			var parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0].ToLowerInvariant())
			{
				case "wait":
					resumeFrame = Time.frameCount + int.Parse(arg);
					break;
				case "frame":
					resumeFrame = int.Parse(arg);
					break;
				case "press":
					Press(Key(arg));
					releaseNext.Add(Key(arg));
					break;
				case "down":
					Press(Key(arg));
					break;
				case "up":
					if (held.Remove(Key(arg))) up.Add(Key(arg));
					break;
				case "mouse":
					var xy = arg.Split(' ').Select(float.Parse).ToArray();
					mouse = new Vector3(xy[0], xy[1], 0f);
					break;
				case "wheel":
					wheel = float.Parse(arg);
					break;
				case "click":
					if (arg.StartsWith("GUI/")) GUI.pendingClick = arg.Substring(4);
					else EventSystems.EventSystem.PointerClick(FindPath(arg), arg);
					break;
				case "hover":
					EventSystems.EventSystem.PointerHover(FindPath(arg), arg);
					break;
				case "drag":
					var paths = arg.Split(' ');
					EventSystems.EventSystem.PointerDrag(FindPath(paths[0]), FindPath(paths[1]), arg);
					break;
				case "type":
					foreach (var c in arg) typing.Enqueue(c);
					break;
				case "screen":
					printScreen = true;
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Debug.LogWarning("input: unknown command '" + line + "'");
					break;
			}
		}

		static void Press(KeyCode k)
		{
			if (held.Add(k)) down.Add(k);
			if (k == KeyCode.Return) EventSystems.EventSystem.EndEdit();
		}

		/// <summary>Types a character as a keyboard does: its key is pressed for a frame and the focused InputField gets it.</summary>
		static void Type(char c)
		{
			var k = (KeyCode)char.ToLowerInvariant(c);
			if (Enum.IsDefined(typeof(KeyCode), k))
			{
				Press(k);
				releaseNext.Add(k);
			}
			var field = EventSystems.EventSystem.FocusedInputField;
			if (field != null) field.TypeCharacter(c);
		}

		static GameObject FindPath(string path)
		{
			var go = GameObject.Find(path);
			if (go == null) Debug.Log("input: " + path + " is not on screen");
			return go;
		}

		/// <summary>Prints every active UI Text and TextMesh with its hierarchy path.</summary>
		public static void PrintScreen()
		{
			Console.WriteLine("== screen (frame " + Time.frameCount + ") ==");
			foreach (var line in ScreenLines()) Console.WriteLine(line);
			Console.WriteLine("== end of screen ==");
		}

		public static IEnumerable<string> ScreenLines()
		{
			foreach (var root in Engine.SceneRoots())
			{
				foreach (var go in root.SelfAndDescendants(false))
				{
					foreach (var c in go.LiveComponents())
					{
						if (c is IScreenText st && st.Visible && !string.IsNullOrEmpty(st.ScreenText))
						{
							yield return Path(go.transform) + ": " + st.ScreenText.Replace("\n", " / ");
						}
					}
				}
			}
			foreach (var line in GUI.lines) yield return "GUI/" + line;
		}

		internal static string Path(Transform t)
		{
			return t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static bool anyKeyDown
		{
			get { return down.Count > 0; }
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Mouse ScrollWheel": return wheel * 0.1f;
				case "Mouse X": return (mouse.x - lastMouse.x) * 0.1f;
				case "Mouse Y": return (mouse.y - lastMouse.y) * 0.1f;
				case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
				default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			}
		}
	}

	/// <summary>Stand-in only: a component whose text the `screen` command prints (UI Text, TextMesh).</summary>
	public interface IScreenText
	{
		string ScreenText { get; }

		bool Visible { get; }
	}
}
