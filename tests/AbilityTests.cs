/*
 * Checks ability switching, level tables, cloud data, ageing and skins on animals built by
 * GameTest. Each test builds an animal asleep, adds abilities on child objects, wakes it, and then
 * mostly calls ability methods directly, reading back fields, active flags, materials and button
 * state. Player attacks get a button with a btnCd child so AssertOn can check five flags together.
 * The Random.InitState(1) in the GameTest constructor keeps the bot skin and model picks
 * repeatable.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AbilityTests : GameTest
{
    /// <summary>
    /// Puts a T on a new child of the animal, named after the type, for the renderers, animators
    /// and colliders that the tests inspect.
    /// </summary>
    static T Child<T>(Animal a) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(a.transform, false);
        return go.AddComponent<T>();
    }

    static CustomizeMaterialAbility.Skin Skin(params Material[] m) => new CustomizeMaterialAbility.Skin { materials = m };

    /// <summary>
    /// The btnCd child goes under the button before Wake, as it would in a prefab.
    /// </summary>
    AttackAbility PlayerAttack()
    {
        var player = NewAnimal<Player>("Player");
        var attack = Add<AttackAbility>(player);
        var cd = new GameObject("Cooldown");
        cd.transform.SetParent(ButtonFor(attack).transform);
        cd.AddComponent<btnCd>();
        Wake(player);
        return attack;
    }

    /// <summary>
    /// The ability flag, its own object, the button object, the button's interactable and the
    /// cooldown object must all equal on; GetComponentInChildren(true) finds the cooldown even
    /// while it is inactive.
    /// </summary>
    static void AssertOn(AttackAbility a, bool on)
    {
        var b = a.button;
        Assert.Equal((on, on, on, on, on), (a.active, a.gameObject.activeSelf, b.gameObject.activeSelf, b.interactable, b.GetComponentInChildren<btnCd>(true).gameObject.activeSelf));
    }

    [Fact]
    public void ActivatorsAndDeactivatorsSwitchAbilityObjectAndButton()
    {
        var attack = PlayerAttack();
        AssertOn(attack, true);
        attack.AddDeactivator(attack.animal);
        AssertOn(attack, false);
        attack.RemoveDeactivator(attack.animal);
        AssertOn(attack, true);
        // Removing the ability itself as activator also turns it off, so a fresh ability counts as
        // its own activator; adding the animal as a new activator turns it back on.
        attack.RemoveActivator(attack);
        AssertOn(attack, false);
        attack.AddActivator(attack.animal);
        AssertOn(attack, true);
    }

    [Fact]
    public void DeactivatorsWinCountOncePerSourceAndDestroyedActivatorsDrop()
    {
        var attack = PlayerAttack();
        var (a, b) = (new GameObject("a"), new GameObject("b"));
        // Deactivator a and activator b together leave it off: any deactivator outweighs the
        // activators.
        attack.AddDeactivator(a);
        attack.AddActivator(b);
        AssertOn(attack, false);
        // A second deactivator must not run OnDeactivate again, hiding the button.
        attack.button.gameObject.SetActive(true);
        attack.AddDeactivator(b);
        Assert.True(attack.button.gameObject.activeSelf);
        // a is added a second time, yet the single RemoveDeactivator(a) below turns it on, so each
        // source counts once; while a remains, removing b keeps it off.
        attack.AddDeactivator(a);
        attack.RemoveDeactivator(b);
        Assert.False(attack.active);
        attack.RemoveDeactivator(a);
        AssertOn(attack, true);

        // With its own activator gone, b is the last activator; after b is destroyed and a short
        // run, it drops out and the ability turns off.
        attack.RemoveActivator(attack);
        Object.Destroy(b);
        StandIn.Run(0.04f);
        AssertOn(attack, false);
    }

    [Fact]
    public void UpdateLevelAppliesPerLevelStatsAndReachesFly()
    {
        var player = NewAnimal<Player>("Player");
        var (attack, jump, hunt) = (Add<AttackAbility>(player), Add<JumpAbility>(player), Add<HuntAbility>(player));
        ButtonFor(attack); ButtonFor(jump);
        // Tables are indexed by level, so level 1 below takes index 1: attack 30, jump and hunt
        // 1.5, distance and fatigue 0.75.
        attack.perLevelDamage = new[] { 10f, 30 };
        jump.perLevelMultiplier = hunt.perLevelMultiplier = new[] { 1f, 1.5f };
        var (distance, fatigue) = (Add<FlightDistanceAbility>(player), Add<FatigueAbility>(player));
        distance.perLevelStats = fatigue.perLevelStats = new[] { 0.25f, 0.75f };
        Add<FlightSpeedAbility>(player).perLevelStats = new[] { 1f, 3 };
        Add<FlightVectorAbility>(player).perLevelStats = new[] { 45f, 75 };
        var fly = Add<FlyAbility>(player);
        Wake(player);

        // Fly is left out, so its speed 3 and rotation 75 in the last assert come through the
        // flight abilities' updates.
        foreach (var a in player.abilities.Where(a => a != fly)) { a.level = 1; a.UpdateLevel(); }

        Assert.Equal((30f, 1.5f, 3f, 0.75f, 0.75f), (attack.damage, jump.jumpMultiplier, hunt.huntRadius, distance.currentDistance, fatigue.currentFatigue));
        Assert.Equal((3f, 75f), (fly.moveSpeed, fly.rotateSpeed));
    }

    [Fact]
    public void CloudDataSetsValuesAndOtherAbilitiesLogAnError()
    {
        var bot = NewAnimal<Bot>("Bot");
        var (attack, hunt) = (Add<AttackAbility>(bot), Add<HuntAbility>(bot));
        attack.perLevelDamage = new float[3];
        var (allyAttack, allyHealth, pack) = (Add<AllyAttackAbility>(bot), Add<AllyHealthAbility>(bot), Add<SizeOfPackAbility>(bot));
        Add<JumpAbility>(bot);
        Wake(bot);
        // Expected derivation: per-level damage is baseLevel plus index times perLevelBonus, 10.5,
        // 12.5, 14.5; the pack's count from 10.5 is asserted as 10.
        var data = new Animal.CloudAbilitiesData { baseLevel = 10.5f, perLevelBonus = 2, regeneration = 30, perLevelRegenerationBonus = -1.5f };
        var (err, stderr) = (new StringWriter(), Console.Error);
        Console.SetError(err);
        bot.abilities.ForEach(a => a.ApplyCloudData(data));
        Console.SetError(stderr);

        Assert.Equal(new[] { 10.5f, 12.5f, 14.5f }, attack.perLevelDamage);
        Assert.Equal((10.5f, 2f, 30f, -1.5f), (hunt.damage, hunt.perLevelDamageBonus, hunt.baseCooldown, hunt.perLevelCoolDownBonus));
        Assert.Equal((10.5f, 2f, 10.5f, 2f), (allyAttack.baseAttack, allyAttack.perLevelBonus, allyHealth.baseHealth, allyHealth.perLevelBonus));
        Assert.Equal((10, 2), (pack.additionalAllies, pack.perLevelBonus));
        // Exactly one error line is written and it names JumpAbility; the other five abilities
        // take the data silently.
        Assert.Contains(nameof(JumpAbility), Assert.Single(err.ToString().Trim().Split('\n')));

        // Bots keep their stats on a level update (hunt has no level table).
        bot.abilities.ForEach(a => { a.level = 1; a.UpdateLevel(); });
        // damage stays 10 although perLevelDamage[1] is 12.5, and huntRadius stays 2.
        Assert.Equal((10f, 2f), (attack.damage, hunt.huntRadius));
    }

    [Fact]
    public void GrowAppliesAgesStatsMaterialTaskAndParticlesOnce()
    {
        var player = NewAnimal<Player>("Player");
        var body = Child<MeshRenderer>(player);
        var (age, attack, move) = (Add<AgeAbility>(player), Add<AttackAbility>(player), Add<MoveAbility>(player));
        var (health, jump, skin) = (Add<Health>(player), Add<JumpAbility>(player), Add<CustomizeMaterialAbility>(player));
        ButtonFor(attack); ButtonFor(jump);
        var (skinMat, unique) = (new Material(), new Material());
        skin.skins = new[] { Skin(skinMat) };
        skin.selected = 0;
        // Age 1 is the start; age 1.5 has stats multiplier 2, a unique material and turns jump
        // off; age 2 has multiplier 3.
        age.ages = new() { NewAge(1), NewAge(1.5f, 2, unique, nameof(JumpAbility)), NewAge(2, 3) };
        age.selected = 0;
        Mission.Instance.tasks.Add(new Task(TaskType.GrowUp, 3, 1));
        var sparks = new GameObject("Sparks");
        // The prefab sits under an inactive holder, so only spawned copies, named Sparks(Clone),
        // are awake.
        sparks.transform.SetParent(PrefabHolder());
        GamePrefabs.Prefabs.childGrowUpParticles = sparks;
        Wake(player);

        // Max health goes from 100 at multiplier 1 to 200 at 2; the attack and move multipliers
        // read 2.
        age.Grow();
        Assert.Equal(Vector3.one * 1.5f, player.transform.localScale);
        // Skin customising is off while the age's unique material covers the body, and the GrowUp
        // task advances by one.
        Assert.Equal((false, false, 1), (jump.active, skin.active, Mission.Instance.tasks[0].progress));
        Assert.Equal((2f, 2f, 200f), (attack.damageMultiplier, move.speedMultiplier, health.maxValue));
        Assert.Same(unique, body.sharedMaterial);

        // At multiplier 3, jump and skin come back, max health reads 300 and the skin material
        // replaces the unique one.
        age.Grow();
        Assert.Equal((true, true, 300f, 2), (jump.active, skin.active, health.maxValue, Mission.Instance.tasks[0].progress));
        Assert.Same(skinMat, body.sharedMaterial);
        // Two grows, yet a single spawned particle object is expected.
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Sparks(Clone)");
    }

    [Fact]
    public void AgesKeepSharedDeactivationsAndCoverRenderersWithoutSkins()
    {
        var bot = NewAnimal<Bot>("Bot");
        var body = Child<MeshRenderer>(bot);
        var (age, move, attack) = (Add<AgeAbility>(bot), Add<MoveAbility>(bot), Add<AttackAbility>(bot));
        var unique = new Material();
        // Both ages turn move off and only the first turns attack off; the second brings a unique
        // material although the bot has no skin ability.
        age.ages = new() { NewAge(1, 1, null, nameof(MoveAbility), nameof(AttackAbility)), NewAge(1, 1, unique, nameof(MoveAbility)) };
        age.selected = 0;
        Mission.Instance.tasks.Add(new Task(TaskType.GrowUp, 3, 1));
        Wake(bot);
        Assert.False(move.active || attack.active);
        bot.useGravity = false;

        age.Grow();
        // Walking never comes back on, as its OnActivate would turn gravity on.
        Assert.Equal((false, false, true), (move.active, bot.useGravity, attack.active));
        Assert.Same(unique, body.sharedMaterial);
        // A bot's growth leaves the GrowUp task at 0.
        Assert.Equal(0, Mission.Instance.tasks[0].progress);
    }

    [Fact]
    public void CustomizePutsSkinMaterialsAndShowsSkinModel()
    {
        var player = NewAnimal<Player>("Player");
        var body = Child<MeshRenderer>(player);
        var (fox, wolf) = (Child<Animator>(player), Child<Animator>(player));
        var (mat, model) = (Add<CustomizeMaterialAbility>(player), Add<CustomizeModelAbility>(player));
        // Skin 0 is empty and skin 1 holds two materials; choosing 1 for both abilities must reach
        // the renderer and leave only the wolf animator shown and listed.
        mat.skins = new[] { Skin(), Skin(new Material(), new Material()) };
        model.skins = new() { new() { animators = new() { fox } }, new() { animators = new() { wolf } } };
        mat.selected = model.selected = 1;
        Wake(player);
        Assert.Equal(mat.skins[1].materials, body.sharedMaterials);
        Assert.Equal((false, true), (fox.gameObject.activeSelf, wolf.gameObject.activeSelf));
        Assert.Equal(new[] { wolf }, player.animators);
    }

    [Fact]
    public void BotsPickARandomSkinAndModelObject()
    {
        var bot = NewAnimal<Bot>("Bot");
        var body = Child<MeshRenderer>(bot);
        var (mat, model) = (Add<CustomizeMaterialAbility>(bot), Add<CustomizeModelAbility>(bot));
        mat.skins = new[] { Skin(new Material()), Skin(new Material()) };
        model.gameObjects = Enumerable.Range(0, 3).Select(i => Child<BoxCollider>(bot).gameObject).ToList();
        Wake(bot);
        Assert.Equal(mat.skins[mat.selected].materials, body.sharedMaterials);
        // Exactly one model object is active, and it is the selected one.
        Assert.Same(model.gameObjects[model.selected], Assert.Single(model.gameObjects, g => g.activeSelf));
        // A chosen object is shown, as a saved ally's is.
        for (int i = 0; i < 3; i++) { model.SetCustom(i); Assert.True(model.gameObjects[i].activeSelf); }
    }
}
