/*
 * Holds ally attack values read from cloud data; the ability is declared as requiring
 * SpawnAlliesAbility.
 */
using UnityEngine;

[Prefix("Атака союзников", "Ally's Attack", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class AllyAttackAbility : Ability
{
    public float baseAttack = 0;
    public float perLevelBonus = 0;

    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        baseAttack = data.baseLevel;
        perLevelBonus = data.perLevelBonus;
    }
}
