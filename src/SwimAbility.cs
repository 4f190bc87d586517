/// <summary>
/// Swimming: walking with its own animator move type.
/// </summary>
public class SwimAbility : MoveAbility
{
    protected override int moveType => 2;
}
