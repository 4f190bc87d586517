/*
 * Dash attack. While idle, a coroutine scans ahead every second for the nearest eligible bot and
 * shows the button only when one is found. Act checks endurance and a clear line of sight, pays
 * the cost and starts HuntProcess, which pulls the animal toward the target each physics step
 * until it hits, times out or runs out of endurance. A hit applies damage, raises Attacked and
 * Kill, and can hand an edible kill to GrabAbility. The paths shown re-add the self-deactivator
 * and restart scanning through StartChecking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[UsesAnimation("specialAttack")]
[RequiredAbility(typeof(AttackAbility))]
[Prefix("Рывок", "Hunt attack", PrefixAttribute.PrefixType.Show)]
public class HuntAbility : ActiveAbility
{
	public Action Attack;
	public Action<HuntAbility, Health> Attacked;
	public Action<Animal> Kill;

	public float huntRadius = 2;
	public float damage = 100;
	public float damageMultiplier = 1;
	public float enduranceCost = 25;
	public float maximumEnemySize = 2;

	public float perLevelDamageBonus = 0;
	public float baseCooldown = 20;
	public float perLevelCoolDownBonus = -1;

	Vector3 jumpVector;

	Endurance endurance;
	MoveAbility moveAbility;

	AttackAbility attackAbility;

	public LayerMask enemyMask;
	GrabAbility grabAbility;

	public float[] perLevelMultiplier;
	YieldInstruction yi = new WaitForSeconds(1f);
	YieldInstruction yiFrame = new WaitForFixedUpdate();
	YieldInstruction yiPause = new WaitForSeconds(0.2f);

	[HideInInspector] public Coroutine showEnemiesHealthCoroutine;
	Coroutine checkingHuntCoroutine;
	Coroutine jumpCoroutine;

	float jumpedTime;
	float flyToTargetTime;

	public override void AbilityAwake()
	{
		// Set before base.AbilityAwake so state changes never switch this object off, which would
		// stop its coroutines.
		disableAbilityItself = false;
		base.AbilityAwake();
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		// The ability holds itself off until Act clears this entry for a dash.
		AddDeactivator(this);
		endurance = GetAbility<Endurance>();
		grabAbility = GetAbility<GrabAbility>();
		moveAbility = GetAbility<MoveAbility>();
		animalTransform = animal.transform;
	}

	#region activity

	protected override void OnActivate()
	{
		base.OnActivate();
		if (moveAbility)
			moveAbility.AddDeactivator(this);
		animal.collisionCheckers.Add(this);
		jumpedTime = Time.time;
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		if (moveAbility)
			moveAbility.RemoveDeactivator(this);
		animal.collisionCheckers.Remove(this);
	}
	#endregion

	#region state
	protected override void UpdateState()
	{
		base.UpdateState();
		// In the scene named game (any case), each state update hides the button and starts
		// scanning if no scan coroutine is stored. HuntAct stops that coroutine without clearing
		// the field, so after a dash only StartChecking restarts it.
		if (SceneManager.GetActiveScene().name.ToLower().Equals("game"))
		{
			SetButtonActive(false);
			if (checkingHuntCoroutine == null) checkingHuntCoroutine = StartCoroutine(CheckRadiusCoroutine());
		}
	}
	#endregion

	#region actions
	public override void Act()
	{
		if (active)
		{
			HuntAct();
		}
		else
		{
			flyToTargetTime = 0;

			if (endurance.Value >= enduranceCost && nearBotTarget != null)
			{
				if (Attack != null) Attack();

				// Example: with huntRadius 2 the ray reaches (2+1)*2 = 6 units. The first thing
				// hit must be the target bot, or nothing happens and no endurance is spent.
				Vector3 dir = (nearBotTarget.transform.position - animalTransform.position).normalized;

				RaycastHit hit;
				if (Physics.Raycast(animalTransform.position + animalTransform.up * 0.05f, dir, out hit, (huntRadius + 1) * 2) && hit.collider != null)
				{
					Bot temp = hit.collider.GetComponentInChildren<Bot>();
					if (temp && temp.Equals(nearBotTarget))
					{
						endurance.Value -= enduranceCost;

						animalTransform.LookAt(nearBotTarget.transform);
						foreach (Animator animator in animal.animators)
						{
							animator.SetTrigger("jump");
							animator.SetFloat("moveForward", 0);
						}
						// active is set directly after the deactivator is removed, so the dash
						// starts whatever CheckState decided.
						RemoveDeactivator(this);
						active = true;
						HuntAct();
					}
				}
			}
		}
	}

	public override void AnimalOnCollisionEnter(Collision col)
	{
		if (active)
		{
			// Keeps facing forward while taking the contact normal as up.
			animalTransform.LookAt(animalTransform.forward + animalTransform.up + animalTransform.position, col.contacts[0].normal);
			AddDeactivator(this);
		}
	}

	void HuntAct()
	{
		if (Attack != null) Attack();

		if (checkingHuntCoroutine != null) StopCoroutine(checkingHuntCoroutine);

		if (jumpCoroutine != null) StopCoroutine(jumpCoroutine);

		jumpCoroutine = StartCoroutine(HuntProcess());
	}

	IEnumerator HuntProcess()
    {
		// Each step uses the delta time read before its own wait; the first uses the frame time
		// from Act, taken before the 0.2 s pause.
		bool isFirstFrame = true;

		while (true)
		{
			float dt = Time.deltaTime;

			if (isFirstFrame)
			{
				yield return yiPause;
				isFirstFrame = false;
			}
			else
			{
				yield return yiFrame;
			}

			// Example: dt 0.02 moves the animal 20% of the remaining way per step while endurance
			// drops by enduranceCost per second. The dash gives up after 1 s of accumulated dt,
			// and a gap under 0.5 units counts as a hit.
			animalTransform.position = Vector3.Lerp(animalTransform.position, nearBotTarget.transform.position, 10 * dt);
			endurance.Value -= enduranceCost * dt;
			flyToTargetTime += dt;

			if (flyToTargetTime >= 1 || endurance.Value <= 0)
			{
				AddDeactivator(this);
				StartChecking();
				break;
			}

			if ((animalTransform.position - nearBotTarget.transform.position).sqrMagnitude < 0.25f)
			{
				active = false;
				Health health = nearBotTarget.GetAbility<Health>();
				if (health)
				{
					// Damage is damage times damageMultiplier; the returned flag tells whether the
					// target died.
					bool isKilled = health.ApplyDamage(this, "attacked by " + animal.name, this.damage * this.damageMultiplier, true, true);

					if (Attacked != null) Attacked(this, health);

					if (isKilled && Kill != null) Kill(health.animal);

					Food f = Food.Check(nearBotTarget.gameObject);

					if (isKilled && f && !f.cantEatThis)
					{
						grabAbility.CheckItem(nearBotTarget.gameObject);
						grabAbility.Act();

						AddDeactivator(this);
						StartChecking();
						break;
					}
				}
				// A hit on a target that survives or is not edible ends the dash the same way.
				AddDeactivator(this);
				StartChecking();
				break;
			}
		}
	}

	#region checking
	void StartChecking()
	{
		animal.animators.ForEach(animator =>
		{
			animator.ResetTrigger("jump");
		});

		active = false;
		if (checkingHuntCoroutine != null) StopCoroutine(checkingHuntCoroutine);
		checkingHuntCoroutine = StartCoroutine(CheckRadiusCoroutine());

		if (jumpCoroutine != null) StopCoroutine(jumpCoroutine);
	}
	#endregion

	#endregion

	#region coroutines
	public List<string> ignoredTags;

	Transform animalTransform;
	Bot nearBotTarget;

	/// <summary>
	/// Each pass waits 1 s and clears the target first, so the button hides whenever food is
	/// carried, a dash is running or endurance is short.
	/// </summary>
	IEnumerator CheckRadiusCoroutine()
	{
		float distance = -1;

		while (true)
		{
			yield return yi;

			nearBotTarget = null;
			Bot tempTarget = null;
			distance = -1;

			if (!grabAbility.foodInMouth && !active && endurance.Value >= enduranceCost)
			{
				// Casts a sphere of radius huntRadius upward from 2 units ahead. It keeps the
				// closest bot by squared distance that is small enough, alive, not friendly and
				// not tagged as ignored; -1 marks no candidate yet.
				RaycastHit[] sphereCasts = Physics.SphereCastAll(animalTransform.position + animalTransform.forward * 2, huntRadius, vecUp, huntRadius, enemyMask);

				foreach (RaycastHit hit in sphereCasts)
				{
					tempTarget = hit.collider.GetComponent<Bot>();
					if (tempTarget && tempTarget.size <= maximumEnemySize && tempTarget.GetAbility<Health>().Value > 0 && tempTarget.side != Side.Friendly && !ignoredTags.Contains(tempTarget.tag))
					{
						float tempDistance = (animalTransform.position - tempTarget.transform.position).sqrMagnitude;
						if (distance == -1 || distance > tempDistance)
						{
							nearBotTarget = tempTarget;
							distance = tempDistance;
						}
					}
				}
			}

			SetButtonActive(nearBotTarget != null);
		}
	}
	#endregion

	Vector3 vecUp = Vector3.up;

	void SetButtonActive(bool isActive)
	{
		if (button != null)
		{
			button.gameObject.SetActive(isActive);
			button.interactable = isActive;
		}
	}

	#region Level
	public override void UpdateLevel()
	{
		base.UpdateLevel();
		if (playerAbility)
		{
			// Example: a multiplier of 1.5 at the current level gives a radius of 3.
			huntRadius = perLevelMultiplier[level] * 2;
		}
	} 
	#endregion

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		damage = data.baseLevel;
		perLevelDamageBonus = data.perLevelBonus;

		baseCooldown = data.regeneration;
		perLevelCoolDownBonus = data.perLevelRegenerationBonus;
	}
}
