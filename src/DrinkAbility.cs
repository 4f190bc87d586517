/*
 * Lets the animal drink only while a Water-layer object is inside its trigger and a downward ray
 * from the ability's pivot hits raycastLayerMask within raycastDistance. Water objects entering
 * and leaving the trigger become activators, and each frame the ray is cast before the state is
 * rechecked. Acting adds 20 to the WaterStat value.
 */
using UnityEngine;


[Prefix("Способность пить", "воду")]
[RequiredAbility(typeof(WaterStat))]
public class DrinkAbility : ActiveAbility, IItemChecker
{

    WaterStat stat;
    public PlayerTriggerCollider trigger;

    [Header("Пивот абилки должен находится в позиции, откуда будет Raycast")]
    public LayerMask raycastLayerMask;
    public float raycastDistance=1f;
    LayerMask waterLayer;
    bool raycasted;

    public override void AbilityAwake()
    {
        // Set before the base call so the base awake logic already sees it.
        disableAbilityItself = false;
        base.AbilityAwake();
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        trigger.itemCheckers.Add(this);
        waterLayer = LayerMask.NameToLayer("Water");
        stat = GetAbility<WaterStat>();
    }

    public override void Act()
    {
        base.Act();
        stat.Value += 20f;
    }

    protected override void Update()
    {
        base.Update();
        var ray = new Ray(transform.position, Vector3.down);
        RaycastHit hit;
        // Trigger colliders count as hits, so water volumes made of triggers are found.
        raycasted = Physics.Raycast(ray, out hit, raycastDistance, raycastLayerMask, QueryTriggerInteraction.Collide);
        // The state follows the ray as well as the trigger.
        UpdateState();
    }

    protected override void CheckState()
    {
        active = deactivators.Count == 0 && activators.Count > 0 && raycasted;
    }

    public void CheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            AddActivator(item);
        }
    }

    public void UncheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            RemoveActivator(item);
        }
    }
}
