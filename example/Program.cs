/*
 * Builds a scene in code, then drives the player's abilities one after another and prints their
 * effect: eating a berry, biting and hunting a hare, a long jump, drinking at the pond, gathering
 * a group and growing up. Every animal is assembled on an inactive object and activated last, so
 * its fields are set and Animal.Awake finds all its abilities. MakeButton records each ability
 * button in the shared buttons list, and Press finds one there by name. Each step either waits a
 * fixed time or loops, with a step cap, until the state it needs appears.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: plays Unity's part. It builds a small scene in code as a scene file would hold it,
// wires the ability buttons, runs frames and prints what the game's code computed.
static class Program
{
    /// <summary>
    /// Layer indices are used both as the boxes' layers and, shifted as 1 &lt;&lt; index, for the
    /// drink and release raycast masks.
    /// </summary>
    static readonly int Ground = LayerMask.NameToLayer("Ground"), Water = LayerMask.NameToLayer("Water");
    /// <summary>
    /// Holds each button MakeButton creates, which Press searches by name.
    /// </summary>
    static readonly List<Button> buttons = new List<Button>();

    static void Main()
    {
        SceneManager.LoadScene("game");
        // A fixed seed makes random picks, such as BotManager's point, repeat from run to run.
        UnityEngine.Random.InitState(7);
        PlayerPrefs.DeleteAll(); // a fresh save, so every run starts with no group

        // The top face is at y = 0: centre −0.5, height 1. The ground spans z −12 to 8 and the
        // pond trigger z 8 to 12, so the pond starts where the ground ends.
        Box("Ground", new Vector3(0, -0.5f, -2), new Vector3(40, 1, 20), Ground, false);
        Box("Pond", new Vector3(0, -0.5f, 10), new Vector3(40, 1, 4), Water, true);

        var prefabs = new GameObject("Prefabs");
        // Inactive, so the wolf made under it never wakes and serves only as a template.
        prefabs.SetActive(false);
        var wolfPrefab = MakeBot("Wolf", Side.Friendly, Vector3.zero, prefabs.transform, b => Add<AllyAbility>(b));
        new GameObject("GamePrefabs").AddComponent<GamePrefabs>().allies = new List<Animal> { wolfPrefab };
        var botManager = new GameObject("BotManager").AddComponent<BotManager>();
        // Two points for BotManager.GetTargetPoint to pick from at random.
        botManager.points = new List<Transform> { Point(new Vector3(-15, 0, -8)), Point(new Vector3(15, 0, -8)) };

        Player player = MakePlayer();
        var deer = MakeBot("Deer", Side.Neutral, new Vector3(8, 0.5f, -6), null, b => Add<PeacefulAbility>(b));
        var hare = MakeBot("Hare", Side.Neutral, new Vector3(0, 0.5f, 1.8f), null, b =>
        {
            b.GetComponent<BoxCollider>().isTrigger = true;
            var hareFood = b.gameObject.AddComponent<Food>();
            hareFood.size = 0.5f; hareFood.healthRestore = 10; hareFood.satietyRestore = 30;
        });
        // The copy has no parent and is active itself, so unlike the prefab it wakes; it stands
        // near the pond at z 6.5.
        UnityEngine.Object.Instantiate(wolfPrefab, new Vector3(1.3f, 0.5f, 6.5f), Quaternion.identity);
        var berry = new GameObject("Berry");
        // This is inside the mouth trigger: with the player at (0,1,0), the trigger's centre is
        // (0,1,1), and the berry is about 0.77 away, under the 1.2 radius.
        berry.transform.position = new Vector3(-0.3f, 0.3f, 1.1f);
        var berryCollider = berry.AddComponent<SphereCollider>();
        berryCollider.radius = 0.2f; berryCollider.isTrigger = true;
        var food = berry.AddComponent<Food>();
        food.size = 0.5f; food.healthRestore = 20; food.satietyRestore = 40;

        // Frames run first, so every ability has woken and started before its stats are written.
        StandIn.Run(0.5f);
        // Below-full values, so the restores from eating and drinking show in the prints.
        player.GetAbility<Satiety>().Value = 30;
        player.GetAbility<Health>().Value = 60;
        player.GetAbility<WaterStat>().Value = 40;
        Print("start", player);

        Press<EatAbility>();
        StandIn.Run(1f);
        // Unity's == treats a destroyed object as null, and Food.Eat destroys the berry once its
        // 0.5 is eaten.
        Console.WriteLine($"berry eaten: {berry == null}");
        Print("after eating", player);

        // The hare is also inside the mouth trigger: (0,0.5,1.8) lies about 0.94 from its centre.
        Press<AttackAbility>();
        StandIn.Run(0.5f);
        Console.WriteLine($"hare health after a bite: {hare.GetAbility<Health>().Value:F0}");

        var hunt = player.GetAbility<HuntAbility>();
        // Waits for the hunt button to show, giving up after 200 steps so the run always ends.
        for (int i = 0; i < 200 && !hunt.button.gameObject.activeSelf; i++) StandIn.Step();
        Press<HuntAbility>();
        StandIn.Run(1.5f);
        var grab = player.GetAbility<GrabAbility>();
        Console.WriteLine($"hunt: hare health {hare.GetAbility<Health>().Value:F0}, carried: {(grab.foodInMouth ? grab.foodInMouth.name : "nothing")}");
        // Presses grab again only while food is carried, to release it.
        if (grab.foodInMouth) Press<GrabAbility>();
        StandIn.Run(0.5f);

        // Facing +z, toward the pond, so the jump and the walk below head the same way.
        player.transform.rotation = Quaternion.identity;
        var jump = player.GetAbility<LongJumpAbility>();
        var jumpFrom = player.transform.position;
        jump.jumpButton.onClick.Invoke();
        StandIn.Run(0.3f);
        Console.WriteLine($"long jump: gliding {jump.active}, {player.transform.position.y - jumpFrom.y:F2} m up");
        // Steps until the glide ends, at most 200 times.
        for (int i = 0; i < 200 && jump.active; i++) StandIn.Step();
        // XZ drops the height, so only the horizontal distance counts.
        Console.WriteLine($"long jump: landed {!jump.active}, {Vector3.Distance(jumpFrom.XZ(), player.transform.position.XZ()):F2} m away");

        player.transform.rotation = Quaternion.identity;
        var drink = player.GetAbility<DrinkAbility>();
        // Walks forward until the drink ability turns active, for up to 400 steps.
        player.Joystick = new Vector3(0, 0, 1);
        for (int i = 0; i < 400 && !drink.active; i++) StandIn.Step();
        // Stopped before drinking, so the print shows where it drank.
        player.Joystick = Vector3.zero;
        Press<DrinkAbility>();
        Print("drank at the pond", player);

        Press<GetAllysAbility>();
        StandIn.Run(0.2f);
        // Group members are ability components on child objects; GetComponentInParent climbs from
        // each to the animal that owns it.
        Console.WriteLine($"group: {string.Join(", ", player.GetAbility<GetAllysAbility>().allies.ConvertAll(a => a.GetComponentInParent<Animal>().name))}");


        // selected is 0 (Young: scale and stats 0.8), so the print after Grow shows the change of
        // age.
        player.GetAbility<AgeAbility>().Grow();
        Print("grown up", player);
        Console.WriteLine($"deer wandered to {deer.transform.position}");
    }

    static void Print(string when, Player p) =>
        Console.WriteLine($"{when}: at {p.transform.position}, health {p.GetAbility<Health>().Value:F1}, satiety {p.GetAbility<Satiety>().Value:F1}, water {p.GetAbility<WaterStat>().Value:F1}, endurance {p.GetAbility<Endurance>().Value:F1}, scale {p.transform.localScale.x:F2}");

    /// <summary>
    /// Relies on MakeButton's "&lt;type name&gt; button" naming; for a type with no such button,
    /// Find returns null and the call throws.
    /// </summary>
    static void Press<T>() where T : ActiveAbility => buttons.Find(b => b.name == typeof(T).Name + " button").onClick.Invoke();

    static Player MakePlayer()
    {
        var root = new GameObject("Player");
        // Inactive while built, so Player.Awake and Animal.Awake run only at SetActive(true)
        // below, after every ability is in place.
        root.SetActive(false);
        root.transform.position = new Vector3(0, 1, 0);
        var cc = root.AddComponent<CharacterController>();
        cc.height = 2; cc.radius = 0.5f;
        var skin = new GameObject("Body", typeof(MeshRenderer));
        skin.transform.SetParent(root.transform, false);
        var player = root.AddComponent<Player>();
        player.side = Side.Friendly;

        // One trigger 1 ahead of the body, radius 1.2, which eat, drink, attack, grab and group
        // all use as their trigger.
        var trigger = new GameObject("Mouth trigger") { layer = 2 }; // Ignore Raycast
        trigger.transform.SetParent(root.transform, false);
        trigger.transform.localPosition = new Vector3(0, 0, 1f);
        var sphere = trigger.AddComponent<SphereCollider>();
        sphere.isTrigger = true; sphere.radius = 1.2f;
        var mouth = trigger.AddComponent<PlayerTriggerCollider>();

        Add<Health>(player); Add<Endurance>(player); Add<Satiety>(player); Add<WaterStat>(player);
        Add<MoveAbility>(player).moveSpeed = 3;
        Button<EatAbility>(player).trigger = mouth;
        var drink = Button<DrinkAbility>(player);
        // Drinking casts against the Water layer only, over 3 units, from its child placed 2.4
        // ahead.
        drink.trigger = mouth; drink.raycastLayerMask = 1 << Water; drink.raycastDistance = 3;
        drink.transform.localPosition = new Vector3(0, 0, 2.4f);
        var attack = Button<AttackAbility>(player);
        attack.trigger = mouth; attack.perLevelDamage = new[] { 10f };
        var grab = Button<GrabAbility>(player);
        grab.triggerCollider = mouth; grab.mouth = trigger.transform; grab.releaseRaycastMask = 1 << Ground;
        // Grab's button gets an Image, which it keeps as buttonImage.
        grab.buttonImage = grab.button.gameObject.AddComponent<Image>();
        var hunt = Button<HuntAbility>(player);
        // Mask 1 is layer 0, where the bots are, since MakeBot leaves them on the default layer.
        hunt.enemyMask = 1; hunt.huntRadius = 3; hunt.perLevelMultiplier = new[] { 1.5f };
        var jump = Add<LongJumpAbility>(player);
        // Made by hand, since LongJumpAbility is added with Add, not Button; its button is still
        // wired to Act.
        jump.jumpButton = MakeButton("LongJumpAbility button", jump.Act);
        jump.jumpKoef = 2;
        var group = Button<GetAllysAbility>(player);
        group.triggerCollider = mouth; group.level = 1;

        var age = Add<AgeAbility>(player);
        age.ages = new List<Age> { MakeAge("Young", 0.8f, 0.8f), MakeAge("Adult", 1f, 1f) };
        // Starts Young; Main's Grow moves it on.
        age.selected = 0;
        var paint = Add<CustomizeMaterialAbility>(player);
        paint.skins = new[] { Skin("Brown"), Skin("Grey") };
        // Index 1: the grey skin.
        paint.selected = 1;

        root.SetActive(true);
        return player;
    }

    /// <summary>
    /// Each ability gets its own child object named after its type, so Animal.Awake collects it
    /// from the children.
    /// </summary>
    static T Add<T>(Animal animal) where T : Ability
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(animal.transform, false);
        return go.AddComponent<T>();
    }

    // A player ability and the canvas button whose onClick calls its Act, as the scene wires it.
    static T Button<T>(Animal animal) where T : ActiveAbility
    {
        var ability = Add<T>(animal);
        ability.button = MakeButton(typeof(T).Name + " button", ability.Act);
        return ability;
    }

    static Button MakeButton(string name, UnityEngine.Events.UnityAction act)
    {
        var button = new GameObject(name).AddComponent<Button>();
        button.onClick.AddListener(act);
        // Registered so Press can find it.
        buttons.Add(button);
        return button;
    }

    static Bot MakeBot(string name, Side side, Vector3 position, Transform parent, Action<Bot> setup)
    {
        var root = new GameObject(name);
        // Built inactive, like the player, so what setup adds exists before Awake gathers the
        // abilities.
        root.SetActive(false);
        // A null parent leaves it at the scene root; the world position is set after parenting.
        root.transform.SetParent(parent, false);
        root.transform.position = position;
        root.AddComponent<BoxCollider>();
        // Kinematic: a bot without a CharacterController is moved by MoveAbility through
        // rb.MovePosition, and physics neither pushes nor drops it.
        root.AddComponent<Rigidbody>().isKinematic = true;
        var bot = root.AddComponent<Bot>();
        bot.side = side;
        Add<Health>(bot); Add<PathFindAbility>(bot); Add<MoveAbility>(bot).moveSpeed = 2;
        // Runs on the inactive object, so what it adds (AllyAbility, PeacefulAbility, Food) is
        // there when Animal.Awake runs.
        setup(bot);
        root.SetActive(true);
        return bot;
    }

    static void Box(string name, Vector3 center, Vector3 size, int layer, bool trigger)
    {
        var box = new GameObject(name) { layer = layer };
        box.transform.position = center;
        var collider = box.AddComponent<BoxCollider>();
        // Solid for the ground; the pond is a trigger, so it does not block movement.
        collider.size = size; collider.isTrigger = trigger;
    }

    static Transform Point(Vector3 position)
    {
        var point = new GameObject("Point").transform;
        point.position = position;
        return point;
    }

    // Age assets keep their settings in private serialized fields; this writes them as the asset loader would.
    static Age MakeAge(string name, float scale, float stats)
    {
        var age = ScriptableObject.CreateInstance<Age>();
        age.name = name;
        // Names must match Age's private fields; a wrong one makes GetField return null and
        // SetValue throw.
        foreach (var (field, value) in new (string, object)[] { ("scale", scale), ("statsMultiplier", stats) })
            typeof(Age).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(age, value);
        return age;
    }

    static CustomizeMaterialAbility.Skin Skin(string name) =>
        new CustomizeMaterialAbility.Skin { materials = new[] { new Material { name = name } } };
}

