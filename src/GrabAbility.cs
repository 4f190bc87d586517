/*
 * Lets an animal pick up food in its mouth and put it down. Trigger items become grab candidates
 * when they are no larger than the animal's scaled size. An animal qualifies only when it is not
 * alive, is on another side and has no GrabbedAbility; EatAbility events also add and remove
 * candidates. Act toggles between two steps. With nothing held, it takes the latest candidate,
 * cancels its scheduled destruction, blocks the listed abilities and parents the food to the
 * mouth, or first turns non-bag food into a new bag. With food held, it drops the food on the
 * surface below the mouth and unblocks those abilities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Prefix("Перенос", "Grab. Использует даммик 'рот', осторожно!", PrefixAttribute.PrefixType.Show)]
public class GrabAbility : ActiveAbility, IItemChecker
{
    public Action<Food> Grab;
    public Action<Food> Release;
    public Action DegrabToTarget;

    [Header("Grab")]
	public PlayerTriggerCollider triggerCollider;
	/// <summary>
	/// Layers hit by the 10-unit downward ray that places dropped food.
	/// </summary>
	public LayerMask releaseRaycastMask;
    [ColorBackground(ColorBackground.ColorType.ModelDependent)]
    public Transform mouth;
	
	public Image buttonImage;
	public Sprite grabSprite;
	public Sprite releaseSprite;

	public List<Ability> abilitiesToDeactivate;
	
	/// <summary>
	/// Held food; null means the next Act grabs, non-null means it releases.
	/// </summary>
	public Food foodInMouth;

	/// <summary>
	/// Assigned only in MakeBag, where the bag is made kinematic.
	/// </summary>
	private Rigidbody foodRigidbody;

    public GameObject FoodBag;

    public EatAbility eatAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();
        
        if (triggerCollider)
        {
			triggerCollider.itemCheckers.Add(this);
        }

        eatAbility = animal.GetAbility<EatAbility>();
        if(eatAbility)
        {
            // Food that starts being eaten stops being a grab candidate, and food passed on by
            // EatAbility becomes one.
            eatAbility.StartEating += CheckFoodStartEating;
            eatAbility.AddFood += AddFood;
        }
    }

    private void CheckFoodStartEating(Food food)
    {
        if(food)
        {
            RemoveActivator(food);
        }
    }

    private void AddFood(Food food)
    {
        // The Contains check on the GameObject keeps the same food from being added twice.
        if (food && !activators.Contains(food.gameObject))
        {
            AddActivator(food);
        }
    }

    public override void Act()
    {
        base.Act();

        if(foodInMouth == null)
        {
            // LastItem takes the most recently added candidate.
            foodInMouth = activators.LastItem() as Food;

            // Cancelling scheduled destruction keeps held food from vanishing from the mouth.
            DestroyManager.Cancel(foodInMouth.gameObject);

            if (Grab != null)
            {
                Grab(foodInMouth);
            }

            foreach (Ability a in abilitiesToDeactivate)
            {
                a.AddDeactivator(this);
            }


            // Non-bag food is turned into a bag when a FoodBag prefab is set; bags, and all food
            // when no prefab is set, are held directly.
            if (!foodInMouth.isBag && FoodBag)
            {
                StartCoroutine(MakeBag());
            }
            else
            {
                if(foodInMouth.grabPosition != null)
                {
                    foodInMouth.transform.Set(mouth, foodInMouth.grabPosition, false);
                }
                else
                {
                    foodInMouth.transform.Set(mouth);
                }
                

                foodInMouth.SetTrigger(true);

                if (playerAbility)
                {
                    buttonImage.sprite = releaseSprite;
                }

                // After 0.1 s the coroutine acts only if foodInMouth was cleared in the meantime,
                // adopting any Food still under the mouth.
                StartCoroutine(CheckFoodCoroutine());
            }
        }
        else
        {
            if (playerAbility)
            {
                buttonImage.sprite = grabSprite;
            }

            // Drops from the mouth. On a hit within 10 units, the food lands at the hit point with
            // only its yaw kept; on a miss it is just unparented where it is.
            Ray ray = new Ray(mouth.position, Vector3.down);
            RaycastHit hit;

			if (Physics.Raycast(ray, out hit, 10, releaseRaycastMask))
			{
				foodInMouth.transform.position = hit.point;
				foodInMouth.transform.eulerAngles = foodInMouth.transform.eulerAngles.Y();
			}
			
			if (Release != null)
			{
				Release(foodInMouth);
			}
			
			foodInMouth.SetTrigger(false);
			foodInMouth.transform.parent = null;
			
			foreach (Ability a in abilitiesToDeactivate)
			{
                a.RemoveDeactivator(this);
			}
			
			// Clearing the held food makes the next Act a grab.
			foodInMouth = null;
		}
	}

	/// <summary>
	/// Re-adopts food left under the mouth: it blocks the abilities, repositions the food,
	/// registers it as a candidate and listens for its destruction.
	/// </summary>
	private IEnumerator CheckFoodCoroutine()
	{
		yield return new WaitForSeconds(.1f);
		
		if (foodInMouth == null)
		{
			foodInMouth = mouth.GetComponentInChildren<Food>();
			if (foodInMouth)
			{
				foreach (Ability a in abilitiesToDeactivate)
				{
					a.AddDeactivator(this);
				}

                if (foodInMouth.grabPosition != null)
                {
                    foodInMouth.transform.Set(mouth, foodInMouth.grabPosition, false, false);
                }
                else
                {
                    foodInMouth.transform.Set(mouth);
                }

                if (playerAbility)
                {
                    buttonImage.sprite = releaseSprite;

                    // For the player, hands the held food to EatAbility as an item to check.
                    animal.GetAbility<EatAbility>().CheckItem(foodInMouth.gameObject);
                }
				
				AddActivator(foodInMouth);
				foodInMouth.Destroyed += OnDestroyFood;
			}
		}
	}

    /// <summary>
    /// Freezes the animal's Rigidbody during a fade to black, then after 3 s fades back, destroys
    /// the food that was grabbed and spawns a FoodBag at the animal. The bag is parented at the
    /// mouth's local origin with a kinematic Rigidbody and becomes foodInMouth.
    /// </summary>
    private IEnumerator MakeBag()
    {
        if (animal.rb)
        {
            animal.rb.isKinematic = true;
        }

        UIController.Instance.FadeTo(Color.black, 1);
        UIController.Instance.ShowProgressBar(grabSprite, 0, 1, 2.5f);

        yield return new WaitForSeconds(3);

        UIController.Instance.FadeTo(new Color(0,0,0,0), 1);

        if (animal.rb)
        {
            animal.rb.isKinematic = false;
            animal.rb.velocity = Vector3.zero;
        }

        if (foodInMouth)
        {
            GameObject item = foodInMouth.gameObject;
            Destroy(foodInMouth);
            DestroyManager.Destroy(item);
        }

        Food bagFood = Instantiate(FoodBag, animal.transform.position, Quaternion.identity).GetComponent<Food>();
        // Marked as a bag, so grabbing it later holds it directly instead of making another bag.
        bagFood.isBag = true;

        foodInMouth = bagFood;

        foodInMouth.transform.parent = mouth;

        foodInMouth.transform.localPosition = Vector3.zero;
        foodInMouth.transform.localRotation = Quaternion.identity;

        foodRigidbody = foodInMouth.GetComponentInChildren<Rigidbody>();
        if (foodRigidbody == null)
        {
            foodRigidbody = foodInMouth.gameObject.AddComponent<Rigidbody>();
        }
        // Kinematic, so physics does not pull the bag away from the mouth.
        foodRigidbody.isKinematic = true;
        foodInMouth.SetTrigger(true);

        if(playerAbility && buttonImage)
        {
            buttonImage.sprite = releaseSprite;
        }
    }

    private void OnDestroyFood(Food food)
	{
		UncheckItem(food.gameObject);
	}

	public void CheckItem(GameObject item)
	{
		Food food = Food.Check(item);
		if (food != null)
		{
            Animal foodAnimal = item.GetComponent<Animal>();
            if(foodAnimal != null)
            {
                Health foodAnimalHealth = foodAnimal.GetAbility<Health>();
                if ((foodAnimalHealth != null && foodAnimalHealth.Value > 0) || foodAnimal.side == animal.side || foodAnimal.GetAbility<GrabbedAbility>())
                {
                    return;
                }
            }

            // Example: food of size 2 fits an animal of size 1.5 with z scale 2 (limit 3), but not
            // at scale 1 (limit 1.5).
            if (food.size <= animal.size * animal.animalTransform.localScale.z)
            {
                AddActivator(food);
                food.Destroyed += OnDestroyFood;
            }
        }
	}

	/// <summary>
	/// Runs when food leaves the trigger or is destroyed. Only food that was a candidate is
	/// unsubscribed, and it is cleared from the mouth if held.
	/// </summary>
	public void UncheckItem(GameObject item)
	{
		Food food = item.GetComponent<Food>();
        if(food != null)
        {
            if (RemoveActivator(food))
            {
                food.Destroyed -= OnDestroyFood;

                if (food == foodInMouth)
                {
                    foodInMouth = null;
                }

                if (playerAbility && buttonImage && foodInMouth == null)
                {
                    buttonImage.sprite = grabSprite;
                }
            }
        }

		// Whenever nothing is held afterwards, the blocked abilities are released, whatever the
		// item was.
		if (foodInMouth == null)
		{
            foreach(Ability a in abilitiesToDeactivate)
            {
                a.RemoveDeactivator(this);
            }
        }
    }
}
