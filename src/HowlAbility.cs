/*
 * Howl that plays the howl animation, holds walking and scales the button cooldown by level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[UsesAnimation("howl")]
[RequiredAbility(typeof(Endurance))]
[Prefix("Вой", "Howl", PrefixAttribute.PrefixType.Show)]
public class HowlAbility : ActiveAbility
{
    Endurance endurance;
    MoveAbility move;

    public override void AbilityStart()
    {
        base.AbilityStart();
        endurance = GetAbility<Endurance>();
        move = GetAbility<MoveAbility>();
        // Nothing else activates it, so its button would stay hidden.
        AddActivator(this);
    }

    public override void Act()
    {
        base.Act();

        // Example: level 0 gives 1 and level 4 gives 40/60, about 0.67, so each level lowers the
        // factor by 1/12.
        buttonCoolDown.CD_multiplier = (60 - 5 * level) / 60f;

        move.delay = 3;
        animal.animators.ForEach(animator =>
        {
            animator.SetTrigger("howl");
        });
        endurance.Value += float.PositiveInfinity;
    }
}
