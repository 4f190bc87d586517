using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An ability that acts by itself while active: every fixed step or every refreshTime seconds, as
/// its [TargetRefresh] says. Driven by a coroutine, since subclasses have their own Update and
/// FixedUpdate.
/// </summary>
public abstract class PassiveAbility : Ability
{
    public float refreshTime;

    bool timed;
    Coroutine refreshing;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        var refresh = (TargetRefreshAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TargetRefreshAttribute)) ?? new TargetRefreshAttribute();
        timed = refresh.refreshType == RefreshMask.Timer || refresh.refreshType == RefreshMask.All && refresh.preferredRefresh == RefreshType.TimedDelay;
        refreshTime = timed ? Mathf.Clamp(refresh.refreshTime, refresh.refreshMin, refresh.refreshMax) : Time.fixedDeltaTime;
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        StartRefreshing();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Coroutines die when the object is deactivated, so it restarts here.
        if (initialized) StartRefreshing();
    }

    void StartRefreshing()
    {
        if (refreshing != null) StopCoroutine(refreshing);
        refreshing = isActiveAndEnabled ? StartCoroutine(Refresh()) : null;
    }

    IEnumerator Refresh()
    {
        // The first Act waits a frame (timed) or a fixed step, so AbilityStart overrides finish first.
        var wait = timed ? new WaitForSeconds(refreshTime) : (YieldInstruction)new WaitForFixedUpdate();
        yield return timed ? null : wait;
        while (true)
        {
            if (active) Act();
            yield return wait;
        }
    }
}
