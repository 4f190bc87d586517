/*
 * Wraps an AudioSource with a paused flag, which Pause and Resume keep in step by pausing and
 * unpausing the source.
 */
using UnityEngine;

/// <summary>
/// A sound played by SoundManager.
/// </summary>
public class Audio
{
    public AudioSource audioSource;
    public bool paused;

    public Audio(AudioSource audioSource)
    {
        this.audioSource = audioSource;
    }

    public void Pause()
    {
        paused = true;
        audioSource.Pause();
    }

    public void Resume()
    {
        paused = false;
        audioSource.UnPause();
    }
}
