using UnityEngine;

public class Breakeable : MonoBehaviour
{
    public float destroyDelay = 5;
    bool broken;

    // Breaks once: its pieces fly off with the push and are removed after destroyDelay.
    public void Break(Vector3 push, float power)
    {
        if (broken) return;
        broken = true;
        foreach (var rb in GetComponentsInChildren<Rigidbody>())
        {
            rb.isKinematic = false;
            rb.velocity = push;
        }
        DestroyManager.Destroy(gameObject, destroyDelay);
    }
}
