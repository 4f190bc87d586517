/*
 * Computes the maximum ally count from a base value plus a per-level bonus, both set from cloud
 * data.
 */
using UnityEngine;

[Prefix("Базовый размер стаи", "Size of Pack", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class SizeOfPackAbility : Ability
{
    public int spawned = 0;
    public int additionalAllies = 5;
    public int perLevelBonus = 1;
    
    /// <summary>
    /// Example: 5 additional, bonus 1, level 3 gives 8.
    /// </summary>
    public int MaxAllies {
        get {
            return additionalAllies + perLevelBonus * level;
        }
    }
    /// <summary>
    /// Cloud values are truncated to int, so 2.9 becomes 2.
    /// </summary>
    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        additionalAllies = (int)data.baseLevel;
        perLevelBonus = (int)data.perLevelBonus;
    }
}
