/*
 * Glide for the player or a bot. The first Act spends endurance, launches the animal at angle
 * above the horizontal and clears its self-deactivator; later Acts call JumpAct, which adds
 * gravity to the launch vector and moves the animal. Every MoveAbility is held off during the
 * glide. A collision, maxJumpTime seconds or short endurance ends it by re-adding the
 * self-deactivator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[UsesAnimation("jump")]
[TargetRefresh(refreshType = RefreshMask.FixedUpdate)]
[Prefix("Затяжной прыжок", "Long Jump", PrefixAttribute.PrefixType.Show)]
public class LongJumpAbility : PassiveAbility
{
	private Vector3 jumpVector;
	public Button jumpButton;
	btnCd buttonCd;
	public MoveAbility moveAbility;
	public List<MoveAbility> moveAbilities;

	Endurance endurance;
	FlightSpeedAbility speed;
	FatigueAbility fatique;
	FlightVectorAbility vector;

	public float maxJumpTime = 3;
	public float collisionStayCoolDown = 1.5f;
	public float angle = 45;
	public float jumpKoef = 0.1f;
	public float enduranceCost = 20;

	private Vector3 direction;
	private float jumpedTime;

	public override void AbilityAwake()
	{
		if (jumpButton)
			buttonCd = jumpButton.GetComponentInChildren<btnCd>(true);
		// Keeps the object running while inactive, so FixedUpdate can keep the button in sync.
		disableAbilityItself = false;
		base.AbilityAwake();
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		AddDeactivator(this);
		moveAbilities = GetAbilities<MoveAbility>();
		foreach (var moveAbility in moveAbilities)
		{
			if (moveAbility.active)
			{
				this.moveAbility = moveAbility;
				break;
			}
		}
		endurance = GetAbility<Endurance>();
		speed = GetAbility<FlightSpeedAbility>();
		fatique = GetAbility<FatigueAbility>();
		vector = GetAbility<FlightVectorAbility>();
	}

	void FixedUpdate()
	{
		if (playerAbility && jumpButton)
		{
			// The button is usable only while endurance covers enduranceCost, or without endurance.
			bool isActive = endurance == null || endurance.Value >= enduranceCost;
			jumpButton.interactable = isActive;
			if (buttonCd) buttonCd.enabled = isActive;
		}
	}

	#region activity
	protected override void OnActivate()
	{
		base.OnActivate();
		foreach (var moveAbility in moveAbilities)
		{
			moveAbility.AddDeactivator(this);
		}
		foreach (Animator animator in animal.animators)
		{
			animator.SetBool("fly", true);
			animator.SetTrigger("jump");
		}
		if (!animal.collisionCheckers.Contains(this)) animal.collisionCheckers.Add(this);
		jumpedTime = Time.time;
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		foreach (var moveAbility in moveAbilities)
		{
			moveAbility.RemoveDeactivator(this);
		}
		// If anything else also holds it off, it re-adds itself, so removing those later leaves it
		// inactive until the next Act launches it.
		if (deactivators.Exists(o => o != this))
			AddDeactivator(this);
		animal.collisionCheckers.Remove(this);
		foreach (Animator animator in animal.animators)
		{
			animator.SetBool("fly", false);
			animator.transform.localRotation = Quaternion.identity;
		}
	}
	#endregion

	#region state
	protected override void UpdateState()
	{
		base.UpdateState();
	}
	#endregion

	#region actions
	public override void Act()
	{
		if (active)
		{
			JumpAct();
		}
		else if (endurance == null || endurance.Value >= (!fatique ? enduranceCost : fatique.currentFatigue * refreshTime))
		{
			// Without FatigueAbility the check needs enduranceCost but each step drains 10 per
			// second; with it, both use currentFatigue times refreshTime. Example: refreshTime
			// 0.02 drains 0.2 per step while 20 is required.
			if (endurance) endurance.Value -= (!fatique ? 10f : fatique.currentFatigue) * refreshTime;
			if (vector) angle = vector.currentVector;
			// Example: angle 45 gives (0, 0.71, 0.71); moveSpeed 10 and jumpKoef 0.1 give a launch
			// speed of 1 along it.
			direction = new Vector3(0, Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad));
			jumpVector = direction * (!speed ? moveAbilities[0].moveSpeed * jumpKoef : speed.currentSpeed);

			if (animal.cc != null)
			{
				// With a CharacterController, collision detection and the animal's gravity stay
				// off during the glide; the collision handlers turn them back on.
				animal.cc.detectCollisions = false;
				animal.useGravity = false;
				animal.cc.Move(animal.animalTransform.TransformDirection(jumpVector) * refreshTime);
			}
			else
			{
				animal.rb.velocity = animal.animalTransform.TransformDirection(jumpVector);
			}


			RemoveDeactivator(this);
		}
	}

	#region collisions
	public override void AnimalOnCollisionEnter(Collision col)
	{
		// Levels the facing onto the horizontal plane before ending the glide.
		animal.animalTransform.LookAt(animal.animalTransform.forward.XZ() + animal.animalTransform.position);
		animal.useGravity = true;
		if (animal.cc != null)
			animal.cc.detectCollisions = true;
		AddDeactivator(this);
	}

	public override void AnimalOnControllerColliderHit(ControllerColliderHit hit)
	{
		// Touching another CharacterController does not end the glide.
		if (hit.gameObject.GetComponent<CharacterController>() == null)
		{
			animal.animalTransform.LookAt(animal.animalTransform.forward.XZ() + animal.animalTransform.position);
			animal.useGravity = true;
			if (animal.cc != null)
				animal.cc.detectCollisions = true;
			AddDeactivator(this);
		}
	}

	public override void AnimalOnCollisionStay(Collision col)
	{
		// Lasting contacts end the glide only once collisionStayCoolDown seconds have passed since
		// launch.
		if (jumpedTime + collisionStayCoolDown <= Time.time)
		{
			AnimalOnCollisionEnter(col);
		}
	}
	#endregion

	void JumpAct()
	{
		if (endurance == null || endurance.Value >= (!fatique ? enduranceCost : fatique.currentFatigue * refreshTime))
		{

			if (endurance != null) endurance.Value -= (!fatique ? 10f : fatique.currentFatigue) * refreshTime;

			// Gravity builds up in the vector each step: with refreshTime 0.02 and gravity -9.81
			// on y, its y falls by about 0.196 per step.
			jumpVector += refreshTime * Physics.gravity;

			var target = animal.animalTransform.TransformDirection(jumpVector);

			if (animal.cc != null)
			{
				animal.cc.Move(target * refreshTime);
			}
			else
			{
				animal.rb.velocity = target;
			}

			if (jumpedTime + maxJumpTime < Time.time) AddDeactivator(this);

		}
		// Endurance that runs short ends the glide.
		else AddDeactivator(this);
	}
	#endregion
}
