/*
 * Breaks Breakeable objects that the animal hits, in two ways. When the sibling AttackAbility
 * raises Attack, each object in that attack's trigger is broken with a force along the animal's
 * forward direction scaled by the damage. While a LongJumpAbility is active, each Breakeable met
 * by a physics collision or a CharacterController hit is broken with that contact's velocity or
 * move direction and strength 1. Either sibling ability may be absent.
 */
using UnityEngine;

[Prefix("Разрушение", "Smash. Вроде как только для AngryAnimals, но не обязательно")]
public class BreakAbility : Ability
{
    AttackAbility attackAbility;
    LongJumpAbility longJump;
    public bool breakOnAttack = true;

    public override void AbilityStart()
    {
        // Registering here routes the animal's collision callbacks to the two overrides at the end
        // of this class.
        animal.collisionCheckers.Add(this);

        attackAbility = GetAbility<AttackAbility>();
        if (breakOnAttack && attackAbility != null)
            attackAbility.Attack += OnAttack;

        longJump = GetAbility<LongJumpAbility>();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (breakOnAttack && attackAbility != null)
            attackAbility.Attack += OnAttack;
    }
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (breakOnAttack && attackAbility != null && attackAbility.Attack != null)
            attackAbility.Attack -= OnAttack;
    }

    void OnAttack()
    {
        var list = attackAbility.trigger.collidedObjects;
        foreach (var o in list)
        {
            if (o == null)
                continue;

            var breakeable = o.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                // Example: damage 10 with forward (0,0,1) gives force (0,0,10) and strength 10.
                breakeable.Break(animal.animalTransform.forward * attackAbility.damage, attackAbility.damage);
            }
        }
    }


    public override void AnimalOnCollisionEnter(Collision col)
    {
        // Without an active long jump, ordinary bumps break nothing.
        if (longJump && longJump.active)
        {
            var breakeable = col.gameObject.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                breakeable.Break(col.relativeVelocity, 1f);
            }
        }
    }

    public override void AnimalOnControllerColliderHit(ControllerColliderHit hit)
    {
        if (longJump && longJump.active)
        {
            var breakeable = hit.gameObject.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                breakeable.Break(hit.moveDirection, 1f);
            }
        }
    }
}
