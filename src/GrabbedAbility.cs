/*
 * Puts an animal into or out of a carried state, and removes it after it is handed over to a
 * target. SetGrabbed switches the animators' grabbed flag, gravity, the main collider and the
 * kinematic Rigidbody together, and blocks or unblocks the listed abilities. DegrabToTarget plays
 * an optional sound and disables food, physics, the collider, the tag, path finding and the animal
 * itself. It then blocks the abilities, hides the animators after 2 s and destroys the object
 * after 2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrabbedAbility : ActiveAbility
{
	public List<Ability> abilitiesToDeactivate;
	
	[Header("Player components:")]
	public Rigidbody animalRigidbody;
	public Collider mainCollider;

	[Header("Audio for degrabbed:")]
	public AudioClip clip;
	
	public override void AbilityStart()
	{
		base.AbilityStart();
		
		animalRigidbody = animal.rb;
		
		mainCollider = animal.GetComponent<Collider>();
	}
	
	public void SetGrabbed(bool isGrabbed)
	{
		animal.animators.ForEach(animator => {
			animator.SetBool("grabbed", isGrabbed);
		});
		
		animal.useGravity = !isGrabbed;
		
		if (mainCollider)
		{
			mainCollider.enabled = !isGrabbed;
		}
		
		if (animalRigidbody)
		{
			// Zeroing velocity before switching kinematic means a released animal does not resume
			// its earlier motion.
			animalRigidbody.velocity = Vector3.zero;
			animalRigidbody.isKinematic = isGrabbed;
		}
		
		if (isGrabbed)
		{
			foreach (Ability a in abilitiesToDeactivate)
			{
				a.AddDeactivator(this);
			}
		}
		else
		{
			foreach (Ability a in abilitiesToDeactivate)
			{
				a.RemoveDeactivator(this);
			}
		}
	}

	public void DegrabToTarget()
	{
		if (clip)
		{
			SoundManager.PlaySound(clip, 1, false, animal.animalTransform);
		}

		Food food = animal.GetComponent<Food>();
		if (food)
		{
			food.enabled = false;
		}

		if (animal.rb)
		{
			animal.rb.isKinematic = true;
		}

		Collider col = animal.GetComponent<Collider>();
		if (col)
		{
			col.enabled = false;
		}

		foreach (Ability a in abilitiesToDeactivate)
		{
			a.AddDeactivator(this);
		}

		animal.tag = "Untagged";
		animal.GetAbility<PathFindAbility>().enabled = false;

		this.StartCoroutine(DeactivateAnimators(2));
		active = false;
		animal.enabled = false;
		DestroyManager.Destroy(animal.gameObject, 2);
	}

	private IEnumerator DeactivateAnimators(float sec)
	{
		// A realtime wait, so it elapses even when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(sec);
		
		animal.animators.ForEach(animator => {
			animator.gameObject.SetActive(false);
		});
	}
}
