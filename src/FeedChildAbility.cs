/*
 * Lets a parent feed its young. A child Animal with an active ChildAbility that enters the trigger
 * becomes an activator. Fed adds positive infinity to each child's Satiety, destroys the food held
 * by GrabAbility, and after needToFeedTimes feedings resets the count and grows the children
 * through ParentAbility. After MakeChildAbility reports a birth, the first child's satiety ratio
 * is shown as progress while that stat is active.
 */
using UnityEngine;

[Prefix("Кормление", null)]
[RequiredAbility(typeof(GrabAbility), typeof(ParentAbility), typeof(MakeChildAbility))]
public class FeedChildAbility : ActiveAbility, IItemChecker
{
    public System.Action<FeedChildAbility> Feed;

    public int needToFeedTimes = 3;
    public PlayerTriggerCollider trigger;

    public Sprite feedIcon;
    public int feedTimes;
    bool showProgress;

    Satiety childSatiety;
    GrabAbility grabAbility;
    ParentAbility parentAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();

        grabAbility = GetAbility<GrabAbility>();
        parentAbility = GetAbility<ParentAbility>();

        GetAbility<MakeChildAbility>().Done += OnChildsBorn;

        trigger.itemCheckers.Add(this);
    }

    protected override void Update()
    {
        base.Update();
        if (childSatiety != null && childSatiety.active)
        {
            UIController.Instance.ShowProgress(feedIcon, childSatiety.Value / childSatiety.maxValue);
        }
    }

    void OnChildsBorn()
    {
        // Only the first child's satiety drives the progress bar.
        childSatiety = parentAbility.childs[0].GetAbility<Satiety>();
    }

    public void Fed()
    {
        feedTimes++;
        foreach (var ch in parentAbility.childs)
        {
            ch.GetAbility<Satiety>().Value += float.PositiveInfinity;
            Destroy(grabAbility.foodInMouth.gameObject);
        }
        // With the default 3, the third call resets feedTimes to 0 and grows the children.
        if (feedTimes >= needToFeedTimes)
        {
            feedTimes = 0;
            AllGrowUp();
        }
    }

    void AllGrowUp()
    {
        parentAbility.GrowChilds();
    }

    public void CheckItem(GameObject item)
    {
        var a = item.GetComponent<Animal>();
        if (a != null)
        {
            var childAbility = a.GetAbility<ChildAbility>();
            if (childAbility != null && childAbility.active)
            {
                AddActivator(item);
            }
        }
    }

    public void UncheckItem(GameObject item)
    {
        // Unlike CheckItem, removal has no condition, so any leaving item is dropped.
        RemoveActivator(item);
    }
}
