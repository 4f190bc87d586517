/*
 * Something edible: Eat takes bites up to what is left of size. The bite that finishes it calls
 * the eater's Ate and destroys the object, whose OnDestroy then raises Destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Food : MonoBehaviour
{
    public Action<Food> Destroyed;

    // Also the amount there is to eat.
    public float size = 1;
    public Transform grabPosition;
    public bool isBag;
    public bool cantEatThis;
    public float healthRestore = 10;
    public float satietyRestore = 25;

    float eaten;
    List<Collider> solidColliders;

    /// <summary>
    /// Zero or negative size counts as fully eaten, which avoids dividing by zero.
    /// </summary>
    public float progress => size > 0 ? eaten / size : 1;

    public static Food Check(GameObject item)
    {
        var food = item.GetComponent<Food>();
        // A disabled Food counts as no food.
        return food != null && food.enabled ? food : null;
    }

    public float Eat(EatAbility eater, float amount)
    {
        // For example, with size 0.5 and 0.4 already eaten, a 0.3 bite is cut to 0.1; with nothing
        // left, Eat returns 0.
        amount = Mathf.Min(amount, size - eaten);
        if (amount <= 0) return 0;
        eaten += amount;
        if (eaten >= size)
        {
            eater.Ate(this);
            Destroy(gameObject);
        }
        return amount;
    }

    // Only the colliders that were solid at the first call are switched, so child triggers stay.
    public void SetTrigger(bool isTrigger)
    {
        if (solidColliders == null)
            solidColliders = new List<Collider>(GetComponentsInChildren<Collider>()).FindAll(c => !c.isTrigger);
        foreach (var c in solidColliders) c.isTrigger = isTrigger;
    }

    void OnDestroy()
    {
        Destroyed?.Invoke(this);
    }
}
