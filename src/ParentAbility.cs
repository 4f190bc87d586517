using System.Collections.Generic;
using UnityEngine;

public class ParentAbility : Ability
{
    public List<Animal> childs = new List<Animal>();

    public void GrowChilds()
    {
        // Only those still children grow: Grow wraps round to the first age.
        foreach (var child in childs.FindAll(c => c.GetAbility<ChildAbility>().active))
        {
            child.GetAbility<AgeAbility>().Grow();
            // No longer a child: it may join the group now.
            child.GetAbility<ChildAbility>().AddDeactivator(this);
        }
    }
}
