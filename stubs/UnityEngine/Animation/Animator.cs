// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and StateMachineBehaviour (Unity
// engine): the animator keeps the parameters its states read (bools, triggers, floats; by name or by hash, Unity's hash). The
// state machine is only what the host gives a controller (stand-in only: AddState, AddTransition): named, tagged states
// on the base layer, entered through a trigger (consumed) or a bool; without states no state is ever entered. A state's
// clip may key the object's active flag (AddActiveKey). An animator whose object becomes active
// again starts over at the default state, as Unity resets it. Each frame an animator with a controller sends
// OnAnimatorMove to the scripts on its object, with the root motion that the controller stand-in gives (none unless the
// host set it), and the animation events the host put on the clips of its parameters (AddEvent; AnimatorOverrideController).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[SerializeField]
		RuntimeAnimatorController m_Controller;
		[SerializeField]
		AnimatorUpdateMode m_UpdateMode;
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly List<string> layerNames = new List<string> { "Base Layer" };
		readonly HashSet<int> triggers = new HashSet<int>();
		int m_State = -1;
		// How long the current state has played, and how many of its active keys were applied.
		float m_StateTime;
		int m_KeysApplied;
		// How long the clip of each animation event has played (absent while its parameter is not set).
		readonly Dictionary<RuntimeAnimatorController.ClipEvent, float> eventClocks = new Dictionary<RuntimeAnimatorController.ClipEvent, float>();

		/// <summary>Unity's hash of a state or parameter name: the CRC-32 of its UTF-8 bytes.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; }
		}

		public AnimatorUpdateMode updateMode
		{
			get { return m_UpdateMode; }
			set { m_UpdateMode = value; }
		}

		Vector3 m_DeltaPosition;

		/// <summary>The root motion of this frame: zero unless the controller stand-in has a rule for the parameters set.</summary>
		public Vector3 deltaPosition
		{
			get { return m_DeltaPosition; }
		}

		public void SetFloat(int id, float value)
		{
			floats[id] = value;
		}

		/// <summary>No state of the stand-in reads an integer parameter.</summary>
		public void SetInteger(int id, int value)
		{
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			bools[id] = value;
		}

		public bool GetBool(int id)
		{
			return bools.TryGetValue(id, out var v) && v;
		}

		/// <summary>A trigger is a bool that stays set until reset (no transition consumes it here).</summary>
		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			bools[id] = true;
			triggers.Add(id);
		}

		/// <summary>Layer 0 is "Base Layer"; other names get the next index on first request, as if the controller had them.</summary>
		public int GetLayerIndex(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int index = layerNames.IndexOf(layerName);
			if (index < 0)
			{
				layerNames.Add(layerName);
				index = layerNames.Count - 1;
			}
			return index;
		}

		/// <summary>The stand-in's states are on the base layer only: no layer's weight changes them.</summary>
		public void SetLayerWeight(int layerIndex, float weight)
		{
		}

		/// <summary>The state of the base layer when the controller has states (the first is the default one); else the
		/// info names no state and has no tag.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex != 0 || m_Controller == null || m_Controller.states.Count == 0) return new AnimatorStateInfo();
			var state = m_Controller.states[Mathf.Max(m_State, 0)];
			return new AnimatorStateInfo(state.nameHash, state.fullPathHash, state.tagHash);
		}

		/// <summary>Enters the controller's state of that name (or full path) at once, if it has one.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (m_Controller == null) return;
			int index = m_Controller.states.FindIndex(st => st.nameHash == stateNameHash || st.fullPathHash == stateNameHash);
			if (index >= 0) EnterState(index);
		}

		public void StopPlayback()
		{
		}

		// Takes the first transition (from the current state or from any state) whose trigger or bool is set; a trigger
		// is consumed, a bool leading to the state the animator is in is not taken. One transition a frame, as Unity.
		void StepStates()
		{
			if (m_Controller.states.Count == 0) return;
			if (m_State < 0) EnterState(0);
			foreach (var t in m_Controller.transitions)
			{
				if ((t.from >= 0 && t.from != m_State) || !GetBool(t.parameter)) continue;
				if (triggers.Remove(t.parameter)) bools[t.parameter] = false;
				else if (t.to == m_State) continue;
				EnterState(t.to);
				return;
			}
		}

		void EnterState(int index)
		{
			m_State = index;
			m_StateTime = 0f;
			m_KeysApplied = 0;
		}

		// The keys of the current state's clip on the object's active flag, as the state plays.
		void StepActiveKeys(float deltaTime)
		{
			if (m_State < 0) return;
			var keys = m_Controller.states[m_State].activeKeys;
			m_StateTime += deltaTime;
			while (m_KeysApplied < keys.Count && keys[m_KeysApplied].time <= m_StateTime)
			{
				gameObject.SetActive(keys[m_KeysApplied++].active);
			}
		}

		// Called by the engine when the animator's object becomes active: it starts over at the default state.
		internal void Restart()
		{
			m_State = -1;
		}

		/// <summary>Advances by deltaTime: computes the root motion and sends OnAnimatorMove.</summary>
		public void Update(float deltaTime)
		{
			m_DeltaPosition = Vector3.zero;
			if (m_Controller == null) return;
			StepStates();
			StepActiveKeys(deltaTime);
			if (!isActiveAndEnabled) return;
			var rule = m_Controller.rootMotion.LastOrDefault(r => GetBool(r.parameter));
			if (rule != null)
			{
				float multiplier = rule.speedParameter != 0 && floats.TryGetValue(rule.speedParameter, out var m) ? m : 1f;
				m_DeltaPosition = transform.forward * (rule.metresPerSecond * multiplier * deltaTime);
			}
			foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
			{
				if (mb.isActiveAndEnabled) Engine.CallMessage(mb, "OnAnimatorMove", null);
			}
			StepEvents(deltaTime);
		}

		// Animation events: a clip plays while its parameter is set; its events fire as the clip passes their time.
		void StepEvents(float deltaTime)
		{
			foreach (var e in m_Controller.events)
			{
				if (e.parameter != 0 && !GetBool(e.parameter))
				{
					eventClocks.Remove(e);
					continue;
				}
				eventClocks.TryGetValue(e, out float before);
				float after = before + deltaTime;
				eventClocks[e] = after;
				int fired = 0;
				if (e.loop && e.time > 0f) fired = Mathf.FloorToInt(after / e.time) - Mathf.FloorToInt(before / e.time);
				else if (before < e.time && after >= e.time) fired = 1;
				for (int i = 0; i < fired; i++)
				{
					foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
					{
						if (mb.isActiveAndEnabled) Engine.CallMessage(mb, e.function, e.argument);
					}
				}
			}
		}

		// Called by the frame loop after Update and the coroutines, before LateUpdate, as Unity animates.
		internal static void StepAll()
		{
			foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy).ToArray())
			{
				foreach (var animator in go.GetComponents<Animator>())
				{
					if (animator.isActiveAndEnabled && animator.m_Controller != null)
					{
						animator.Update(animator.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
					}
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		readonly int m_Name;
		readonly int m_FullPath;
		readonly int m_Tag;

		internal AnimatorStateInfo(int nameHash, int fullPathHash, int tagHash)
		{
			m_Name = nameHash;
			m_FullPath = fullPathHash;
			m_Tag = tagHash;
		}

		public bool IsTag(string tag)
		{
			return m_Tag != 0 && Animator.StringToHash(tag) == m_Tag;
		}
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	/// <summary>The controller asset: here only a name and, stand-in only, the states and transitions of its base layer
	/// and the root motion of its moving states.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal sealed class State
		{
			public int nameHash;
			public int fullPathHash;
			public int tagHash;
			public readonly List<ActiveKey> activeKeys = new List<ActiveKey>();
		}

		internal sealed class ActiveKey
		{
			public float time;
			public bool active;
		}

		internal sealed class Transition
		{
			public int from;
			public int to;
			public int parameter;
		}

		internal readonly List<State> states = new List<State>();
		internal readonly List<Transition> transitions = new List<Transition>();

		internal sealed class RootMotion
		{
			public int parameter;
			public float metresPerSecond;
			public int speedParameter;
		}

		internal readonly List<RootMotion> rootMotion = new List<RootMotion>();

		internal sealed class ClipEvent
		{
			public int parameter;
			public float time;
			public string function;
			public float argument;
			public bool loop;
		}

		internal readonly List<ClipEvent> events = new List<ClipEvent>();

		public RuntimeAnimatorController()
		{
		}

		/// <summary>A copy of another controller's state machine, as an override controller shares it.</summary>
		protected RuntimeAnimatorController(RuntimeAnimatorController source)
		{
			states.AddRange(source.states);
			transitions.AddRange(source.transitions);
			rootMotion.AddRange(source.rootMotion);
			events.AddRange(source.events);
		}

		/// <summary>Stand-in only, for the host: a state of the base layer, with its tag; the first added is the default.</summary>
		public void AddState(string name, string tag = null)
		{
			states.Add(new State
			{
				nameHash = Animator.StringToHash(name),
				fullPathHash = Animator.StringToHash("Base Layer." + name),
				tagHash = string.IsNullOrEmpty(tag) ? 0 : Animator.StringToHash(tag)
			});
		}

		/// <summary>
		/// Stand-in only, for the host: a transition from the state (null: from any state) to another, taken when the
		/// trigger or bool parameter is set. Transitions are tried in the order added.
		/// </summary>
		public void AddTransition(string fromState, string toState, string parameter)
		{
			transitions.Add(new Transition
			{
				from = fromState == null ? -1 : StateIndex(fromState),
				to = StateIndex(toState),
				parameter = Animator.StringToHash(parameter)
			});
		}

		/// <summary>
		/// Stand-in only, for the host: the state's clip keys the animated object's active flag (Unity's GameObject
		/// IsActive curve): this long into the state the object is activated or deactivated. Add keys in time order.
		/// </summary>
		public void AddActiveKey(string state, float time, bool active)
		{
			states[StateIndex(state)].activeKeys.Add(new ActiveKey { time = time, active = active });
		}

		int StateIndex(string name)
		{
			int hash = Animator.StringToHash(name);
			int index = states.FindIndex(s => s.nameHash == hash);
			if (index < 0) throw new System.ArgumentException("no state " + name);
			return index;
		}

		/// <summary>
		/// Stand-in only, for the host: while the bool (or trigger) parameter is set, the animated object moves forward
		/// at this speed, times the float speedParameter if given and set, times Animator.speed. When several are set, the
		/// rule added last wins (add walking before running).
		/// </summary>
		public void AddRootMotion(string boolParameter, float metresPerSecond, string speedParameter = null)
		{
			rootMotion.Add(new RootMotion
			{
				parameter = Animator.StringToHash(boolParameter),
				metresPerSecond = metresPerSecond,
				speedParameter = string.IsNullOrEmpty(speedParameter) ? 0 : Animator.StringToHash(speedParameter)
			});
		}

		/// <summary>
		/// Stand-in only, for the host: an animation event on the clip played while the bool (or trigger) parameter is set
		/// (null: the clip the animator starts with): at this time into the clip it sends function(argument) to the
		/// scripts on the animated object; a looping clip sends it again each time that long passes.
		/// </summary>
		public void AddEvent(string boolParameter, float time, string function, float argument = 0f, bool loop = true)
		{
			events.Add(new ClipEvent
			{
				parameter = string.IsNullOrEmpty(boolParameter) ? 0 : Animator.StringToHash(boolParameter),
				time = time,
				function = function,
				argument = argument,
				loop = loop
			});
		}
	}

	/// <summary>A controller that plays other clips in the state machine of another controller (here: the same states,
	/// transitions and root motion, with the animation events added to it).</summary>
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public AnimatorOverrideController()
		{
		}

		public AnimatorOverrideController(RuntimeAnimatorController controller) : base(controller)
		{
		}
	}

	/// <summary>Called by Unity's state machine when a state has these behaviours; the stand-in's states have none: the
	/// callbacks never run.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
