using System;

/// <summary>
/// How often a PassiveAbility acts: every fixed step, or every refreshTime seconds clamped to
/// refreshMin..refreshMax. With RefreshMask.All, preferredRefresh picks.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TargetRefreshAttribute : Attribute
{
    public RefreshMask refreshType = RefreshMask.FixedUpdate;
    public RefreshType preferredRefresh = RefreshType.FixedUpdate;
    public float refreshTime = 1;
    public float refreshMin = 0;
    public float refreshMax = float.MaxValue;
}
