/*
 * Keeps the animal using the same kind of movement as the animal it is chasing. Each Act first
 * retries any switch that was put off, refreshes the cached Animal behind the path-finding target,
 * and then picks the first active move type of that target which this animal also has.
 * ChangeMoveType turns off every other move by adding this ability as their deactivator and
 * removes it from the chosen move. It then raises MoveTypeChanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[TargetRefresh(preferredRefresh = RefreshType.TimedDelay, refreshType = RefreshMask.All, refreshMax = 5, refreshMin = 0.2f, refreshTime = 0.5f)]
[Prefix("Смена типа передвижения", "Change move type. Необходима для переключения между несколькими способами передвижения. Лучше выключить, если включен только один способ.")]
public class ChangeMoveTypeAbility : PassiveAbility
{
    public System.Action<BaseMoveAbility> MoveTypeChanged;

    PathFindAbility pathFind;
    Transform prevTarget;

    internal Animal targetAnimal;
    internal BaseMoveAbility targetMove;
    internal BaseMoveAbility currentMove;

    List<BaseMoveAbility> moves;
    
    public override void AbilityAwake()
    {
        base.AbilityAwake();

        pathFind = GetAbility<PathFindAbility>();

        moves = GetAbilities<BaseMoveAbility>();
    }

    public override void Act()
    {
        base.Act();

        if (targetMove != null)
        {
            ChangeMoveType(targetMove);
        }

        // The Animal lookup runs only when the target Transform changes, not on every Act.
        if (prevTarget != pathFind.target)
        {
            prevTarget = pathFind.target;

            if (prevTarget != null)
            {
                targetAnimal = pathFind.target.GetComponent<Animal>();
            }
            else targetAnimal = null;
        }

        if (targetAnimal != null)
        {
            var otherMoves = targetAnimal.GetAbilities<BaseMoveAbility>();
            
            if (otherMoves != null)
            {
                // Inactive moves of the target are dropped, so only the move types it is using
                // right now count.
                otherMoves.RemoveAll(o => o.active == false);

                // The target's moves are tried in order, and the first type this animal also owns
                // wins. If the target has types A and B and this animal has only B, A is removed
                // and B is chosen. If nothing matches, the list empties and no change is made.
                while (otherMoves.Count > 0 && moves.Count > 0)
                {
                    var self = moves.Find(o => o.GetType() == otherMoves[0].GetType());

                    if (self != null)
                    {
                        ChangeMoveType(self);
                        break;
                    }
                    else otherMoves.RemoveAt(0);
                }
            }
        }
    }

    public void ChangeMoveType(BaseMoveAbility move)
    {
        // For non-player animals, a move still held off by another deactivator is not switched to.
        // It is kept in targetMove, and Act retries it on each refresh.
        if (!playerAbility && move.deactivators.Exists(o => o != this))
        {
            targetMove = move;
        }
        else
        {
            targetMove = null;

            foreach (var m in moves)
            {
                if (m != move)
                {
                    m.AddDeactivator(this);
                }
            }

            move.RemoveDeactivator(this);
        }

        // currentMove and the event update even when the switch was put off.
        currentMove = move;

        MoveTypeChanged?.Invoke(move);
    }
}
