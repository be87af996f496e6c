// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps whether it plays and its emission settings; no
// particle is simulated, and a playing system plays until stopped (as a looping one does).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField]
		bool m_PlayOnAwake = true;
		[SerializeField]
		bool m_EmissionEnabled = true;
		bool? started;
		bool paused;

		// Until played or stopped, a system plays on awake if so set, while its object is active.
		bool playing
		{
			get { return started ?? (m_PlayOnAwake && gameObject.activeInHierarchy); }
			set { started = value; }
		}

		public bool isPlaying
		{
			get { return playing && !paused; }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				system.playing = true;
				system.paused = false;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				system.playing = false;
				system.paused = false;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		/// <summary>A view of the system's emission settings, as Unity's module struct: setting it changes the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool enabled
			{
				get { return system.m_EmissionEnabled; }
				set { system.m_EmissionEnabled = value; }
			}
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}
	}
}
