/*
 * Lets an animal eat food items that enter its trigger, restoring stats over time. AbilityStart
 * registers this ability as an item checker on the trigger. CheckItem turns accepted food into an
 * activator and subscribes to its Destroyed event. Act picks the current food and starts the
 * progress UI and sound. Update then calls Food.Eat every frame and converts the amount eaten into
 * health, satiety and venom. UncheckItem reverses CheckItem and clears currentFood when that item
 * leaves.
 */
using System;
using UnityEngine;

[UsesAnimation("eat")]
[Prefix("Способность есть")]
[RequiredAbility(typeof(Satiety), typeof(Health))]
public class EatAbility : ActiveAbility, IItemChecker
{
    public Action<Food> StartEating;
    public Action<Food> EndEating;

    public Action<Food> AteFood;
    public Action<Food> AddFood;

    public PlayerTriggerCollider trigger;

    public float eatTime = 3.5f;

    public int specialFoodReward = 200;

    public Food currentFood;

    private Health health;
    private Satiety satiety;
    private Venom venom;

    public override void AbilityStart()
    {
        base.AbilityStart();

        health = GetAbility<Health>();
        satiety = GetAbility<Satiety>();
        venom = GetAbility<Venom>();

        trigger.itemCheckers.Add(this);
    }

    public override void Act()
    {
        if (activators.Count > 0)
        {
            if (currentFood == null)
            {
                foreach (Food activator in activators)
                {
                    // Food held by a grabber is skipped. The first free activator in the
                    // collection becomes currentFood.
                    if (activator.GetComponentInChildren<GrabbedAbility>() == false)
                    {
                        currentFood = activator;
                        break;
                    }
                }
            }
            
            // If every activator is being grabbed, nothing starts.
            if (currentFood == null)
            {
                return;
            }

            DestroyManager.RefreshTimer(currentFood.gameObject);

            StartEating?.Invoke(currentFood);

            UIController.Instance.ResetProgressBar(buttonSprite, currentFood.progress);

            if (actionSounds.Length > 0)
            {
                SoundManager.PlaySound(actionSounds.RandomItem(), 1, false, animal.animalTransform);
            }
        }
    } 

    protected override void Update()
    {
        base.Update();

        if (activators.Count > 0 && currentFood != null)
        {
            animal.animators.ForEach(animator => animator.SetBool("eating", true));

            // Eat receives eatTime scaled by frame time: with eatTime 3.5 at 60 fps, that is about
            // 0.058 per frame. Its return value is the amount eaten this tick.
            float eatenByTick = currentFood.Eat(this, eatTime * Time.deltaTime);

            if (eatenByTick > 0)
            {
                UIController.Instance.ShowProgress(buttonSprite, currentFood.progress);

                if (health != null)
                {
                    // Gains scale with the amount eaten: 0.05 eaten with healthRestore 20 adds 1
                    // health.
                    health.Value += eatenByTick * currentFood.healthRestore;
                }

                if (satiety != null)
                {
                    satiety.Value += eatenByTick * currentFood.satietyRestore;
                }

                if (venom != null)
                {
                    venom.Value += eatenByTick * currentFood.healthRestore;
                }
            }
        }
        else
        {
            animal.animators.ForEach(animator => animator.SetBool("eating", false));
        }
    }

    /// <summary>
    /// Ate only stops the animation and raises AteFood. Clearing currentFood happens in
    /// UncheckItem.
    /// </summary>
    public void Ate(Food food)
    {
        animal.animators.ForEach(animator => animator.SetBool("eating", false));

        AteFood?.Invoke(food);
    }

    void OnDestroyFood(Food food)
    {
        UncheckItem(food.gameObject);
    }

    public void CheckItem(GameObject item)
    {
        Food food = Food.Check(item);

        if (food != null)
        {
            Animal an = item.GetComponent<Animal>();

            if (an != null)
            {
                Health health = an.GetAbility<Health>();

                // Because && binds tighter than ||, the item is rejected if it is a living animal
                // (Health above 0), on the same side, or grabbed. An animal without Health is
                // filtered only by side and grab.
                if (health != null && health.Value > 0 || an.side == animal.side || an.GetAbility<GrabbedAbility>())
                {
                    return;
                }
            }

            AddActivator(food);

            AddFood?.Invoke(food);

            // The subscription routes a destroyed food through UncheckItem, so it cannot stay an
            // activator.
            food.Destroyed += OnDestroyFood;
        }
    }

    public void UncheckItem(GameObject item)
    {
        Food food = item.GetComponent<Food>();

        if (food != null)
        {
            // The handler is removed only for food that really was an activator.
            if (RemoveActivator(food))
            {
                food.Destroyed -= OnDestroyFood;

                // Clearing currentFood lets the next Act choose another activator.
                if (food == currentFood)
                {
                    EndEating?.Invoke(currentFood);

                    currentFood = null;
                }
            }
        }
    }
}
