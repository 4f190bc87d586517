using UnityEngine;

/// <summary>
/// A stat of the animal: Value stays within 0..maxValue and starts full.
/// </summary>
public abstract class StatAbility : Ability
{
    public float maxValue = 100;
    [SerializeField] float current;

    public float Value
    {
        get => current;
        set => current = Mathf.Clamp(value, 0, maxValue);
    }

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        current = maxValue;
    }
}
