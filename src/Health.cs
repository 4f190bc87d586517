using UnityEngine;

public class Health : StatAbility
{
    public System.Action<Health, string> Death;

    [SerializeField] float multiplier = 1;

    /// <summary>
    /// Scales maxValue, and Value with it, so a full animal stays full.
    /// </summary>
    public float maxValueMultiplier
    {
        get => multiplier;
        set
        {
            var k = value / multiplier;
            multiplier = value;
            maxValue *= k;
            Value *= k;
        }
    }

    /// <summary>
    /// Returns true only on the hit that kills.
    /// </summary>
    public bool ApplyDamage(Object source, string reason, float damage, bool stun = false, bool hitAnimation = false)
    {
        if (Value <= 0) return false;
        Value -= damage;
        if (Value > 0) return false;
        Death?.Invoke(this, reason);
        return true;
    }
}
