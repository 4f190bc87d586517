using UnityEngine;

/// <summary>
/// The animal the user controls through the joystick and the ability buttons.
/// </summary>
public class Player : Animal
{
    public static Player Instance;

    /// <summary>
    /// Joystick input: x turns, z goes forward, y climbs when flying.
    /// </summary>
    public Vector3 Joystick;

    protected override void Awake()
    {
        // Set before the abilities wake, since they compare their animal with it.
        Instance = this;
        base.Awake();
    }
}
