/*
 * Makes the animal behave as a child. While the ability is active, it holds back the animal's own
 * peaceful and ally abilities. At start, it turns off the parent's peaceful and ally abilities and
 * points the parent's path-finding at the child. When a home is set, each Act moves a helper
 * target to a random spot near the home's spawn point and sends the child there.
 */
using UnityEngine;

[TargetRefresh(refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2f, refreshType = RefreshMask.Timer)]
[Prefix("Ребенок", "Child")]
[RequiredAbility(typeof(PeacefulAbility), typeof(PathFindAbility), typeof(AllyAbility))]
public class ChildAbility : PassiveAbility
{
	public Home home;

	public Animal parentFemale;
	public ParentAbility parent;

	public float eatFoodRadius = 0.5f;

	PathFindAbility pathFindAbility;
	PeacefulAbility peacefulAbility;
	AllyAbility allyAbility;

	Transform runTargetTransform;

	PeacefulAbility parentPeacefulAbility;
	AllyAbility parentAllyAbility;
	PathFindAbility parentPathFindAbility;

    public override void AbilityAwake()
    {
        base.AbilityAwake();

		pathFindAbility = GetAbility<PathFindAbility>();
		peacefulAbility = GetAbility<PeacefulAbility>();
		allyAbility = GetAbility<AllyAbility>();
	}

    public override void AbilityStart()
	{
		base.AbilityStart();

		// The parent's abilities stay deactivated by this child, and the parent keeps following
		// the child's transform.
		if (parentFemale != null)
		{
			parentAllyAbility = parentFemale.GetAbility<AllyAbility>();
			parentAllyAbility.AddDeactivator(this);

			parentPeacefulAbility = parentFemale.GetAbility<PeacefulAbility>();
			parentPeacefulAbility.AddDeactivator(this);

			parentPathFindAbility = parentFemale.GetAbility<PathFindAbility>();
			parentPathFindAbility.SetTarget(this, transform);
		}

		if (home != null)
		{
			runTargetTransform = new GameObject("childRunTarget").transform;

			runTargetTransform.position = home.spawnObjectsTarget.position;
		}
	}

    protected override void OnActivate()
    {
        base.OnActivate();

		// OnActivate adds these deactivators and OnDeactivate removes them as a matched pair, so
		// the peaceful and ally abilities resume once the child ability is turned off.
		peacefulAbility.AddDeactivator(this);
		allyAbility.AddDeactivator(this);
	}

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

		peacefulAbility.RemoveDeactivator(this);
		allyAbility.RemoveDeactivator(this);
	}

	/// <summary>
	/// This lets other code run the start logic again, for example after it has set parentFemale or
	/// home.
	/// </summary>
	public void ForceStart()
	{
		AbilityStart();
	}

	public override void Act()
	{
		base.Act();

		if (home != null)
		{
			// Each axis gets an offset in [-eatFoodRadius, eatFoodRadius]. With 0.5, the point
			// lands in a 1 × 1 square centred on the spawn target, at the same height.
			var x = Random.Range(-1f, 1f) * eatFoodRadius;
			var z = Random.Range(-1f, 1f) * eatFoodRadius;

			runTargetTransform.position = home.spawnObjectsTarget.position + new Vector3(x, 0, z);

			pathFindAbility.SetTarget(this, runTargetTransform);
		}
	}
}
