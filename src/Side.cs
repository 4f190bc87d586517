/// <summary>
/// Whose side an animal is on: animals of different sides attack each other; Friendly ones are
/// not hunted.
/// </summary>
public enum Side
{
    Neutral,
    Friendly,
    Enemy
}
