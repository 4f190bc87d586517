/*
 * Makes a child with the first group member that has none yet. It spawns her childPrefab 1 to 2 m
 * away, links the child to mother, parent and home, and records it in ParentAbility. It also marks
 * the mother so she is skipped next time. AbilityAwake activates the ability on itself.
 */
using System;
using UnityEngine;

public class MakeChildAbility : ActiveAbility
{
    public Action Done;
    public Home home;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        AddActivator(this);
    }

    public override void Act()
    {
        base.Act();
        // A group member that has had no child yet becomes the mother.
        var mother = GetAbility<GetAllysAbility>().allies.Find(a => !a.iFuckedWithYou);
        // With no such member, Act stops here and Done is not raised.
        if (mother == null) return;

        var t = mother.animal.animalTransform;
        var child = Instantiate(mother.childPrefab, t.position.RandomizeXZ(1, 2), t.rotation);
        var parent = GetAbility<ParentAbility>();

        var childAbility = child.GetAbility<ChildAbility>();
        childAbility.parentFemale = mother.animal;
        childAbility.parent = parent;
        childAbility.home = home;

        parent.childs.Add(child);
        mother.iFuckedWithYou = true;
        Done?.Invoke();
    }
}
