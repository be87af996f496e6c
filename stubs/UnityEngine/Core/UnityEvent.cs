// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with runtime listeners and the persistent calls a scene
// or prefab sets up (target object, method name and an optional argument), which Instantiate clones and remaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasArgument;
		public string stringArgument;
		public float floatArgument;
		public int intArgument;
		public bool boolArgument;
		public Object objectArgument;
		public int argumentKind;

		internal void Invoke(object[] eventArgs)
		{
			if (!target) return;
			object[] args = eventArgs;
			if (hasArgument)
			{
				switch (argumentKind)
				{
					case 1: args = new object[] { stringArgument }; break;
					case 2: args = new object[] { floatArgument }; break;
					case 3: args = new object[] { intArgument }; break;
					case 4: args = new object[] { boolArgument }; break;
					default: args = new object[] { objectArgument }; break;
				}
			}
			var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
			{
				Debug.LogError("Persistent call " + methodName + " not found on " + target.name);
				return;
			}
			try
			{
				method.Invoke(target, args);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField]
		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		[NonSerialized]
		protected readonly List<Delegate> listeners = new List<Delegate>();

		/// <summary>What the scene or prefab sets in the inspector: call target.methodName(argument) on Invoke.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			var call = new PersistentCall { target = target, methodName = methodName, hasArgument = argument != null };
			switch (argument)
			{
				case string s: call.stringArgument = s; call.argumentKind = 1; break;
				case float f: call.floatArgument = f; call.argumentKind = 2; break;
				case int i: call.intArgument = i; call.argumentKind = 3; break;
				case bool b: call.boolArgument = b; call.argumentKind = 4; break;
				case Object o: call.objectArgument = o; break;
			}
			m_PersistentCalls.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		protected void InvokeAll(params object[] args)
		{
			foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(args);
			foreach (var listener in listeners.ToArray())
			{
				try
				{
					listener.DynamicInvoke(args);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			// Only the first matching copy of a listener added more than once is removed in this
			// stub; Unity removes every runtime listener with the same target and method.
			listeners.Remove(call);
		}

		public void Invoke()
		{
			InvokeAll();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			listeners.Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeAll(arg0);
		}
	}
}
