using System.Collections.Generic;
using UnityEngine;

[Prefix("Родитель", "Parent")]
public class ParentAbility : Ability
{
    public List<Animal> childs = new List<Animal>();

    public void GrowChilds()
    {
        foreach (var child in childs)
        {
            child.GetAbility<AgeAbility>().Grow();
            // No longer a child: it may join the group now.
            child.GetAbility<ChildAbility>().AddDeactivator(this);
        }
    }
}
