/*
 * Applies one of totalObjects variants by index through the Set hook each time the ability
 * activates. Non-player animals with no preset index pick one at random at start.
 */
using UnityEngine;

public abstract class CustomizeAbillity : Ability
{
    public int totalObjects;

    [Header("Customize")]
    public int selected = -1;
    
    public override void AbilityStart()
    {
        if (selected < 0 && !playerAbility)
        {
            selected = Random.Range(0, totalObjects);
        }
        base.AbilityStart();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        SetCustom();
    }

    public void SetCustom(int set)
    {
        selected = set;
        SetCustom();
    }
    public void SetCustom()
    {
        if (active)
        {
            // An index past the end wraps to 0, and a negative one gets a random pick.
            if (selected >= totalObjects)
                selected = 0;
            else if (selected < 0)
                selected = Random.Range(0, totalObjects);

            Set();
        }
    }

    protected virtual void Set()
    {

    }
}
