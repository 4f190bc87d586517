using UnityEngine;

/// <summary>
/// Told by a PlayerTriggerCollider about objects entering and leaving its trigger.
/// </summary>
public interface IItemChecker
{
    void CheckItem(GameObject item);

    void UncheckItem(GameObject item);
}
