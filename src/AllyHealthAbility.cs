/*
 * Holds ally health values read from cloud data; the ability is declared as requiring
 * SpawnAlliesAbility.
 */
using UnityEngine;

[Prefix("Здоровье союзников", "Ally's Healh", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class AllyHealthAbility : Ability
{
    public float baseHealth = 0;
    public float perLevelBonus = 0;

    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        baseHealth = data.baseLevel;
        perLevelBonus = data.perLevelBonus;
    }
}
