using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects inside its trigger and tells its item checkers about them.
/// </summary>
public class PlayerTriggerCollider : MonoBehaviour
{
    public List<IItemChecker> itemCheckers = new List<IItemChecker>();
    public List<GameObject> collidedObjects = new List<GameObject>();

    void OnTriggerEnter(Collider other)
    {
        collidedObjects.Add(other.gameObject);
        // A copy, since checkers may add or remove themselves.
        foreach (var checker in itemCheckers.ToArray()) checker.CheckItem(other.gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        collidedObjects.Remove(other.gameObject);
        foreach (var checker in itemCheckers.ToArray()) checker.UncheckItem(other.gameObject);
    }
}
