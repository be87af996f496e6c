// Stand-in for the Unity player loop (Unity engine): not a Unity type. It keeps the live objects, sends the lifecycle
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit), runs coroutines and
// Invokes, destroys at the end of the frame, loads the scenes that the host registers and stops on Application.Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameStep = 0.05f;

		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<SceneLoad> pendingLoads = new List<SceneLoad>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		internal static int buildingAssets;
		internal static int deferDepth;
		internal static string activeSceneName = "";
		internal static string buildingScene;
		internal static bool quitRequested;

		/// <summary>Every message logged through Debug, for the host and tests to read.</summary>
		public static event Action<LogType, string> Logged;

		public static int ExceptionCount { get; private set; }

		public static bool Running { get; private set; }

		public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Crest");

		public static string ResourcesPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Clears every object, scene, timer and setting, as a fresh start of the player.</summary>
		public static void Reset()
		{
			sceneObjects.Clear();
			behaviours.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			sceneBuilders.Clear();
			pendingLoads.Clear();
			buildingAssets = 0;
			buildingScene = null;
			deferDepth = 0;
			activeSceneName = "";
			quitRequested = false;
			Running = true;
			ExceptionCount = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			SceneManagement.SceneManager.ResetEvents();
			Resources.ClearCache();
		}

		public static void RegisterScene(string sceneName, Action builder)
		{
			sceneBuilders[sceneName] = builder;
		}

		/// <summary>Objects created inside this scope are prefab assets: not in the scene and sent no messages.</summary>
		public static IDisposable BuildingPrefabs()
		{
			buildingAssets++;
			return new Scope(() => buildingAssets--);
		}

		sealed class Scope : IDisposable
		{
			Action onDispose;

			public Scope(Action onDispose)
			{
				this.onDispose = onDispose;
			}

			public void Dispose()
			{
				onDispose?.Invoke();
				onDispose = null;
			}
		}

		internal static void Log(LogType type, string message)
		{
			if (type == LogType.Exception) ExceptionCount++;
			string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error || type == LogType.Assert ? "Error: " : type == LogType.Exception ? "Exception: " : "";
			Console.WriteLine(prefix + message);
			Logged?.Invoke(type, message);
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			sceneObjects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return sceneObjects.Where(g => !g.destroyed && !g.IsAsset).ToArray();
		}

		internal static IEnumerable<GameObject> SceneRoots()
		{
			return SceneObjects().Where(g => g.transform.parent == null);
		}

		internal static int RootIndex(GameObject go)
		{
			return SceneRoots().ToList().IndexOf(go);
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeAssets)
		{
			var objects = includeAssets ? sceneObjects.Where(g => !g.destroyed).ToArray() : SceneObjects().Where(g => g.activeInHierarchy);
			foreach (var go in objects)
			{
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.LiveComponents())
				{
					if (!type.IsInstanceOfType(c)) continue;
					if (!includeAssets && c is Behaviour b && !b.enabled) continue;
					yield return c;
				}
			}
			if (includeAssets)
			{
				foreach (var o in Resources.LoadedAssets().Where(type.IsInstanceOfType)) yield return o;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.IsAsset) return;
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (deferDepth > 0) pendingAwake.Add(c);
			else if (c.gameObject.activeInHierarchy) Awaken(c);
		}

		internal static void BeginDefer()
		{
			deferDepth++;
		}

		internal static void EndDefer()
		{
			if (--deferDepth > 0) return;
			while (pendingAwake.Count > 0)
			{
				var list = pendingAwake;
				pendingAwake = new List<Component>();
				foreach (var c in list)
				{
					if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
				}
			}
		}

		static void Awaken(Component c)
		{
			if (c is AudioSource source) source.PlayOnAwake();
			if (c is Animator animator) animator.Restart();
			if (!(c is MonoBehaviour mb)) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				CallMessage(mb, "Awake", null);
			}
			if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enableSent = true;
				CallMessage(mb, "OnEnable", null);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (go.IsAsset || deferDepth > 0) return;
			foreach (var g in go.SelfAndDescendants(true).ToArray())
			{
				if (g != go && !g.activeSelf) continue;
				foreach (var c in g.LiveComponents().ToArray())
				{
					if (nowActive)
					{
						if (g.activeInHierarchy) Awaken(c);
					}
					else if (c is MonoBehaviour mb && mb.enableSent)
					{
						mb.enableSent = false;
						CallMessage(mb, "OnDisable", null);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.awoken || b.gameObject.IsAsset || deferDepth > 0) return;
			if (mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
			{
				mb.enableSent = true;
				CallMessage(mb, "OnEnable", null);
			}
			else if (!mb.enabled && mb.enableSent)
			{
				mb.enableSent = false;
				CallMessage(mb, "OnDisable", null);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj.destroyQueued) return;
			if (delay <= 0f) obj.destroyQueued = true;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				SendDisable(go);
				// As Unity: the object's own scripts get OnDestroy first, while its children are still there.
				// Each still finds the others (GetComponent) in its OnDestroy; they are gone once all were told.
				var own = go.components.ToArray();
				foreach (var c in own) DestroyComponent(c, false);
				foreach (var c in own) c.destroyed = true;
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				go.transform.parent?.children.Remove(go.transform);
				go.destroyed = true;
				sceneObjects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) DestroyNow(c.gameObject);
				else
				{
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
				}
			}
			else
			{
				CallMessage(obj, "OnDisable", null);
				CallMessage(obj, "OnDestroy", null);
				obj.destroyed = true;
			}
		}

		// As Unity deactivates a hierarchy before it destroys it: every enabled script of it gets OnDisable (parent first)
		// while all its objects and components are still there, then each is destroyed.
		static void SendDisable(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.enableSent && !mb.destroyed)
				{
					mb.enableSent = false;
					CallMessage(mb, "OnDisable", null);
				}
			}
			foreach (var child in go.transform.children.ToArray()) SendDisable(child.gameObject);
		}

		static void DestroyComponent(Component c, bool markDestroyed = true)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.enableSent)
				{
					mb.enableSent = false;
					CallMessage(mb, "OnDisable", null);
				}
				if (mb.awoken) CallMessage(mb, "OnDestroy", null);
				behaviours.Remove(mb);
			}
			if (markDestroyed) c.destroyed = true;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string methodName)
		{
			var key = (type, methodName);
			if (methodCache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls the named message on obj if it declares it; exceptions are logged as Unity does.</summary>
		internal static bool CallMessage(Object obj, string methodName, object arg)
		{
			var method = FindMethod(obj.GetType(), methodName);
			if (method == null) return false;
			try
			{
				var parameters = method.GetParameters();
				var result = method.Invoke(obj, parameters.Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && obj is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
				{
					StartCoroutine(mb, routine, methodName);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			Advance(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && match(c))) c.stopped = true;
		}

		static int waitFrame(Coroutine c)
		{
			return (int)c.resumeTime;
		}

		static void Advance(Coroutine c)
		{
			while (true)
			{
				if (c.stopped)
				{
					c.done = true;
					return;
				}
				var top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
						return;
					}
					if (top == c.fresh)
					{
						// As Unity: a yielded IEnumerator that ends without yielding resumes its parent on the next frame.
						c.fresh = null;
						c.waitingOn = null;
						c.resumeTime = Time.frameCount;
						return;
					}
					continue;
				}
				if (top == c.fresh) c.fresh = null;
				var y = top.Current;
				c.waitingOn = y;
				switch (y)
				{
					case WaitForSeconds ws:
						c.resumeTime = Time.time + ws.seconds;
						return;
					case Coroutine other:
						if (other.done) continue;
						return;
					case AsyncOperation op:
						if (op.isDone) continue;
						return;
					case IEnumerator nested:
						c.stack.Push(nested);
						c.fresh = nested;
						continue;
					case WaitForEndOfFrame _:
						return;
					default:
						c.resumeTime = Time.frameCount;
						return;
				}
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			switch (c.waitingOn)
			{
				case WaitForEndOfFrame _:
					return endOfFrame;
				case WaitForSeconds _:
					return !endOfFrame && Time.time >= c.resumeTime;
				case Coroutine other:
					return other.done;
				case AsyncOperation op:
					return op.isDone;
				default:
					return !endOfFrame && waitFrame(c) < Time.frameCount;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.stopped || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (Ready(c, endOfFrame)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		sealed class InvokeCall
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeat;
			public bool cancelled;
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, methodName = methodName, time = Time.time + delay, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.cancelled || i.owner.destroyed)
				{
					i.cancelled = true;
					continue;
				}
				if (Time.time < i.time || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.repeat > 0f) i.time += i.repeat;
				else i.cancelled = true;
				CallMessage(i.owner, i.methodName, null);
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- scenes ----

		sealed class SceneLoad
		{
			public string name;
			public SceneManagement.LoadSceneMode mode;
			public AsyncOperation operation;
		}

		internal static AsyncOperation QueueLoad(string sceneName, SceneManagement.LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			if (!sceneBuilders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			pendingLoads.Add(new SceneLoad { name = sceneName, mode = mode, operation = op });
			return op;
		}

		/// <summary>Loads a scene at once: the host's start and the tests begin here.</summary>
		public static void LoadScene(string sceneName)
		{
			BuildScene(new SceneLoad { name = sceneName, mode = SceneManagement.LoadSceneMode.Single, operation = new AsyncOperation() });
		}

		static void BuildScene(SceneLoad load)
		{
			if (!sceneBuilders.TryGetValue(load.name, out var builder))
			{
				Debug.LogError("Scene '" + load.name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (load.mode == SceneManagement.LoadSceneMode.Single)
			{
				foreach (var root in SceneRoots().Where(g => !g.dontDestroyOnLoad).ToArray()) DestroyNow(root);
				activeSceneName = load.name;
			}
			BeginDefer();
			buildingScene = load.name;
			try
			{
				builder();
			}
			finally
			{
				buildingScene = null;
				EndDefer();
			}
			SceneManagement.SceneManager.RaiseSceneLoaded(new SceneManagement.Scene(load.name), load.mode);
			load.operation.Finish();
		}

		static void ProcessLoads()
		{
			foreach (var load in pendingLoads.ToArray())
			{
				if (!load.operation.allowSceneActivation)
				{
					load.operation.progressValue = 0.9f;
					continue;
				}
				pendingLoads.Remove(load);
				BuildScene(load);
			}
		}

		// ---- the frame loop ----

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Step()
		{
			if (!Running) return;
			Time.Advance();
			Input.BeginFrame();
			foreach (var mb in behaviours.ToArray())
			{
				if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
				{
					mb.started = true;
					CallMessage(mb, "Start", null);
				}
			}
			// No FixedUpdate or physics message is sent anywhere in this loop, unlike Unity, which
			// runs FixedUpdate on its fixed time step ahead of Update.
			foreach (var mb in behaviours.ToArray())
			{
				if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "Update", null);
			}
			RunInvokes();
			RunCoroutines(false);
			Animator.StepAll();
			foreach (var mb in behaviours.ToArray())
			{
				if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate", null);
			}
			// As Unity after rendering: the immediate-mode GUI of the frame
			GUI.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it several times a frame, once for
			// each GUI event such as layout, repaint and input.
			foreach (var mb in behaviours.ToArray())
			{
				if (!mb.started || !mb.isActiveAndEnabled || FindMethod(mb.GetType(), "OnGUI") == null) continue;
				GUI.owner = Input.Path(mb.transform);
				CallMessage(mb, "OnGUI", null);
			}
			if (GUI.pendingClick != null) Debug.Log("input: GUI/" + GUI.pendingClick + " is not on screen");
			GUI.pendingClick = null;
			RunCoroutines(true);
			// As Unity: what was destroyed this frame is gone before the frame is seen (the screen is printed after)
			var due = destroyQueue.Where(d => d.Value <= Time.time).ToArray();
			foreach (var d in due)
			{
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
			PlayerPrefs.Flush();
			if (quitRequested)
			{
				Shutdown();
				return;
			}
			ProcessLoads();
		}

		/// <summary>Runs frames until the count is reached or the game quits; returns the frames run.</summary>
		public static int Run(int frames)
		{
			int n = 0;
			while (Running && n < frames)
			{
				Step();
				n++;
			}
			return n;
		}

		/// <summary>The player closes: OnApplicationQuit, then every object is torn down.</summary>
		public static void Shutdown()
		{
			if (!Running) return;
			foreach (var mb in behaviours.ToArray())
			{
				if (!mb.destroyed) CallMessage(mb, "OnApplicationQuit", null);
			}
			foreach (var root in SceneRoots().ToArray()) DestroyNow(root);
			PlayerPrefs.Flush();
			Running = false;
		}

		internal static void RequestQuit()
		{
			quitRequested = true;
		}
	}
}
