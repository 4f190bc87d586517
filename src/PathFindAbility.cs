using UnityEngine;

/// <summary>
/// Leads a bot to its target. There is no navigation graph: it steers straight at the target, so
/// graphMask is only kept and tag availabilities change nothing.
/// </summary>
public class PathFindAbility : PassiveAbility
{
    const float reachDistance = 1;

    public Transform target;
    public int graphMask = -1;

    public bool TargetReached => target && Vector3.Distance(target.position, animal.animalTransform.position) < reachDistance;

    /// <summary>
    /// Joystick-like and local: x turns toward the target (full at 45 degrees off), y climbs,
    /// z goes forward while it lies ahead. Zero without a target or once it is reached.
    /// </summary>
    public Vector3 moveDirection
    {
        get
        {
            if (!target || TargetReached) return Vector3.zero;
            var d = animal.animalTransform.InverseTransformDirection(target.position - animal.animalTransform.position).normalized;
            return new Vector3(Mathf.Clamp(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg / 45, -1, 1), d.y, Mathf.Max(d.z, 0));
        }
    }

    public void SetTarget(Object source, Transform target)
    {
        this.target = target;
    }

    public void SetTagAvailability(string tag, bool available)
    {
    }
}
