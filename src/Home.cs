/*
 * Holds one transform; MakeChildAbility hands its Home to each new child.
 */
using UnityEngine;

public class Home : MonoBehaviour
{
    public Transform spawnObjectsTarget;
}
