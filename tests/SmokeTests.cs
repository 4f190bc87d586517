using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void PlayerWalksForwardFromTheJoystick()
    {
        var player = NewAnimal<Player>("Player", new Vector3(0, 1, 0));
        Add<MoveAbility>(player).moveSpeed = 2;
        Wake(player);
        player.Joystick = new Vector3(0, 0, 1);
        StandIn.Run(1f);
        Assert.InRange(player.transform.position.z, 1.8f, 2.1f);
    }
}
