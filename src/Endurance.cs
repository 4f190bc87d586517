/// <summary>
/// A stat whose Change adds delta, positive or negative, to Value.
/// </summary>
public class Endurance : StatAbility
{
    public void Change(float delta)
    {
        Value += delta;
    }
}
