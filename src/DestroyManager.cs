/*
 * Keeps one timer per object, holding its delay and due time. Destroy sets or replaces the timer,
 * Cancel drops it, RefreshTimer moves the due time to delay seconds from now, and Update destroys
 * each object that is due.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Destroys objects after a delay that can be cancelled or restarted.
/// </summary>
public class DestroyManager : MonoSingleton<DestroyManager>
{
    readonly Dictionary<GameObject, (float delay, float time)> timers = new Dictionary<GameObject, (float, float)>();

    public static void Destroy(GameObject go, float delay = 0)
    {
        Instance.timers[go] = (delay, Time.time + delay);
    }

    public static void Cancel(GameObject go)
    {
        Instance.timers.Remove(go);
    }

    public static void RefreshTimer(GameObject go)
    {
        var timers = Instance.timers;
        if (timers.TryGetValue(go, out var timer))
            timers[go] = (timer.delay, Time.time + timer.delay);
    }

    void Update()
    {
        // Collected into a list first, since removing entries while enumerating the dictionary
        // would throw; objects already destroyed elsewhere are dropped too.
        foreach (var go in timers.Where(p => p.Value.time <= Time.time || p.Key == null).Select(p => p.Key).ToList())
        {
            timers.Remove(go);
            if (go) Object.Destroy(go);
        }
    }
}
