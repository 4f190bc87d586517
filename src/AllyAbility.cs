using UnityEngine;

public class AllyAbility : Ability
{
    public bool isAlly;
    // Has had a child with the leader.
    public bool iFuckedWithYou;
    public Animal childPrefab;

    public void SetAlly(Animal leader)
    {
        isAlly = true;
        GetAbility<PathFindAbility>().SetTarget(this, leader.animalTransform);
        // Peaceful would pick its own targets again, so it stops for good.
        var peaceful = GetAbility<PeacefulAbility>();
        if (peaceful != null) peaceful.AddDeactivator(this);
    }
}
