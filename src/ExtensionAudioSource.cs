/*
 * Coroutine extensions that play an AudioSource, ramp its volume linearly each frame, then call
 * onComplete; nothing happens until they run under StartCoroutine. The step is startingVolume /
 * duration per second, so the ramp lasts about duration seconds: from 0.8 over 2 s the volume
 * drops 0.4 per second.
 */
using UnityEngine;
using System.Collections;

public static class ExtensionAudioSource
{
    public static IEnumerator fadeOut(this AudioSource audioSource, AudioClip audioClip, float duration, System.Action onComplete)
    {
        audioSource.clip = audioClip;
        audioSource.Play();
        float startingVolume = audioSource.volume;
        while (audioSource.volume > 0)
        {
            audioSource.volume -= Time.deltaTime * startingVolume / duration;
            yield return null;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public static IEnumerator fadeOut(this AudioSource audioSource, float duration, System.Action onComplete)
    {
        audioSource.Play();
        float startingVolume = audioSource.volume;
        while (audioSource.volume > 0)
        {
            audioSource.volume -= Time.deltaTime * startingVolume / duration;
            yield return null;
        }

        audioSource.volume = 0;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// startingVolume is the target here; the ramp starts from the source's current volume, and the
    /// final assignment removes any overshoot from the last step.
    /// </summary>
    public static IEnumerator fadeIn(this AudioSource audioSource, AudioClip audioClip, float duration, float startingVolume, System.Action onComplete)
    {
        audioSource.clip = audioClip;
        audioSource.Play();
        while (audioSource.volume < startingVolume)
        {
            audioSource.volume += Time.deltaTime * startingVolume / duration;
            yield return null;
        }

        audioSource.volume = startingVolume;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public static IEnumerator fadeIn(this AudioSource audioSource, float duration, float startingVolume, System.Action onComplete)
    {
        audioSource.Play();

        while (audioSource.volume < startingVolume)
        {
            audioSource.volume += Time.deltaTime * startingVolume / duration;
            // Logs this source's sample position beside Synchro.singleton.Master's on every frame
            // of the ramp.
            Debug.Log("audioSource Time Samples " + audioSource.timeSamples + " Synchro = " + Synchro.singleton.Master.timeSamples);
            yield return null;
        }

        audioSource.volume = startingVolume;

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
