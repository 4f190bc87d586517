using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    public static T RandomItem<T>(this IList<T> list)
    {
        return list.Count == 0 ? default : list[Random.Range(0, list.Count)];
    }

    public static T LastItem<T>(this IList<T> list)
    {
        return list.Count == 0 ? default : list[list.Count - 1];
    }

    public static Vector3 XZ(this Vector3 v)
    {
        return new Vector3(v.x, 0, v.z);
    }

    public static Vector3 Y(this Vector3 v)
    {
        return new Vector3(0, v.y, 0);
    }

    /// <summary>
    /// A point min..max away from v in a random direction on the XZ plane.
    /// </summary>
    public static Vector3 RandomizeXZ(this Vector3 v, float min, float max)
    {
        return v + Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward * Random.Range(min, max);
    }

    /// <summary>
    /// Parents t under parent, placing it so pivot (a child of t), or else t itself, sits at the
    /// parent's origin; rotation and scale are reset to the parent's or kept as they are in the world.
    /// </summary>
    public static void Set(this Transform t, Transform parent, Transform pivot = null, bool resetRotation = true, bool resetScale = true)
    {
        t.SetParent(parent);
        if (resetRotation) t.localRotation = Quaternion.identity;
        if (resetScale) t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
        if (pivot) t.position += parent.position - pivot.position;
    }
}
