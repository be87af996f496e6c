using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MusicPlaylist : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("The fade duration in seconds.")]
    public float fadeDuration;
    [Tooltip("Time in seconds between two tracks. Only applicable when crossfading is disabled")]
    public float silenceDuration;
    [Tooltip("Enable to crossfade between tracks.")]
    public bool crossfade;

    public AudioClip[] musicClips;
    [Tooltip("Specifiy which elements in Music Clips to choose from when starting game.")]
    public int[] startingSongs;

    public float SongProgress { get; private set; }
    public int ClipCount { get { return musicClips.Length; } }
    public AudioSource CurrentlyUsedSource { get; private set; }
    private List<AudioSource> audioSources = Memory.New<List<AudioSource>>();

    [Header("|--- Jukebox ---|")]
    [Tooltip("Enable to see controls in inspector while playing in Editor.")]
    public bool enable;

    // A list which holds all the songs which have been played recently.
    private List<AudioClip> songsPlayed = Memory.New<List<AudioClip>>();
    private float silenceTimer;

    public AudioSource underworldMusic;
    private bool isPaused = false;

    private GameOverUI gameOverUI;

    void Awake()
    {
        // Get all the components in this object and split in all the audio sources found.
        audioSources = GetComponents<AudioSource>().ToList<AudioSource>();

        // Sleight of hand for effect.
        silenceTimer = silenceDuration;

        // A GameOverUI must exist in the scene. Without one, the next line throws.
        gameOverUI = FindObjectOfType<GameOverUI>();
        gameOverUI.OnGameOver.AddListener(OnGameOver);
    }

    void OnDestroy()
    {
        gameOverUI.OnGameOver.RemoveListener(OnGameOver);
    }

    void Update()
    {
        if (CurrentlyUsedSource != null && !isPaused)
        {
            // Fraction of the track played: 30 s into a 120 s clip gives 0.25. This stops updating
            // once game over sets isPaused.
            SongProgress = CurrentlyUsedSource.time / CurrentlyUsedSource.clip.length;

            // Subtract the playback time by the length of the song. This could possibly return a decimal to 6 decimal points.
            float songTimeRemaining = CurrentlyUsedSource.clip.length - CurrentlyUsedSource.time;

            // The next track starts while the current one still has fadeDuration seconds left, so
            // a crossfade has time to finish.
            if (songTimeRemaining <= fadeDuration)
            {
                SwitchSongRandomly();
            }
        }
    }

    void Start()
    {
        // startingSongs must be non-empty and hold valid musicClips indices. The upper bound of
        // Range is exclusive here.
        int index = startingSongs[UnityEngine.Random.Range(0, startingSongs.Length)];
        SwitchToSpecificSong(index);
    }

    public void SwitchSongRandomly()
    {
        if (CurrentlyUsedSource != null && CurrentlyUsedSource.isPlaying)
        {
            StartCoroutine("FadeOut", CurrentlyUsedSource);
        }

        AudioSource source = GetFreeAudioSource();
        // When every clip is in the recent history, all clips become candidates again, so repeats
        // are possible.
        List<AudioClip> candidates = musicClips.WhereNot(songsPlayed.Contains).ToList();
        if (candidates.Count == 0) candidates = musicClips.ToList();
        source.clip = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        source.volume = 0f;

        // With crossfade, the new track plays at once. Otherwise FadeInDelayed holds it back until
        // silenceDuration has passed.
        if (crossfade)
        {
            source.Play();
            StartCoroutine("FadeIn", source);
        }
        else
        {
            StartCoroutine("FadeInDelayed", source);
        }

        songsPlayed.Add(source.clip);

        // Remove old songs from list if needed.
        if (songsPlayed.Count > 6)
        {
            songsPlayed.RemoveAt(0);
        }

        CurrentlyUsedSource = source;
    }

    public void SwitchToSpecificSong(int index)
    {
        // Fade out the song if it is playing.
        if (CurrentlyUsedSource != null)
        {
            StartCoroutine("FadeOut", CurrentlyUsedSource);
        }

        AudioSource source = GetFreeAudioSource();
        source.clip = musicClips[index];
        source.volume = 0f;
        source.Play();

        songsPlayed.Add(source.clip);

        // Remove old songs from list if needed.
        if (songsPlayed.Count > 4)
        {
            songsPlayed.RemoveAt(0);
        }

        CurrentlyUsedSource = source;
        StartCoroutine("FadeIn", source);
    }
    
    public void SwitchBetweenUnderworld(bool enter)
    {
        // Cancels all fades first, including track fades in progress, so only the underworld pair
        // runs.
        StopAllCoroutines();

        // Rewound in both directions, so on leaving, the fade-out plays from the start of the
        // clip.
        underworldMusic.time = 0;

        if (enter)
        {
            // The current track is paused, not stopped, after a 1 s fade, so leaving resumes it
            // where it was.
            StartCoroutine("FadeOutCurrentSource", 1f);

            underworldMusic.Play();
            StartCoroutine("FadeIn", underworldMusic);
        }
        else
        {
            StartCoroutine("FadeInCurrentSource", 1f);
            StartCoroutine("FadeOut", underworldMusic);
        }
    }

    /// <summary>
    /// A paused source reports not playing, so faded-out sources are reused. Sources are never
    /// removed, so the pool only grows.
    /// </summary>
    private AudioSource GetFreeAudioSource()
    {
        // Find an non playing audio source to use.
        foreach (AudioSource source in audioSources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        // If no free audio source could be found, then make a new one.
        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        audioSources.Add(newSource);
        return newSource;
    }

    public float GetCurrentSongLength()
    {
        // Return the current clip length if available.
        if (CurrentlyUsedSource != null)
        {
            return CurrentlyUsedSource.clip.length;
        }
        // If no clip is available return 0.
        return 0f;
    }

    public float GetCurrentPositionInSong()
    {
        // Return the current playback position if available.
        if (CurrentlyUsedSource != null)
        {
            return CurrentlyUsedSource.time;
        }
        // If no clip is available return 0.
        return 0f;
    }

    IEnumerator FadeIn(AudioSource source)
    {
        while (source.volume < 1f)
        {
            source.volume += Time.unscaledDeltaTime / fadeDuration;
            yield return null;
        }
    }

    /// <summary>
    /// silenceTimer is shared and reset only after the wait, so it measures silence since the last
    /// delayed start.
    /// </summary>
    IEnumerator FadeInDelayed(AudioSource source)
    {
        while (silenceTimer <= silenceDuration)
        {
            silenceTimer += Time.unscaledDeltaTime;
            yield return null;
        }
        silenceTimer = 0f;
        source.Play();

        while (source.volume < 1f)
        {
            source.volume += Time.unscaledDeltaTime / fadeDuration;
            yield return null;
        }
    }

    IEnumerator FadeInCurrentSource(float duration)
    {
        CurrentlyUsedSource.UnPause();

        while (CurrentlyUsedSource.volume < 1f)
        {
            CurrentlyUsedSource.volume += Time.unscaledDeltaTime / duration;
            yield return null;
        }
    }

    /// <summary>
    /// Pauses instead of stopping, so FadeInCurrentSource can unpause at the same position.
    /// </summary>
    IEnumerator FadeOutCurrentSource(float duration)
    {
        while (CurrentlyUsedSource.volume > 0f)
        {
            CurrentlyUsedSource.volume -= Time.unscaledDeltaTime / duration;

            // This is a failsafe in case somehow the player stops at time 0.02 of his song causing it to not complete.
            if (!CurrentlyUsedSource.isPlaying) CurrentlyUsedSource.volume = 0f;

            yield return null;
        }

        CurrentlyUsedSource.Pause();
    }

    IEnumerator FadeOut(AudioSource source)
    {
        while (source.volume > 0f)
        {
            source.volume -= Time.unscaledDeltaTime / fadeDuration;

            // This is a failsafe in case somehow the player stops at time 0.02 of his song causing it to not complete.
            if (!source.isPlaying) source.volume = 0f;

            yield return null;
        }

        source.Pause();
    }
    
    void OnGameOver()
    {
        // Stops Update from switching tracks after game over. The fade length comes from
        // gameOverDelay.
        isPaused = true;

        StopAllCoroutines();
        StartCoroutine(FadeOutCurrentSource(gameOverUI.gameOverDelay));
    }
}
