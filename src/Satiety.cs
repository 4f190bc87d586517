/// <summary>
/// A StatAbility that adds no members of its own.
/// </summary>
public class Satiety : StatAbility
{
}
