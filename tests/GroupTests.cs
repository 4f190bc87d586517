/*
 * Checks group, pack, car and child behaviour. Leader builds a player on the ground with a group
 * ability, a radius-3 trigger and a button; Wolf builds bots that can join, and prefabs sit asleep
 * under an inactive holder to be cloned. Tests press buttons, run the world, and read allies, path
 * targets, health and saved PlayerPrefs; the last test resets the world between saving a group and
 * loading it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GroupTests : GameTest
{
    // The player on the ground with its group ability, a trigger and the button, asleep.
    static (Player, GetAllysAbility) Leader(int level, int perLevel = 1)
    {
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        var p = NewAnimal<Player>("Player", Vector3.up);
        var g = Add<GetAllysAbility>(p);
        g.triggerCollider = Trigger(p, 3);
        g.level = level; g.alliesPerLevel = perLevel;
        ButtonFor(g);
        return (p, g);
    }

    // A bot that can join a group; a prefab (awake-ready under its holder) when given a parent.
    static Bot Wolf(string name, Side side, Vector3 position, Transform parent = null)
    {
        var b = NewAnimal<Bot>(name, position, parent);
        b.side = side;
        Add<Health>(b); Add<PathFindAbility>(b); Add<AllyAbility>(b);
        // Under the inactive holder this activation wakes nothing; the bot is only ready to be
        // cloned.
        if (parent) b.gameObject.SetActive(true);
        return b;
    }

    static CustomizeMaterialAbility Skins(Bot b)
    {
        b.gameObject.AddComponent<MeshRenderer>();
        var c = Add<CustomizeMaterialAbility>(b);
        // Three skins whose single materials are named Skin0 to Skin2, so a loaded skin can be
        // told by name.
        c.skins = new CustomizeMaterialAbility.Skin[3];
        for (int i = 0; i < 3; i++) c.skins[i] = new CustomizeMaterialAbility.Skin { materials = new[] { new Material { name = "Skin" + i } } };
        return c;
    }

    [Fact]
    public void GroupButtonRecruitsOnlyALiveAllyOfItsSideAndSavesIt()
    {
        var (p, group) = Leader(1);
        var wolf = Wake(Wolf("Wolf", Side.Friendly, new Vector3(2, 0.5f, 0)));
        Wake(Wolf("Hyena", Side.Enemy, new Vector3(-2, 0.5f, 0)));
        // A live friendly wolf, a live enemy and a dead friend, all within the trigger radius of
        // 3.
        Wake(Wolf("Corpse", Side.Friendly, new Vector3(0, 0.5f, 2))).GetAbility<Health>().Value = 0;
        Wake(p);
        group.button.onClick.Invoke();
        // A second press must not add the wolf again.
        group.button.onClick.Invoke();
        var ally = Assert.Single(group.allies);
        Assert.Same(wolf, ally.animal);
        Assert.True(ally.isAlly);
        // The ally follows the player, and the group is saved as a count plus the ally's name
        // under index 0.
        Assert.Same(p.transform, wolf.GetAbility<PathFindAbility>().target);
        Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));
        Assert.Equal("Wolf", PlayerPrefs.GetString("ally_0_name"));
    }

    [Fact]
    public void SpawnAlliesSpawnsThePackWithAllyHealthAndAttack()
    {
        // The prefab carries an attack so the spawned copies' damage can be read.
        var prefab = Wolf("Wolf", Side.Friendly, Vector3.zero, PrefabHolder());
        Add<AttackAbility>(prefab);
        new GameObject("GamePrefabs").AddComponent<GamePrefabs>().allies.Add(prefab);
        var alpha = NewAnimal<Bot>("Alpha");
        Add<SpawnAlliesAbility>(alpha);
        var pack = Add<SizeOfPackAbility>(alpha);
        // Worked: 1 + 1 × level 1 = 2 spawned, health 50 + 10 × 2 = 70, attack 5 + 2 × 3 = 11.
        pack.additionalAllies = 1; pack.perLevelBonus = 1; pack.level = 1;
        var hp = Add<AllyHealthAbility>(alpha);
        hp.baseHealth = 50; hp.perLevelBonus = 10; hp.level = 2;
        var atk = Add<AllyAttackAbility>(alpha);
        atk.baseAttack = 5; atk.perLevelBonus = 2; atk.level = 3;
        Wake(alpha);
        StandIn.Run(10);
        var spawned = Object.FindObjectsOfType<AllyAbility>();
        Assert.Equal(2, spawned.Length);
        foreach (var a in spawned)
        {
            Assert.Same(alpha.transform, a.GetAbility<PathFindAbility>().target);
            Assert.Equal(70, a.GetAbility<Health>().Value);
            Assert.Equal(11, a.GetAbility<AttackAbility>().damage);
        }
    }

    [Fact]
    public void PeacefulDeerStandsThenFleesWhenACarHitsIt()
    {
        var flee = new GameObject("Flee").transform;
        // The only flee point, which the deer must target after the hit.
        BotManager.Instance.points.Add(flee);
        var end = new GameObject("CarPoint").transform;
        end.position = new Vector3(0, 0, 20);
        GamePrefabs.Prefabs.carPoints.Add(end);
        var deer = NewAnimal<Bot>("Deer", new Vector3(0, 0, 6));
        Add<Health>(deer); Add<PathFindAbility>(deer); Add<PeacefulAbility>(deer).standPossibility = 0;
        var car = NewAnimal<Bot>("Car");
        car.side = Side.Enemy;
        Add<Health>(car); Add<PathFindAbility>(car); Add<MoveAbility>(car).moveSpeed = 10; Add<CarAbility>(car);
        // On the car's own side and in its way: it must be driven through unharmed.
        var truck = NewAnimal<Bot>("Truck", new Vector3(0, 0, 3));
        truck.side = Side.Enemy;
        Add<Health>(truck);
        Wake(deer); Wake(car); Wake(truck);
        // One more frame sets the path targets: the deer standing on itself with standPossibility
        // 0, the car on its end point 20 ahead.
        StandIn.Step();
        Assert.Same(deer.transform, deer.GetAbility<PathFindAbility>().target);
        Assert.Same(end, car.GetAbility<PathFindAbility>().target);
        // At speed 10 the car reaches the deer at z = 6 within 1: the truck of its side is
        // untouched, the deer drops to 50, the car ends at 0 health, disabled and frozen, and the
        // deer flees.
        StandIn.Run(1);
        Assert.Equal(100, truck.GetAbility<Health>().Value);
        Assert.Equal(50, deer.GetAbility<Health>().Value);
        Assert.Equal(0, car.GetAbility<Health>().Value);
        Assert.False(car.GetAbility<CarAbility>().active);
        Assert.Equal(RigidbodyConstraints.FreezeAll, car.rb.constraints);
        Assert.Same(flee, deer.GetAbility<PathFindAbility>().target);
    }

    [Fact]
    public void MadeChildRunsHomeHoldsItsMotherAndGrowsAfterEnoughFeeds()
    {
        var cub = Wolf("Cub", Side.Friendly, Vector3.zero, PrefabHolder());
        Add<PeacefulAbility>(cub); Add<Satiety>(cub); Add<ChildAbility>(cub);
        var age = Add<AgeAbility>(cub);
        age.ages = new List<Age> { NewAge(0.5f), NewAge(1) };
        age.selected = 0;
        var she = Wolf("She", Side.Friendly, new Vector3(2, 0.5f, 0));
        Add<PeacefulAbility>(she);
        // She is still asleep, so the search includes inactive children.
        she.GetComponentInChildren<AllyAbility>(true).childPrefab = cub;
        var home = new GameObject("Home").AddComponent<Home>();
        home.spawnObjectsTarget = home.transform;
        home.transform.position = new Vector3(10, 0, 10);
        var (p, group) = Leader(1);
        var parent = Add<ParentAbility>(p);
        var make = Add<MakeChildAbility>(p);
        make.home = home;
        ButtonFor(make);
        var grab = Add<GrabAbility>(p);
        ButtonFor(grab);
        var feed = Add<FeedChildAbility>(p);
        feed.trigger = group.triggerCollider;
        ButtonFor(feed);
        Wake(she); Wake(p);
        group.button.onClick.Invoke();
        // Recruit her first, then make a child with her.
        make.button.onClick.Invoke();
        StandIn.Step(); // the child's Start

        var child = Assert.Single(parent.childs);
        var ca = child.GetAbility<ChildAbility>();
        var mother = she.GetAbility<AllyAbility>();
        Assert.Same(she, ca.parentFemale);
        Assert.Same(parent, ca.parent);
        Assert.Same(home, ca.home);
        // Spawned 1 to 2 from her and linked both ways: she follows the child, and the child's
        // ability deactivates her ally and peaceful abilities.
        Assert.InRange(Vector3.Distance(she.transform.position, child.transform.position), 0.99f, 2.01f);
        Assert.True(mother.iFuckedWithYou);
        Assert.Contains(ca, mother.deactivators);
        Assert.Contains(ca, she.GetAbility<PeacefulAbility>().deactivators);
        Assert.Same(ca.transform, she.GetAbility<PathFindAbility>().target);
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "childRunTarget");
        StandIn.Run(0.5f);
        // After 0.5 the child heads for a point within 0.71 of home.
        Assert.InRange(Vector3.Distance(home.transform.position, child.GetAbility<PathFindAbility>().target.position), 0, 0.71f);

        var satiety = child.GetAbility<Satiety>();
        // Each of three feeds fills satiety from 10 to 100; scale holds at 0.5 until after the
        // third, when the child reaches its second age, drops the child ability and turns peaceful
        // on.
        for (int i = 1; i <= 3; i++)
        {
            satiety.Value = 10;
            Assert.Equal(0.5f, child.transform.localScale.x);
            grab.foodInMouth = new GameObject("Meat").AddComponent<Food>();
            feed.Fed();
            Assert.Equal(100, satiety.Value);
        }
        Assert.Equal(1, child.transform.localScale.x);
        Assert.False(ca.active);
        Assert.True(child.GetAbility<PeacefulAbility>().active);
        // Grown children do not grow again.
        for (int i = 0; i < 3; i++) { grab.foodInMouth = new GameObject("Meat").AddComponent<Food>(); feed.Fed(); }
        Assert.Equal(1, child.transform.localScale.x);
    }

    [Fact]
    public void GroupIsCappedAtLevelTimesAlliesPerLevelPlusOne()
    {
        var info = new GameObject("Info").AddComponent<Text>();
        new GameObject("GameManager").AddComponent<CM1112Eyjhc66256932.GameManager>().infoText = info;
        var (p, group) = Leader(1, 2);
        for (int i = 0; i < 4; i++) Wake(Wolf("Wolf", Side.Friendly, new Vector3(i - 1.5f, 0.5f, 2)));
        Wake(p);
        for (int i = 0; i < 4; i++) group.button.onClick.Invoke();
        Assert.Equal(3, group.allies.Count);
        Assert.StartsWith("Upgrade", info.text);
    }

    [Fact]
    public void SavedGroupComesBackAfterARestartWithoutItsDead()
    {
        var (p, group) = Leader(1);
        var she = Wolf("Wolf", Side.Friendly, new Vector3(2, 0.5f, 0));
        // Skin 2 and the flag are what the reload must restore.
        Skins(she).selected = 2;
        Wake(she).GetAbility<AllyAbility>().iFuckedWithYou = true;
        var other = Wake(Wolf("Wolf", Side.Friendly, new Vector3(-2, 0.5f, 0)));
        Wake(p);
        group.button.onClick.Invoke();
        group.button.onClick.Invoke();
        Assert.Equal(2, group.allies.Count);
        other.GetAbility<Health>().ApplyDamage(null, "test", 1000);
        Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));

        // The world is reset; the asserts below rely on the saved prefs surviving it.
        StandIn.Reset();
        var holder = PrefabHolder();
        var prefabs = new GameObject("GamePrefabs").AddComponent<GamePrefabs>();
        // Fox is listed first, so the loaded ally must be picked by its saved name, Wolf, not by
        // position.
        prefabs.allies.Add(Wolf("Fox", Side.Friendly, default, holder));
        var wolf = Wolf("Wolf", Side.Friendly, default, holder);
        Skins(wolf);
        prefabs.allies.Add(wolf);
        (p, group) = Leader(1);
        Wake(p);
        // One step after the leader's first frame brings the saved ally in, 4 to 6 from the
        // player.
        StandIn.Step();
        var ally = Assert.Single(group.allies);
        Assert.Equal("Wolf(Clone)", ally.animal.name);
        Assert.True(ally.isAlly && ally.iFuckedWithYou);
        Assert.Equal("Skin2", ally.animal.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.InRange(Vector3.Distance(p.transform.position, ally.animal.transform.position), 3.99f, 6.01f);
        // Its death empties the group and the saved count.
        ally.GetAbility<Health>().ApplyDamage(null, "test", 1000);
        Assert.Empty(group.allies);
        Assert.Equal(0, PlayerPrefs.GetInt("alliesCount"));
    }
}
