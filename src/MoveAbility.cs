using UnityEngine;

/// <summary>
/// Walking: turns by moveDirection.x and goes forward by moveDirection.z, from the joystick for the
/// player and from PathFindAbility for bots. Held while delay counts down.
/// </summary>
public class MoveAbility : BaseMoveAbility
{
    /// <summary>
    /// The animator's "moveType" while this move is active (FlyAbility uses 1).
    /// </summary>
    protected virtual int moveType => 0;

    protected override void OnActivate()
    {
        base.OnActivate();
        // Walking falls again after a flight or a glide, which turn gravity off.
        if (moveType == 0) animal.useGravity = true;
        // A flight leaves the body pitched: walking and swimming go on level.
        var t = animal.animalTransform;
        t.LookAt(t.forward.XZ() + t.position);
        animal.animators.ForEach(animator => animator.SetInteger("moveType", moveType));
    }

    protected override void CastPlayerJoystick()
    {
        moveDirection = Player.Instance.Joystick;
    }

    protected override void CastBotMovement()
    {
        moveDirection = pathFindAbility && pathFindAbility.active ? pathFindAbility.moveDirection : Vector3.zero;
    }

    protected override void Move()
    {
        if (delay > 0)
        {
            delay -= refreshTime;
            moveDirection = Vector3.zero;
            return;
        }
        var t = animal.animalTransform;
        t.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;
        var step = t.forward * moveDirection.z * moveSpeed * speedMultiplier * refreshTime;
        if (animal.cc != null)
            animal.cc.Move(step);
        else
            animal.rb.MovePosition(t.position + step);
    }
}
