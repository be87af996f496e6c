// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): the mixer keeps the exposed values set
// on it (GetFloat returns what SetFloat stored); no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

		public AudioMixer()
		{
		}

		/// <summary>Stores the value of an exposed parameter.</summary>
		public bool SetFloat(string name, float value)
		{
			exposed[name] = value;
			return true;
		}

		/// <summary>False when the parameter was never set (no mixer asset tells its default here).</summary>
		public bool GetFloat(string name, out float value)
		{
			return exposed.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixerGroup()
		{
		}
	}
}
