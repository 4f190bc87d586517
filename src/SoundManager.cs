/*
 * Plays a clip on a new child object named Sound under the given parent and returns an int id,
 * which GetSoundAudio maps to its Audio wrapper or to null for an unknown id. Ids count up from 1
 * and are not reused. Each PlaySound first drops the entries whose AudioSource has been destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays clips on child objects of a parent; a non-looping one goes when its clip ends.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    readonly Dictionary<int, Audio> sounds = new Dictionary<int, Audio>();
    int lastId;

    public static int PlaySound(AudioClip clip, float volume, bool loop, Transform parent)
    {
        var sounds = Instance.sounds;
        foreach (int old in sounds.Where(p => p.Value.audioSource == null).Select(p => p.Key).ToList())
            sounds.Remove(old);

        var go = new GameObject("Sound");
        go.transform.SetParent(parent, false);
        var source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
        if (!loop) Object.Destroy(go, clip ? clip.length : 0);
        sounds[++Instance.lastId] = new Audio(source);
        return Instance.lastId;
    }

    public static Audio GetSoundAudio(int id)
    {
        return Instance.sounds.TryGetValue(id, out var audio) ? audio : null;
    }
}
