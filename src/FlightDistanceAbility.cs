/*
 * Passive level stat: UpdateLevel copies perLevelStats at the current level into currentDistance,
 * so level must index within the array.
 */
using UnityEngine;

[Prefix("Дистанция затяжного прыжка", null, PrefixAttribute.PrefixType.Show)]
public class FlightDistanceAbility : Ability
{
    public float[] perLevelStats;

    public float currentDistance = 0.25f;

    public override void UpdateLevel()
    {
        currentDistance = perLevelStats[level];
    }
}
