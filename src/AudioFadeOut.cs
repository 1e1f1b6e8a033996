using System.Collections;
using UnityEngine;

/// <summary>
/// Fades an AudioSource out as a coroutine.
/// </summary>
public static class AudioFadeOut
{
    /// <summary>
    /// Lowers the volume a step each frame, so that it reaches 0 after fadeTime seconds, then stops the
    /// source.
    /// </summary>
    public static IEnumerator FadeOut(AudioSource audioSource, float fadeTime)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            audioSource.volume -= startVolume * Time.deltaTime / fadeTime;
            yield return null;
        }

        audioSource.volume = 0;
        audioSource.Stop();
    }
}
