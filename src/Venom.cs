/// <summary>
/// A StatAbility with nothing added to it.
/// </summary>
public class Venom : StatAbility
{
}
