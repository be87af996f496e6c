// The Boot scene: Startup with its mixer, volume names and prefabs; the Steam object (Steam, SteamAchievements,
// SteamHeartbeat) among the Steam prefabs; when done, Startup.SwitchScene("Menu").
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace Crest.Host
{
	public static partial class Scenes
	{
		static void Boot()
		{
			var steam = Build.Prefab("Steam", go =>
			{
				go.AddComponent<Steam>();
				go.AddComponent<SteamAchievements>();
				go.AddComponent<SteamHeartbeat>();
			});
			var startup = Build.Add<Startup>(Build.Obj("Startup"),
				"mixer", new AudioMixer(),
				"masterVolumeName", "MasterVolume",
				"musicVolumeName", "MusicVolume",
				"effectsVolumeName", "EffectsVolume",
				"prefabs", new GameObject[0],
				"debugPrefabs", new GameObject[0],
				"steamPrefabs", new[] { steam });
			Build.Get<UnityEvent>(startup, "onDone").AddPersistentListener(startup, "SwitchScene", "Menu");
		}
	}
}
