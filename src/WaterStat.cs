/// <summary>
/// A StatAbility subclass with no members of its own.
/// </summary>
public class WaterStat : StatAbility
{
}
