/*
 * Fades out and then stops the AudioSource on the same GameObject.
 */
using UnityEngine;
using System.Collections;

public class SimpleMusicPlaylist : MonoBehaviour
{
    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();    
    }

    public void StartFadeOut()
    {
        StartCoroutine(FadeOut());
    }

    const float fadeOutTime = 0.8f;

    IEnumerator FadeOut()
    {
        // Volume falls by about 1.25 per second and stops at 0.1, so a fade from 1 takes about
        // 0.72 s.
        while(source.volume > 0.1f)
        {
            source.volume -= Time.deltaTime / fadeOutTime;
            yield return null;
        }

        source.Stop();
    }
}
