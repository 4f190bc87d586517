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
    /// Returns true only on the hit that kills. stun holds the victim's moves for a second;
    /// hitAnimation sets the "hit" trigger on its animators.
    /// </summary>
    public bool ApplyDamage(Object source, string reason, float damage, bool stun = false, bool hitAnimation = false)
    {
        if (Value <= 0) return false;
        Value -= damage;
        if (stun) GetAbilities<BaseMoveAbility>().ForEach(move => move.delay = Mathf.Max(move.delay, 1));
        if (hitAnimation) animal.animators.ForEach(animator => animator.SetTrigger("hit"));
        if (Value > 0) return false;
        Death?.Invoke(this, reason);
        return true;
    }
}
