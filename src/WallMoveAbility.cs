/// <summary>
/// Moving on walls: walking with its own animator move type.
/// </summary>
public class WallMoveAbility : MoveAbility
{
    protected override int moveType => 3;
}
