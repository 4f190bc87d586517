/*
 * Passive level stat: UpdateLevel copies perLevelStats[level] into currentVector, then runs the
 * base update; FlyAbility uses currentVector as its rotateSpeed.
 */
using UnityEngine;

[Prefix("Маневренность полета", null, PrefixAttribute.PrefixType.Show)]
public class FlightVectorAbility : Ability
{
    public float[] perLevelStats;

    public float currentVector = 45;

    public override void UpdateLevel()
    {
        currentVector = perLevelStats[level];

        base.UpdateLevel();
    }
}
