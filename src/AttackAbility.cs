/*
 * Runs a delayed melee attack. Act spends endurance, fires the animators' "attack" trigger and
 * records a start time, and Update calls ActAttack once attackDelay has passed. ActAttack damages
 * every animal of another side found in the trigger collider's list and raises Attacked and Kill
 * events. Damage can be replaced per level from perLevelDamage, which ApplyCloudData fills.
 */
using System;
using UnityEngine;

[UsesAnimation(tag = "attack")]
[Prefix("Атака", "Attack")]
public class AttackAbility : ActiveAbility
{
	public Action<AttackAbility, Health> Attacked;
	public Action Attack;
	public Action<Animal> Kill;

	public float damage = 10;
	public float damageMultiplier = 1;
	public float[] perLevelDamage;
	public float attackDelay = 0.2f;
	public float animationDuration = 0.3f;
	public bool singeAnimalPerAttack = true;
	public float enduranceCost = 5;

	public PlayerTriggerCollider trigger;
	
	/// <summary>
	/// A value of -1 means no attack is pending. If Act runs at t = 3.0 with attackDelay 0.2, the
	/// first Update at t &gt;= 3.2 strikes and resets this to -1, so each Act causes exactly one
	/// hit.
	/// </summary>
	private float attackStartTimer = -1;
	private BaseMoveAbility moveAbility;
	private Endurance endurance;
	[HideInInspector] public Coroutine showEnemiesHealthCoroutine;

	public override void AbilityAwake()
	{
		base.AbilityAwake();
		AddActivator(this);
	}

	public override void AbilityStart()
	{
		base.AbilityStart();

		moveAbility = GetAbility<BaseMoveAbility>();
		endurance = GetAbility<Endurance>();
	}

	protected override void Update()
	{
		base.Update();

		if (attackStartTimer >= 0 && attackStartTimer + attackDelay <= Time.time)
		{
			ActAttack();
			attackStartTimer = -1;
		}
	}

	/// <summary>
	/// With no Endurance ability, attacks are free. Otherwise the stored value must reach the cost:
	/// value 5 against cost 5 passes, but 4.9 fails.
	/// </summary>
	bool CheckEndurance()
	{
		if (endurance != null)
		{
			if (endurance.Value >= enduranceCost)
				return true;

			return false;
		}

		return true;
	}

	public override void Act()
	{
		if (!CheckEndurance()) return;
		base.Act();
		attackStartTimer = Time.time;

		animal.animators.ForEach(a => a.SetTrigger("attack"));

		moveAbility.delay = animationDuration;

		if (endurance != null) endurance.Change(-enduranceCost);
	}

	void ActAttack()
	{
		Attack?.Invoke();
		
		foreach (var o in trigger.collidedObjects)
		{
			if (o != null)
			{
				var animal = o.GetComponent<Animal>();
				if (animal != null)
				{
					if (this.animal.side != animal.side)
					{
						var health = animal.GetAbility<Health>();

						if (health != null)
						{
							// The effective hit is damage times damageMultiplier, for example 10 ×
							// 1.5 = 15. ApplyDamage reports whether the target died.
							var killed = health.ApplyDamage(this, "attacked by " + this.animal.name, damage * damageMultiplier);

							Attacked?.Invoke(this, health);

							if (killed)
							{
								Kill?.Invoke(animal);

								// The loop stops only after a kill, so even with this flag set, a
								// hit that does not kill moves on to the next collider.
								if (singeAnimalPerAttack) break;
							}
						}
						else Debug.Log($"There is no Health on {animal.name}. Make sure everything is fine.", animal);
					}
				}
			}
		}
	}

    public override void UpdateLevel()
    {
        base.UpdateLevel();

		// Only player abilities take their damage from the table, indexed by the current level.
		if (playerAbility) damage = perLevelDamage[level];
    }

    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        // Each level's damage grows by a fixed step: baseLevel 10 with perLevelBonus 2 gives 10,
        // 12, 14 and so on.
        for (int i = 0; i < perLevelDamage.Length; i++)
        {
			perLevelDamage[i] = data.baseLevel + data.perLevelBonus * i;
		}
    }
}
