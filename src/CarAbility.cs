/*
 * Drives a car between random car points using its path-finding ability. The car picks a new point
 * whenever it has no target or has reached one. On its first collision with an animal of another
 * side, the car stops and freezes, deals 50 damage to that animal, and then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

[TargetRefresh(refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2f, refreshType = RefreshMask.Timer)]
[Prefix("Автомобиль", "Car")]
[RequiredAbility(typeof(PathFindAbility))]
public class CarAbility : PassiveAbility
{
	PathFindAbility pathFind;

	public override void AbilityStart()
	{
		base.AbilityStart();

		pathFind = GetAbility<PathFindAbility>();
		pathFind.graphMask = 2;

		animal.collisionCheckers.Add(this);
	}

	public override void Act()
	{
		base.Act();

		// Retargeting only on arrival or when there is no target keeps the car on one route until
		// it is finished.
		if (pathFind.target == null || pathFind.TargetReached)
		{
			pathFind.SetTarget(this, GamePrefabs.Prefabs.carPoints.RandomItem());
		}
	}

	public override void AnimalOnCollisionEnter(Collision col)
	{
		var a = col.gameObject.GetComponent<Animal>();

		if (a != null)
		{
			if (a.side != animal.side)
			{
				// This undoes the registration made in AbilityStart, and the deactivator stops
				// Act, so the crash is handled only once.
				animal.collisionCheckers.Remove(this);

				AddDeactivator(this);

				animal.rb.constraints = RigidbodyConstraints.FreezeAll;

				if (animal.cc != null) animal.cc.enabled = false;

				var health = a.GetAbility<Health>();

				if (health != null)
				{
					health.ApplyDamage(this, "hit by car", 50, false);
				}

				// The GameObject is removed 120 seconds later, which leaves the wreck in the scene
				// for a while. The infinite damage below ends the car's health immediately.
				Destroy(gameObject, 120);

				Health ownHealth = animal.GetAbility<Health>();
				if (ownHealth != null)
				{
					ownHealth.ApplyDamage(this, "broke", Mathf.Infinity);
				}
			}
		}
	}
}
