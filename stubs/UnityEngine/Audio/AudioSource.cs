// Stand-in for UnityEngine.AudioSource (Unity engine): keeps clip, volume, pitch and loop; plays on awake if set; time
// and isPlaying follow the unscaled clock since Play (a clip that does not loop ends after its length); plays nothing,
// but the `screen` command lists what it would be playing, so a run shows what the player hears.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour, IScreenText
	{
		[SerializeField]
		AudioClip m_Clip;
		[SerializeField]
		float m_Volume = 1f;
		[SerializeField]
		float m_Pitch = 1f;
		[SerializeField]
		bool m_Loop;
		[SerializeField]
		bool m_Mute;
		[SerializeField]
		bool m_PlayOnAwake = true;
		[SerializeField]
		float m_SpatialBlend;
		[SerializeField]
		float m_MaxDistance = 500f;
		[SerializeField]
		bool m_BypassReverbZones;
		[SerializeField]
		AudioMixerGroup m_OutputAudioMixerGroup;

		enum State
		{
			Stopped,
			Playing,
			Paused
		}

		sealed class OneShot
		{
			public AudioClip clip;
			public float start;
			public float volumeScale;
		}

		State state;
		// While playing: the unscaled time at which the clip position was 0 (later than now during a delay).
		float startTime;
		// While stopped or paused: the position to play from.
		float position;
		readonly List<OneShot> oneShots = new List<OneShot>();

		/// <summary>Stand-in only: the clip of the last PlayOneShot, for tests to read.</summary>
		public AudioClip lastOneShotClip { get; private set; }

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (value == m_Clip) return;
				if (state != State.Stopped) Stop();
				m_Clip = value;
			}
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set
			{
				float now = time;
				m_Pitch = Mathf.Clamp(value, -3f, 3f);
				if (Update() == State.Playing && Time.unscaledTime >= startTime) startTime = Time.unscaledTime - now / Speed;
			}
		}

		public bool loop
		{
			get { return m_Loop; }
			set
			{
				float now = time;
				m_Loop = value;
				if (Update() == State.Playing && Time.unscaledTime >= startTime) startTime = Time.unscaledTime - now / Speed;
			}
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public float spatialBlend
		{
			get { return m_SpatialBlend; }
			set { m_SpatialBlend = Mathf.Clamp01(value); }
		}

		public float maxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = value; }
		}

		public bool bypassReverbZones
		{
			get { return m_BypassReverbZones; }
			set { m_BypassReverbZones = value; }
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return m_OutputAudioMixerGroup; }
			set { m_OutputAudioMixerGroup = value; }
		}

		float Speed
		{
			get { return Mathf.Abs(m_Pitch) < 0.0001f ? 0.0001f : Mathf.Abs(m_Pitch); }
		}

		float Length
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		// Brings the state up to the clock: a clip that does not loop stops at its end; a disabled source is stopped.
		State Update()
		{
			if (!isActiveAndEnabled)
			{
				if (state != State.Stopped) Stop();
				oneShots.Clear();
				return state;
			}
			float now = Time.unscaledTime;
			oneShots.RemoveAll(s => s.clip == null || (now - s.start) * Speed >= s.clip.length);
			if (state == State.Playing && !m_Loop && (m_Clip == null || (now - startTime) * Speed >= Length))
			{
				state = State.Stopped;
				position = 0f;
			}
			return state;
		}

		/// <summary>True while the clip plays (also during a PlayDelayed wait) or a one-shot still sounds; false when paused.</summary>
		public bool isPlaying
		{
			get { return Update() == State.Playing || oneShots.Count > 0; }
		}

		/// <summary>The playback position in seconds of the clip.</summary>
		public float time
		{
			get
			{
				if (Update() != State.Playing) return position;
				float t = (Time.unscaledTime - startTime) * Speed;
				if (t <= 0f) return 0f;
				return m_Loop && Length > 0f ? t % Length : Mathf.Min(t, Length);
			}
			set
			{
				float t = Mathf.Clamp(value, 0f, Length);
				if (Update() == State.Playing) startTime = Time.unscaledTime - t / Speed;
				else position = t;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		/// <summary>Plays the clip after the delay in seconds: from the position set while stopped, else from the start.</summary>
		public void PlayDelayed(float delay)
		{
			Update();
			if (m_Clip == null || !isActiveAndEnabled)
			{
				if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			float from = state == State.Stopped ? position : 0f;
			if (from >= Length) from = 0f;
			state = State.Playing;
			startTime = Time.unscaledTime + Mathf.Max(0f, delay) - from / Speed;
			position = 0f;
		}

		// As Unity: a source set to play on awake starts its clip when it comes alive or is enabled.
		internal void PlayOnAwake()
		{
			if (m_PlayOnAwake && m_Clip != null && isActiveAndEnabled && Update() == State.Stopped) Play();
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
				return;
			}
			Update();
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			lastOneShotClip = clip;
			oneShots.Add(new OneShot { clip = clip, start = Time.unscaledTime, volumeScale = volumeScale });
		}

		/// <summary>Stops the clip and the one-shots; the position goes back to 0.</summary>
		public void Stop()
		{
			state = State.Stopped;
			position = 0f;
			oneShots.Clear();
		}

		public void Pause()
		{
			if (Update() != State.Playing) return;
			position = time;
			state = State.Paused;
		}

		public void UnPause()
		{
			if (Update() != State.Paused) return;
			state = State.Playing;
			startTime = Time.unscaledTime - position / Speed;
			position = 0f;
		}

		static string Describe(AudioClip clip, float volume, bool muted)
		{
			var text = "♪ " + (clip != null ? clip.name : "");
			if (muted) return text + " (muted)";
			if (Mathf.Abs(volume - 1f) > 0.001f) text += " (volume " + volume.ToString("0.##", CultureInfo.InvariantCulture) + ")";
			return text;
		}

		string IScreenText.ScreenText
		{
			get
			{
				var parts = new List<string>();
				if (Update() == State.Playing && Time.unscaledTime >= startTime) parts.Add(Describe(m_Clip, m_Volume, m_Mute));
				parts.AddRange(oneShots.Select(s => Describe(s.clip, m_Volume * s.volumeScale, m_Mute)));
				return string.Join(", ", parts);
			}
		}

		bool IScreenText.Visible
		{
			get { return isActiveAndEnabled; }
		}
	}

	public sealed class AudioClip : Object
	{
		[SerializeField]
		int m_Samples;
		[SerializeField]
		int m_Channels = 1;
		[SerializeField]
		int m_Frequency = 44100;

		AudioClip()
		{
		}

		/// <summary>A silent clip: only its name and length matter here.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
		}

		/// <summary>The length in seconds.</summary>
		public float length
		{
			get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}
}
