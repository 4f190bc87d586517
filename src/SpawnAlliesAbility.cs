/*
 * Every refreshTime seconds (2 by default, bounded to 0.2..5), spawns one random ally prefab near
 * the animal while the SizeOfPackAbility's spawned count is below MaxAllies. It then sets the
 * ally's health and damage from the AllyHealthAbility and AllyAttackAbility levels and links the
 * ally to this animal.
 */
using UnityEngine;

[TargetRefresh(refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2f, refreshType = RefreshMask.Timer)]
public class SpawnAlliesAbility : PassiveAbility
{
    public override void Act()
    {
        base.Act();
        var pack = GetAbility<SizeOfPackAbility>();
        if (pack == null || pack.spawned >= pack.MaxAllies) return;
        pack.spawned++;

        var t = animal.animalTransform;
        var ally = Instantiate(GamePrefabs.Prefabs.allies.RandomItem(), t.position.RandomizeXZ(2, 4), t.rotation);

        var allyHealth = GetAbility<AllyHealthAbility>();
        var health = ally.GetAbility<Health>();
        if (allyHealth != null && health != null)
        {
            // For example, baseHealth 50, perLevelBonus 10 and level 3 give maxValue 80, and Value
            // also starts at 80.
            health.maxValue = allyHealth.baseHealth + allyHealth.perLevelBonus * allyHealth.level;
            health.Value = health.maxValue;
        }

        var allyAttack = GetAbility<AllyAttackAbility>();
        var attack = ally.GetAbility<AttackAbility>();
        if (allyAttack != null && attack != null)
            attack.damage = allyAttack.baseAttack + allyAttack.perLevelBonus * allyAttack.level;

        ally.GetAbility<AllyAbility>().SetAlly(animal);
    }
}
