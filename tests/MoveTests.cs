/*
 * Checks how the movement abilities of a player and of bots behave in a small scene. The tests
 * cover walking after a start delay, jumps, long-jump glides, flying with take-off and landing
 * buttons, flight over water, bots choosing a move from their path target, and speed multipliers.
 * Helpers build a player standing at height 1 with an animator on a child, a 40 by 40 floor box
 * whose top face is at y = 0, and buttons whose click calls an ability. Each test wakes its
 * animals and then advances time with Step and Run. It then checks positions, active flags,
 * animator parameters and endurance. The asserts imply that one Step is 0.02 s and that endurance
 * starts at 100.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.StandIn;

public class MoveTests : GameTest
{
    /// <summary>
    /// NewPlayer sets this field, so each test must build its player before it reads positions
    /// through it.
    /// </summary>
    Transform at; // the player's

    // A player at (0, 1, 0) walking at 2 m/s, with an animator on a child.
    Player NewPlayer(out MoveAbility move, out Animator animator)
    {
        var player = NewAnimal<Player>("Player", new Vector3(0, 1, 0));
        at = player.transform;
        animator = new GameObject("Model").AddComponent<Animator>();
        animator.transform.SetParent(at, false);
        move = Add<MoveAbility>(player);
        move.moveSpeed = 2;
        return player;
    }

    /// <summary>
    /// The tolerance is 2 mm per vector, and the message prints the actual value when the check
    /// fails.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.002f, $"{actual}");

    static Button ButtonTo(UnityEngine.Events.UnityAction act)
    {
        var button = new GameObject("Button").AddComponent<Button>();
        button.onClick.AddListener(act);
        return button;
    }

    /// <summary>
    /// The box is centred at y = -0.5 and is 1 high, so its top is y = 0 and a player at height 1
    /// rests there. A trigger box lets bodies pass into it, as the water test needs.
    /// </summary>
    static void Floor(string layer, bool trigger = false) =>
        Box(layer, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), LayerMask.NameToLayer(layer), trigger);

    // With the PathFindAbility that FlyAbility (bots) and ChangeMoveTypeAbility read.
    static FlyAbility AddFly(Animal animal, params Ability[] held)
    {
        Add<PathFindAbility>(animal);
        var fly = Add<FlyAbility>(animal);
        fly.moveSpeed = 4;
        fly.abilitiesToDeactivate = new List<Ability>(held);
        return fly;
    }

    static void Click(GameObject button) => button.GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void PlayerWalksFromTheJoystickAfterTheDelayAndJumps()
    {
        var player = NewPlayer(out var move, out var animator);
        player.gameObject.AddComponent<Rigidbody>(); // JumpAbility pushes it
        var endurance = Add<Endurance>(player);
        var jump = Add<JumpAbility>(player);
        ButtonFor(jump);
        jump.jumpMultiplier = 2;
        Wake(player);
        move.delay = 0.5f;
        player.Joystick = new Vector3(0, 0, 1);
        // The 0.5 s delay eats all of this run, so the player has not moved yet.
        Run(0.5f);
        Assert.Equal(0, at.position.z, 2);
        // After the delay, 1 s at moveSpeed 2 gives about 2 m along z.
        Run(1f);
        Assert.InRange(at.position.z, 1.9f, 2.1f);

        // A yaw of 90 degrees turns the player's forward direction to +x, which is why the
        // expected jump velocity has no z part.
        at.eulerAngles = new Vector3(0, 90, 0);
        jump.button.onClick.Invoke();
        Near(new Vector3(6, 10, 0), player.rb.velocity);
        // The jump spent 10 of the 100 endurance.
        Assert.True(endurance.Value == 90 && animator.GetBool("jump"));
    }

    // A long jump on a player standing on ground, its button wired to Act.
    LongJumpAbility NewJumper(out Player player, out MoveAbility move, out Animator animator)
    {
        Floor("Ground");
        player = NewPlayer(out move, out animator);
        var jump = Add<LongJumpAbility>(player);
        jump.jumpButton = ButtonTo(jump.Act);
        return jump;
    }

    [Fact]
    public void LongJumpGlidesAtFlightAngleAndSpeedUntilItLands()
    {
        var jump = NewJumper(out var player, out var move, out var animator);
        var endurance = Add<Endurance>(player);
        Add<FlightSpeedAbility>(player).currentSpeed = 5;
        Add<FlightVectorAbility>(player).currentVector = 30;
        Add<FatigueAbility>(player).currentFatigue = 10;
        Wake(player);
        Run(0.1f);
        // The glide uses the flight abilities' speed of 5 and angle of 30 instead of the walking
        // speed.
        jump.jumpButton.onClick.Invoke();
        // The first step: 5 m/s at 30 degrees, fatigue 10 a second.
        Near(new Vector3(0, 1.05f, 0.0866f), at.position);
        // Fatigue of 10 per second over one 0.02 s step costs 0.2, so 100 drops to 99.8. The first
        // step also moves 5 × 0.02 = 0.1 m, split as 0.0866 forward and 0.05 up.
        Assert.Equal(99.8f, endurance.Value, 3);
        Step();
        Assert.True(jump.active && !move.active && animator.GetBool("fly") && animator.GetBool("jump"));
        int steps = 1;
        // The loop is capped at 100 steps so that a glide which never lands cannot hang the test,
        // and steps counts every step the glide lasted.
        for (; jump.active && steps < 100; steps++) Step();
        Assert.InRange(at.position.z, 2.1f, 2.4f);
        Assert.Equal(1, at.position.y, 2);
        // Each step costs 0.2, so endurance falls in line with the number of glide steps.
        Assert.Equal(99.8f - 0.2f * steps, endurance.Value, 1);
        Assert.True(move.active && player.useGravity && !animator.GetBool("fly"));
    }

    [Fact]
    public void LongJumpNeedsEnduranceAndEndsAfterMaxJumpTime()
    {
        var jump = NewJumper(out var player, out var move, out _);
        var endurance = Add<Endurance>(player);
        jump.jumpKoef = 5;
        jump.maxJumpTime = 0.3f;
        Wake(player);
        endurance.Value = 15;
        Step();
        // At 15 endurance the button is disabled, and clicking it in code anyway must not start
        // the jump or spend endurance.
        Assert.False(jump.jumpButton.interactable);
        jump.jumpButton.onClick.Invoke();
        Step();
        Assert.False(jump.active);
        Assert.Equal(15, endurance.Value);

        endurance.Value = 100;
        jump.jumpButton.onClick.Invoke();
        // Without flight abilities: 45 degrees at moveSpeed * jumpKoef = 10 m/s.
        Near(new Vector3(0, 1.1414f, 0.1414f), at.position);
        // At 0.3 s the glide is still on. By 0.4 s maxJumpTime has ended it in mid-air, above y =
        // 2, and walking is active again.
        Run(0.3f);
        Assert.True(jump.active);
        Run(0.1f);
        Assert.True(!jump.active && move.active && at.position.y > 2);
        // Gravity then brings the player back to rest on the floor.
        Run(1f);
        Assert.Equal(1, at.position.y, 2);

        // Endurance that runs short mid-glide ends it.
        endurance.Value = 20.1f;
        jump.jumpButton.onClick.Invoke();
        Step();
        Assert.True(!jump.active && move.active);
    }

    [Fact]
    public void LongJumpWithoutEnduranceKeepsItsButtonUsable()
    {
        var jump = NewJumper(out var player, out _, out _);
        Wake(player);
        // With no Endurance component there is nothing to hold the button back, so the next step
        // enables it again.
        jump.jumpButton.interactable = false;
        Step();
        Assert.True(jump.jumpButton.interactable);
    }

    [Fact]
    public void FlyTakesOffFliesAndLandsOverGroundFromItsButtons()
    {
        Floor("Ground");
        var player = NewPlayer(out var move, out var animator);
        var jump = Add<JumpAbility>(player);
        ButtonFor(jump);
        var fly = AddFly(player, jump);
        // Once the player is flying, the land button only shows when ground lies within this 1.5
        // radius.
        fly.trigger = Trigger(player, 1.5f);
        var change = Add<ChangeMoveTypeAbility>(player);
        fly.flyButton = ButtonTo(() => change.ChangeMoveType(fly)).gameObject;
        fly.landButton = ButtonTo(() => change.ChangeMoveType(move)).gameObject;
        Wake(player);
        Click(fly.flyButton); // every move starts active
        float y = at.position.y;
        // With fly.moveSpeed 4, one second of input (0, 1, 1) raises the player about 4 m. The
        // horizontal part is only loosely bounded.
        player.Joystick = new Vector3(0, 1, 1);
        Run(1f);
        Assert.InRange(at.position.y - y, 3.9f, 4.1f);
        Assert.InRange(at.position.z, 1f, 4f);
        // At about 5 m up the ground is out of the trigger's reach, so neither button is shown.
        Assert.False(fly.landButton.activeSelf || fly.flyButton.activeSelf);

        player.Joystick = new Vector3(0, -1, 0);
        // The player descends until the land button appears, with a cap of 200 steps.
        for (int i = 0; i < 200 && !fly.landButton.activeSelf; i++) Step();
        Assert.InRange(at.position.y, 1.3f, 1.5f); // ground within the trigger
        Click(fly.landButton);
        Run(0.5f);
        Assert.Equal(1, at.position.y, 2);
        Assert.Equal(0, at.forward.y, 3); // walks level after the flight's pitch
        Assert.True(move.active && !fly.active && jump.button.gameObject.activeSelf);
        Assert.True(fly.flyButton.activeSelf && !fly.landButton.activeSelf && animator.GetInteger("moveType") == 0);

        Click(fly.flyButton);
        Assert.True(fly.active && !move.active && !jump.button.gameObject.activeSelf);
        Assert.True(animator.GetInteger("moveType") == 1 && !player.useGravity);
        Assert.True(fly.landButton.activeSelf && !fly.flyButton.activeSelf);

        // The player's change is not put off by another hold on the move.
        move.AddDeactivator(jump);
        Click(fly.landButton);
        Assert.True(!fly.active && !move.active);
    }

    [Fact]
    public void FlightStaysAboveWaterUnlessItMayFallInAndSwim()
    {
        Floor("Water", true);
        var player = NewPlayer(out var move, out var animator);
        var swim = Add<SwimAbility>(player);
        var fly = AddFly(player);
        // The small 0.3 trigger keeps the water surface from counting as ground to land on.
        fly.trigger = Trigger(player, 0.3f);
        var change = Add<ChangeMoveTypeAbility>(player);
        // A bird with no move to go on with in water, led down into it.
        var bird = NewAnimal<Bot>("Bird", new Vector3(5, 2, 0));
        AddFly(bird);
        var below = new GameObject("Below").transform;
        below.position = new Vector3(5, -5, 0);
        // The bird's path target sits 5 m under the water, so its own flight keeps pulling it
        // downward.
        bird.GetComponentInChildren<PathFindAbility>(true).target = below;
        Wake(player); Wake(bird);
        change.ChangeMoveType(fly);
        player.Joystick = new Vector3(0, -1, 0);
        Run(3f);
        // The water's top (0) + waterGap (0.5).
        Assert.InRange(at.position.y, 0.5f, 0.65f);
        Assert.InRange(bird.transform.position.y, 0.5f, 0.65f);
        Assert.True(fly.active);

        // Once the flyer may fall in, it drops through the water's top and the swim move takes
        // over from both flying and walking.
        fly.fallOnWater = true;
        Run(0.2f);
        Assert.True(swim.active && !fly.active && !move.active);
        Assert.Equal(2, animator.GetInteger("moveType"));
    }

    [Fact]
    public void BotsWalkTheirPathAndCopyTheirTargetsMoveUnlessHeld()
    {
        var bird = NewAnimal<Bot>("Bird", new Vector3(0, 0, 10));
        AddFly(bird);
        var deer = NewAnimal<Bot>("Deer", new Vector3(10, 0, 0));
        Add<MoveAbility>(deer).moveSpeed = 4;
        var point = new GameObject("Point").transform;
        point.position = new Vector3(13, 0, 3);
        Add<PathFindAbility>(deer).target = point;
        var hawk = NewAnimal<Bot>("Hawk");
        var move = Add<MoveAbility>(hawk);
        var fly = AddFly(hawk);
        var path = hawk.GetComponentInChildren<PathFindAbility>(true);
        var change = Add<ChangeMoveTypeAbility>(hawk);
        // A target that is a flyer leads the hawk's ChangeMoveTypeAbility to pick flying, which
        // then holds off walking as one of its deactivators.
        path.target = bird.transform;
        Wake(bird); Wake(deer); Wake(hawk);
        Run(0.6f);
        Assert.Equal(0, bird.transform.position.y); // not lifted off its own collider
        Assert.True(fly.active && !move.active);
        Assert.Contains(change, move.deactivators);

        // Because the deer holds walking off, switching to walking is only recorded in targetMove
        // and flying stays on.
        move.AddDeactivator(deer);
        path.SetTarget(hawk, deer.transform);
        Run(0.6f);
        Assert.True(fly.active);
        Assert.Same(move, change.targetMove);

        // Releasing the hold lets the pending switch to walking finish, which clears targetMove.
        move.RemoveDeactivator(deer);
        Run(0.6f);
        Assert.True(move.active && !fly.active);
        Assert.Null(change.targetMove);
        // The deer had 1.8 s at 4 m/s, that is 7.2 m, for a path of about 4.24 m to the point.
        // Ending 0.9 to 1 m away therefore shows it stopped short of the point instead of walking
        // past it.
        Assert.InRange(Vector3.Distance(deer.transform.position, point.position), 0.9f, 1f); // walked its path
    }

    [Fact]
    public void SpeedMultipliersMultiplyAndASourceCountsOnce()
    {
        var player = NewPlayer(out var move, out _);
        Wake(player);
        // The second multiplier from the player replaces its 0.5. Speed is then 2 × 3 × 1.5 = 9
        // m/s, so the player covers about 9 m in 1 s.
        move.AddMultiplier(player, 0.5f);
        move.AddMultiplier(move, 3);
        move.AddMultiplier(player, 1.5f);
        player.Joystick = new Vector3(0, 0, 1);
        Run(1f);
        Assert.InRange(at.position.z, 8.6f, 9.1f);
    }
}
