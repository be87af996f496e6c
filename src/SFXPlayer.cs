using UnityEngine;

/// <summary>
/// Plays 2D UI and event sounds (clips of GlobalSFXStore) on its own AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SFXPlayer : MonoBehaviour
{
    public static SFXPlayer Instance { get; private set; }

    private AudioSource source;

    private void Awake()
    {
        Instance = this;
        source = GetComponent<AudioSource>();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        source.PlayOneShot(clip, volume);
    }
}
