/*
 * Passive level stat: UpdateLevel copies perLevelStats[level] into currentSpeed, then runs the
 * base update; FlyAbility copies currentSpeed into its moveSpeed.
 */
using UnityEngine;

[Prefix("Скорость полета", null, PrefixAttribute.PrefixType.Show)]
public class FlightSpeedAbility : Ability
{
    public float[] perLevelStats;

    public float currentSpeed = 0.2f;

    public override void UpdateLevel()
    {
        currentSpeed = perLevelStats[level];

        base.UpdateLevel();
    }
}
