/*
 * Steers a bot through PathFindAbility. At full health, Act either holds it at its own transform
 * or sends it to a BotManager point, chosen by a random roll. Once hurt, Update marks it scared
 * and sends it to a fresh BotManager point whenever the last target is reached.
 */
using UnityEngine;

[Prefix("Мирный", "Peaceful. Если нет агрессивной абилки, то пытается убежать")]
[RequiredAbility(typeof(PathFindAbility))]
[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2f)]
public class PeacefulAbility : PassiveAbility
{
    PathFindAbility pathFinder;
    Health health;
    bool scared;
    public float standPossibility = 0.5f;

    public override void AbilityStart()
    {
        base.AbilityStart();
        pathFinder = GetAbility<PathFindAbility>();
        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();
        // Example: standPossibility 0.5 with a roll of 0.7 at full health stays put.
        if (Random.value > standPossibility && health.Value == health.maxValue)
            pathFinder.SetTarget(this, animal.animalTransform);
        else
            pathFinder.SetTarget(this, BotManager.Instance.GetTargetPoint(animal as Bot));
    }

    void Update()
    {
        if (!scared || pathFinder.TargetReached)
        {
            if (health.Value < health.maxValue)
            {
                scared = true;
                pathFinder.SetTarget(this, BotManager.Instance.GetTargetPoint(animal as Bot));
            }
        }
    }
}
