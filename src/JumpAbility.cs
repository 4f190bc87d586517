/*
 * Instant jump: each Act spends 10 endurance, fires the jump trigger and sets the rigidbody
 * velocity up and forward.
 */
using UnityEngine;

[UsesAnimation("jump")]
[Prefix("Прыжок", "Лучше использовать LongJump (Затяжной прыжок), больше настроек", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(MoveAbility))]
public class JumpAbility : ActiveAbility
{
	public float jumpHeight = 5;
	public float jumpLength = 3;
	public float jumpMultiplier = 1;
	public float[] perLevelMultiplier;
	Rigidbody rb;

	MoveAbility moveAbility;
	Endurance endurance;

	public override void AbilityStart()
	{
		base.AbilityStart();
		endurance = GetAbility<Endurance>();
		moveAbility = GetAbility<MoveAbility>();
		rb = animal.GetComponent<Rigidbody>();
		// Adding itself as an activator lets it become active whenever no deactivator holds it.
		AddActivator(this);
		UpdateLevel();
	}

	public override void Act()
	{
		base.Act();

		endurance.Value -= 10;

		animal.animators.ForEach(animator =>
		{
			animator.SetTrigger("jump");
		});
		// Example: height 5, length 3 and multiplier 1 give 5 up plus 3 along forward, about 5.83
		// units per second.
		rb.velocity = (Vector3.up * jumpHeight + animal.animalTransform.forward * jumpLength) * jumpMultiplier;
	}

	public override void UpdateLevel()
	{
		base.UpdateLevel();
		if (playerAbility && perLevelMultiplier != null && perLevelMultiplier.Length > 0)
		{
			jumpMultiplier = perLevelMultiplier[level];
		}
	}
}
