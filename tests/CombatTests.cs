/*
 * Checks combat, food and carrying abilities in a physical scene. The constructor lays a 40 by 40
 * ground slab on layer 8 with its top at y = 0, and the helpers build a player with health,
 * endurance and walking, bots of a side, food boxes, a grab setup and kinematic breakable crates.
 * Tests press buttons through onClick.Invoke or set the player's Joystick, run the world, and then
 * read health, endurance, parents, colliders and button state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests : GameTest
{
    public CombatTests() => Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), 8);

    // A player ability with its canvas button, as the scene sets it.
    static T Btn<T>(Animal a) where T : ActiveAbility
    {
        var x = Add<T>(a);
        ButtonFor(x);
        return x;
    }

    static Player NewPlayer(float z = 0)
    {
        var p = NewAnimal<Player>("Player", new Vector3(0, 1, z));
        Add<Health>(p); Add<Endurance>(p); Add<MoveAbility>(p).moveSpeed = 2;
        return p;
    }

    static Bot NewBot(Side side, float x, float z, float food = 0)
    {
        var b = NewAnimal<Bot>("Bot", new Vector3(x, 1, z));
        b.side = side;
        Add<Health>(b);
        if (food > 0) b.gameObject.AddComponent<Food>().size = food;
        return b;
    }

    static Food NewFood(float x, float z, float size, bool trigger = true)
    {
        var go = Box("Food", new Vector3(x, 1, z), Vector3.one * 0.3f, 0, trigger);
        var f = go.AddComponent<Food>();
        f.size = size;
        return f;
    }

    static GrabAbility NewGrab(Player p)
    {
        var g = Btn<GrabAbility>(p);
        // The trigger sphere sits one unit ahead and also serves as the mouth, so for a player at
        // the origin carried food hangs at (0, 1, 1).
        g.triggerCollider = Trigger(p, 1.2f, Vector3.forward);
        g.mouth = g.triggerCollider.transform;
        // Only the ground's layer 8; the drop in GrabCarriesDropsAndBags lands at its top, y = 0.
        g.releaseRaycastMask = 1 << 8;
        g.buttonImage = g.button.gameObject.AddComponent<Image>();
        return g;
    }

    static Rigidbody Crate(Vector3 at, Vector3 size)
    {
        var rb = Box("Crate", at, size).AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.gameObject.AddComponent<Breakeable>();
        return rb;
    }

    [Fact]
    public void AttackHitsOtherSideKillsAndBreaks()
    {
        var p = NewPlayer();
        var attack = Btn<AttackAbility>(p);
        attack.trigger = Trigger(p, 1.5f, Vector3.forward);
        attack.damage = 30; attack.damageMultiplier = 2;
        Add<BreakAbility>(p);
        var enemy = Wake(NewBot(Side.Neutral, 0, 1.5f)).GetAbility<Health>();
        var friend = Wake(NewBot(Side.Friendly, 1.2f, 1.5f)).GetAbility<Health>();
        var crate = Crate(new Vector3(-1.2f, 1, 1.5f), Vector3.one * 0.5f);
        Animal killed = null;
        // Kill is replaced by a delegate that records its argument, so the test can see which
        // animal took the killing blow.
        attack.Kill = a => killed = a;
        Wake(p);

        attack.button.onClick.Invoke();
        // Nothing has landed after 0.1, but by 0.3 it has: 30 damage times multiplier 2 takes the
        // neutral bot from 100 to 40, the friendly one is spared, one swing costs 5 endurance, and
        // the crate is knocked free with velocity (0, 0, 30).
        StandIn.Run(0.1f);
        Assert.Equal(100, enemy.Value);
        StandIn.Run(0.2f);
        Assert.Equal(40, enemy.Value);
        Assert.Equal(100, friend.Value);
        Assert.Equal(95, p.GetAbility<Endurance>().Value);
        Assert.Equal(new Vector3(0, 0, 30), crate.velocity);
        Assert.False(crate.isKinematic || killed);

        // The second 60 takes the bot from 40 below zero, so Kill gets it, and endurance drops to
        // 90.
        attack.button.onClick.Invoke();
        StandIn.Run(0.3f);
        Assert.Same(enemy.animal, killed);
        Assert.Equal(90, p.GetAbility<Endurance>().Value);

        // Too little endurance: no attack at all.
        p.GetAbility<Endurance>().Value = 3;
        // Made an enemy, so only the endurance of 3 can stop this hit.
        friend.animal.side = Side.Enemy;
        attack.button.onClick.Invoke();
        StandIn.Run(0.3f);
        Assert.Equal(100, friend.Value);
        Assert.Equal(3, p.GetAbility<Endurance>().Value);
    }

    [Fact]
    public void LongJumpBreaksButWalkDoesNot()
    {
        var p = NewPlayer();
        var jump = Add<LongJumpAbility>(p);
        jump.jumpKoef = 2;
        Add<BreakAbility>(p);
        // A wall straight ahead from z = 2 to 3, 4 wide and 3 high.
        var crate = Crate(new Vector3(0, 1.5f, 2.5f), new Vector3(4, 3, 1));
        Wake(p);
        // Walking into it at speed 2 for 1.5 and backing off must leave it kinematic: walking does
        // not break.
        p.Joystick = Vector3.forward;
        StandIn.Run(1.5f);
        p.Joystick = Vector3.back;
        StandIn.Run(0.5f);
        Assert.True(crate.isKinematic);

        p.Joystick = Vector3.zero;
        jump.Act();
        // Steps until the crate turns dynamic, at most 100 frames, then expects it pushed forward.
        for (int i = 0; i < 100 && crate.isKinematic; i++) StandIn.Step();
        Assert.True(crate.velocity.z > 0.5f);
    }

    [Fact]
    public void HuntDashesDamagesAndGrabs()
    {
        var p = NewPlayer();
        var hunt = Btn<HuntAbility>(p);
        // Mask 1 is layer 0, where the bots are; radius 3 reaches the hare at 2.5.
        hunt.enemyMask = 1; hunt.huntRadius = 3; hunt.damage = 60;
        var grab = NewGrab(p);
        var hare = NewBot(Side.Neutral, 0, 2.5f, 0.5f);
        // A trigger, so the dash can reach it.
        hare.GetComponent<BoxCollider>().isTrigger = true;
        Wake(hare);
        // Nearer than the hare, but friendly or too big to hunt.
        Wake(NewBot(Side.Friendly, 1.5f, 1.5f));
        Wake(NewBot(Side.Neutral, -1.5f, 1.5f)).size = 3;
        Wake(p);
        // The button must be hidden at 0.9 and shown by 1.1.
        StandIn.Run(0.9f);
        Assert.False(hunt.button.gameObject.activeSelf);
        StandIn.Run(0.2f);
        Assert.True(hunt.button.gameObject.activeSelf);

        hunt.button.onClick.Invoke();
        // The hare's 100 health less 60 leaves 40.
        StandIn.Run(1f);
        // It survives: not grabbed, and the hunt searches again.
        Assert.Equal(40, hare.GetAbility<Health>().Value);
        Assert.Null(grab.foodInMouth);
        Assert.Contains(hunt, hunt.deactivators);
        // The player goes back to (0, 1, 0), within radius 3 of the hare, for the next search.
        p.transform.position = Vector3.up;
        StandIn.Run(1.1f);
        Assert.True(hunt.button.gameObject.activeSelf);

        hunt.button.onClick.Invoke();
        StandIn.Run(1f);
        // The second 60 takes 40 to 0; now the hare is grabbed into the mouth, and the two dashes
        // leave endurance between 35 and 49.
        Assert.Equal(0, hare.GetAbility<Health>().Value);
        Assert.Same(hare.GetComponent<Food>(), grab.foodInMouth);
        Assert.Same(grab.mouth, hare.transform.parent);
        Assert.InRange(p.GetAbility<Endurance>().Value, 35, 49);
    }

    [Fact]
    public void EatRestoresAndRemovesFood()
    {
        var p = NewPlayer();
        var satiety = Add<Satiety>(p);
        var eat = Btn<EatAbility>(p);
        eat.trigger = Trigger(p, 1.2f, Vector3.forward);
        var berry = NewFood(0, 1.1f, 0.5f);
        Wake(p);
        p.GetAbility<Health>().Value = 60;
        satiety.Value = 30;

        eat.button.onClick.Invoke();
        StandIn.Run(0.5f);
        // One meal of size 0.5 gives +5 health (60 to 65) and +12.5 satiety (30 to 42.5), then
        // destroys the berry.
        Assert.Equal(65, p.GetAbility<Health>().Value, 3);
        Assert.Equal(42.5f, satiety.Value, 3);
        Assert.True(berry == null);
        Assert.Null(eat.currentFood);
    }

    [Fact]
    public void EatTakesOnlyDeadOfOtherSide()
    {
        var p = NewPlayer();
        Add<Satiety>(p);
        var eat = Btn<EatAbility>(p);
        eat.trigger = Trigger(p, 2, Vector3.forward);
        var live = Wake(NewBot(Side.Neutral, -1.5f, 1.5f, 0.2f));
        var own = Wake(NewBot(Side.Friendly, 0, 2, 0.2f));
        var prey = Wake(NewBot(Side.Neutral, 1.5f, 1.5f, 0.2f));
        // Two dead bots, one friendly and one neutral, and a live neutral; three meals leave only
        // the dead neutral eaten.
        own.GetAbility<Health>().Value = prey.GetAbility<Health>().Value = 0;
        Wake(p);

        for (int i = 0; i < 3; i++) { eat.button.onClick.Invoke(); StandIn.Run(0.5f); }
        Assert.True(prey == null);
        Assert.True(live && own);
    }

    [Fact]
    public void DrinkOverWaterAddsTwenty()
    {
        var p = NewPlayer(-3);
        var water = Add<WaterStat>(p);
        var drink = Btn<DrinkAbility>(p);
        drink.trigger = Trigger(p, 1.2f, Vector3.forward);
        drink.raycastLayerMask = 1 << 4; drink.raycastDistance = 3;
        drink.transform.localPosition = new Vector3(0, 0, 1.5f);
        // The pond's near edge is at z = 2: the trigger, one ahead with radius 1.2, reaches it
        // from player z = -0.2, but a point 1.5 ahead gets over it only from z = 0.5, the lower
        // bound asserted below.
        Box("Pond", new Vector3(0, -0.4f, 4), new Vector3(10, 1, 4), 4, true);
        // Water beside the path: in the trigger but never under the ray.
        Box("Puddle", new Vector3(1.6f, 0.5f, 0), Vector3.one, 4, true);
        Wake(p);
        p.Joystick = Vector3.forward;
        for (int i = 0; i < 200 && !drink.active; i++) StandIn.Step();
        // The trigger found the pond first: drinking waits for the ray.
        Assert.InRange(p.transform.position.z, 0.5f, 0.65f);
        Assert.True(drink.button.gameObject.activeSelf);

        // Drinking adds 20 at once, 40 becoming 60 without a run.
        water.Value = 40;
        drink.button.onClick.Invoke();
        Assert.Equal(60, water.Value);
        // Walking back off the edge turns drinking off and hides its button within 0.1.
        p.Joystick = Vector3.back;
        StandIn.Run(0.1f);
        Assert.False(drink.active || drink.button.gameObject.activeSelf);
    }

    [Fact]
    public void GrabCarriesDropsAndBags()
    {
        var p = NewPlayer();
        var grab = NewGrab(p);
        // Not a trigger: the grab must turn its box into a trigger while carrying it.
        var berry = NewFood(0, 1.5f, 0.5f, false);
        var box = berry.GetComponent<Collider>();
        Wake(p);

        grab.button.onClick.Invoke();
        StandIn.Run(0.5f); // no exit for the berry now on the carrier's body
        Assert.Same(berry, grab.foodInMouth);
        Assert.Same(grab.mouth, berry.transform.parent);
        Assert.True(box.isTrigger);

        grab.button.onClick.Invoke();
        Assert.Null(grab.foodInMouth);
        Assert.Null(berry.transform.parent);
        // Dropped below the mouth at (0, 1, 1), onto the ground top, and solid again.
        Assert.Equal(new Vector3(0, 0, 1), berry.transform.position);
        Assert.False(box.isTrigger);

        var bag = new GameObject("Bag");
        bag.transform.SetParent(PrefabHolder());
        bag.AddComponent<Food>();
        // With a bag prefab set, the grab holds the berry at 2.9, but by 3.1 has destroyed it and
        // carries a bag.
        grab.FoodBag = bag;
        grab.button.onClick.Invoke();
        StandIn.Run(2.9f);
        Assert.Same(berry, grab.foodInMouth);
        StandIn.Run(0.2f);
        Assert.True(box.gameObject == null);
        Assert.True(grab.foodInMouth.isBag);
        Assert.Same(grab.mouth, grab.foodInMouth.transform.parent);
    }

    [Fact]
    public void GrabRefusesTooBigFood()
    {
        var p = NewPlayer();
        var grab = NewGrab(p);
        // Both are in reach; only the size 1 food is taken, the 1.5 one being too big.
        var small = NewFood(-0.3f, 1, 1);
        NewFood(0.3f, 1, 1.5f);
        Wake(p);
        grab.button.onClick.Invoke();
        Assert.Same(small, grab.foodInMouth);
    }

    [Fact]
    public void GrabbedHeldAndHandedOver()
    {
        var b = NewBot(Side.Neutral, 0, 0, 1);
        Add<PathFindAbility>(b);
        var move = Add<MoveAbility>(b);
        var grabbed = Add<GrabbedAbility>(b);
        // Keeps the grabbed ability itself on, so only move is switched off.
        grabbed.disableAbilityItself = false;
        grabbed.abilitiesToDeactivate = new List<Ability> { move };
        var box = b.GetComponent<Collider>();
        Wake(b).rb.velocity = Vector3.one;

        grabbed.SetGrabbed(true);
        Assert.False(box.enabled || b.useGravity || move.active || !b.rb.isKinematic);
        Assert.Equal(Vector3.zero, b.rb.velocity);
        // Release restores collider, gravity and walking and leaves the body dynamic, though
        // NewBot made it kinematic.
        grabbed.SetGrabbed(false);
        Assert.True(box.enabled && b.useGravity && move.active);
        Assert.False(b.rb.isKinematic);

        // Handing over turns food, collider, bot, path finding and walking off, makes the body
        // kinematic, and destroys it within 2.1.
        grabbed.DegrabToTarget();
        Assert.False(b.GetComponent<Food>().enabled || box.enabled || b.enabled || b.GetAbility<PathFindAbility>().enabled || move.active);
        Assert.True(b.rb.isKinematic);
        StandIn.Run(2.1f);
        Assert.True(b == null);
    }

    [Fact]
    public void HowlRefillsHoldsAndScalesCooldown()
    {
        var p = NewPlayer();
        var howl = Btn<HowlAbility>(p);
        howl.level = 2;
        var cd = new GameObject("Cd");
        cd.transform.SetParent(howl.button.transform);
        var btnCd = cd.AddComponent<btnCd>();
        Wake(p);
        Assert.True(howl.button.gameObject.activeSelf);
        p.GetAbility<Endurance>().Value = 10;

        howl.button.onClick.Invoke();
        Assert.Equal(100, p.GetAbility<Endurance>().Value);
        // At level 2 the cooldown multiplier is 50/60, about 0.833, and endurance is refilled from
        // 10 to 100.
        Assert.Equal(50 / 60f, btnCd.CD_multiplier, 4);
        // Pushing forward, the player stays put at 2.9 and has moved by 3.9.
        p.Joystick = Vector3.forward;
        StandIn.Run(2.9f);
        Assert.Equal(0, p.transform.position.z, 2);
        StandIn.Run(1f);
        Assert.True(p.transform.position.z > 0.5f);
    }
}
