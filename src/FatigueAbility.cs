/// <summary>
/// Holds a per-level fatigue value, copying perLevelStats at the current level into currentFatigue
/// in UpdateLevel.
/// </summary>
[Prefix("Усталось прыжка", "Работает только с затяжным прыжком", PrefixAttribute.PrefixType.Show)]
public class FatigueAbility : Ability
{
    public float[] perLevelStats;

    public float currentFatigue = 100;

    public override void UpdateLevel()
    {
        currentFatigue = perLevelStats[level];
    }
}
