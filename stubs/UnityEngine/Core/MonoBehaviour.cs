// Stand-in for UnityEngine.MonoBehaviour, ScriptableObject and the yield instructions (Unity engine): coroutines
// (by IEnumerator or by method name), Invoke by name, all run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Starting a coroutine hands its enumerator to Engine, which returns the Coroutine record;
	/// StopCoroutine only flags that record as stopped.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Engine.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var args = method.GetParameters().Length == 0 ? null : new[] { value };
			var routine = (IEnumerator)method.Invoke(this, args);
			if (!gameObject.activeInHierarchy) return null;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.stopped = true;
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1f);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Cloner.FillSerializedDefaults(so);
			so.name = "";
			Engine.CallMessage(so, "Awake", null);
			Engine.CallMessage(so, "OnEnable", null);
			return so;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		// The nested IEnumerator on top of the stack that has not yielded yet
		internal IEnumerator fresh;
		internal object waitingOn;
		internal float resumeTime;
		internal bool stopped;
		internal bool done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool finished;
		internal float progressValue;

		public bool isDone
		{
			get { return finished; }
		}

		public float progress
		{
			get { return finished ? 1f : progressValue; }
		}

		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }

		/// <summary>
		/// Unlike Unity, which calls a handler added after the operation has finished right away,
		/// this plain event only reaches handlers added before Finish runs.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal void Finish()
		{
			finished = true;
			completed?.Invoke(this);
		}
	}
}
