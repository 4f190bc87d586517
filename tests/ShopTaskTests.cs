/*
 * Checks missions and their tasks, shop cards with their mannequin previews, the tab grid scaler,
 * abilities bought by type name, and the cross-promotion loader. Tasks are shown in text fields of
 * a UIController, and finishing a task adds 100 to the "coins" value in PlayerPrefs. Shop cards
 * are built inactive and switched on only after their fields are set, because switching one on is
 * what builds its mannequin preview. The cross-promotion tests use a local HTTP server that is
 * started once for the class. They poll the loader until an entry's MD5 id appears among the ready
 * items.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class ShopTaskTests : GameTest
{
    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static Text NewText(string name, Transform parent = null) => Child(name, parent).AddComponent<Text>();

    /// <summary>
    /// Mission writes the task name and the progress count into these two texts.
    /// </summary>
    static UIController Hud()
    {
        var ui = new GameObject("UI").AddComponent<UIController>();
        (ui.taskText, ui.progressText) = (NewText("Task"), NewText("Progress"));
        return ui;
    }

    [Fact]
    public void MissionShowsProgressRewardsAndMovesToTheNextTask()
    {
        var ui = Hud();
        var eat = new Task(TaskType.Eat, 2, 1);
        int completed = 0;
        eat.onComplete = new UnityEvent();
        eat.onComplete.AddListener(() => completed++);
        // A kill counted while the eat task is current is ignored, so progress stays at 0/2 until
        // an eat is counted.
        var kill = new Task(TaskType.KillPredator, 2); // Random.Range(1, 2) is always 1
        new GameObject("Mission").AddComponent<Mission>().tasks = new List<Task> { eat, kill };
        StandIn.Step();
        Assert.Equal(("Eat 2 times", "0/2"), (ui.taskText.text, ui.progressText.text));

        Mission.Progress(TaskType.KillPredator);
        Mission.Progress(TaskType.Eat);
        Assert.Equal(("1/2", 0), (ui.progressText.text, PlayerPrefs.GetInt("coins")));

        // The second eat completes the task. It adds 100 coins, fires onComplete once, and moves
        // the mission on to the kill task.
        Mission.Progress(TaskType.Eat);
        Assert.Equal((100, 1), (PlayerPrefs.GetInt("coins"), completed));
        Assert.Equal(("Kill 1 predators", "0/1"), (ui.taskText.text, ui.progressText.text));

        // Finishing the kill task adds another 100, for 200 in total.
        Mission.Progress(TaskType.KillPredator);
        Assert.Equal(("1/1", 200), (ui.progressText.text, PlayerPrefs.GetInt("coins")));
    }

    [Fact]
    public void AZeroTaskTargetIsRaisedOnActivate()
    {
        var ui = Hud();
        // A target of 0 is raised to 1 when the task is activated. This gives a task that can
        // still be completed, and no coins are paid for it.
        var empty = new Task(TaskType.Eat, 3, 0).Activate();
        Assert.Equal((1, "0/1", 0), (empty.neededProgress, ui.progressText.text, PlayerPrefs.GetInt("coins")));
    }

    // The mannequin prefab with an animator, held by GamePrefabs.
    static Mannequin MannequinPrefab(System.Action<Transform> extra = null)
    {
        var root = Child("Mannequin", PrefabHolder());
        Child("Model", root.transform).AddComponent<Animator>();
        extra?.Invoke(root.transform);
        var prefab = root.AddComponent<Mannequin>();
        // Cards read the prefab through GamePrefabs, so it must be registered before a card is
        // switched on.
        new GameObject("GamePrefabs").AddComponent<GamePrefabs>().mannequin = prefab;
        return prefab;
    }

    // A card asleep, with its preview camera and image.
    static T Card<T>() where T : ShopItem
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var card = go.AddComponent<T>();
        card.camera = go.AddComponent<Camera>();
        card.skinImage = go.AddComponent<RawImage>();
        card.mannequinTarget = new GameObject("Stage").transform;
        return card;
    }

    [Fact]
    public void SkinCardPreviewsAMannequinAndShowsTheSkin()
    {
        var prefab = MannequinPrefab();
        var card = Card<SkinShopItem>();
        (card.setAnimationBool, card.animationBoolToSet) = (true, "Run");
        (card.setAnimationTrigger, card.animationTriggerToSet) = (true, "Jump");
        var t = card.transform;
        (card.priceText, card.stateText) = (NewText("Price", t), NewText("State", t));
        (card.skinName, card.descriptionText) = (NewText("Name", t), NewText("Description", t));
        card.index = 1;
        // Switching the card on makes it clone the prefab under the stage and render it to a new
        // RenderTexture. That texture is shared by the card's image, its camera and the mannequin.
        card.gameObject.SetActive(true);

        var mannequin = card.mannequin;
        Assert.True(mannequin && mannequin != prefab);
        Assert.Same(card.mannequinTarget, mannequin.transform.parent);
        var texture = Assert.IsType<RenderTexture>(card.skinImage.texture);
        Assert.Same(mannequin.texture, texture);
        Assert.Same(texture, card.camera.targetTexture);
        var animator = Assert.Single(mannequin.animators);
        Assert.True(animator.GetBool("Run") && animator.GetBool("Jump"));
        // Unscaled time keeps the preview animating even while the game's time scale is changed.
        Assert.Equal(AnimatorUpdateMode.UnscaledTime, animator.updateMode);

        var skin = new Skin { name = "Snow", price = 250, description = "White fur" };
        card.Skin = skin;
        Assert.Equal(("250", "Snow", "White fur"), (card.priceText.text, card.skinName.text, card.descriptionText.text));
        // For a skin that is not owned, the price is shown and the state is hidden.
        Assert.Equal((true, false), (card.priceText.gameObject.activeSelf, card.stateText.gameObject.activeSelf));

        card.index = 0; // the first skin is always owned
        card.Skin = skin;
        Assert.Equal((false, true), (card.priceText.gameObject.activeSelf, card.stateText.gameObject.activeSelf));
    }

    [Fact]
    public void AgesShopShowsEachCardsAgeOnItsMannequin()
    {
        var young = NewAge(0.5f); young.name = "Young";
        var adult = NewAge(1.5f); adult.name = "Adult";
        MannequinPrefab(root => Child("Age", root).AddComponent<AgeAbility>().ages = new List<Age> { young, adult });
        var card = Card<AgesShopItem>();
        card.ageName = NewText("Age name", card.transform);
        card.gameObject.SetActive(true);
        var shop = new GameObject("AgesShop").AddComponent<AgesShop>();
        shop.items = new() { card };
        // The shop's one entry sets the card to the adult age, and the mannequin takes its 1.5
        // scale from that age.
        shop.ages = new() { new AgesShop.AgeItem { age = adult } };
        StandIn.Step();

        Assert.Equal(("Adult", 1.5f), (card.ageName.text, card.mannequin.transform.localScale.x));
        Assert.Same(adult, card.ageAbility.currentAge);
    }

    [Fact]
    public void GridLayoutScalerFitsTheShownTabsIntoItsWidth()
    {
        new GameObject("Shop").AddComponent<ShopController>().tabs = new List<ShopController.ShopTab>
            { new() { show = true }, new() { show = false }, new() { show = true }, new() { show = true } };
        var go = new GameObject("Tabs", typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(160, 50);
        var grid = go.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(100, 40);
        grid.spacing = new Vector2(10, 4);
        // 320 needed for a width of 160 gives a factor of 0.5. It halves the cell width and the
        // horizontal spacing, leaving the heights unchanged.
        go.AddComponent<GridLayoutScaler>();
        // 3 shown tabs need 3 * 110 - 10 = 320, twice the width.
        Assert.Equal((50f, 40f, 5f, 4f), (grid.cellSize.x, grid.cellSize.y, grid.spacing.x, grid.spacing.y));
    }

    [Fact]
    public void BuyableAbilityFindsThePlayersAbilityByTypeName()
    {
        var player = NewAnimal<Player>("Player");
        Add<Health>(player);
        var satiety = Add<Satiety>(player);
        Wake(player);
        var go = new GameObject("Buy");
        // The object stays off until the type name is set, because the ability is looked up by
        // that name when the object is switched on.
        go.SetActive(false);
        var buy = go.AddComponent<BuyableAbility>();
        buy.abilityTypeName = "Satiety";
        go.SetActive(true);
        Assert.Same(satiety, buy.ability);
    }

    // A local store: paths with "missing" answer 404, "*.png" a 64x32 PNG header.
    static readonly string Site = StartSite();

    static string StartSite()
    {
        // Binding to port 0 lets the system pick a free port. The listener is stopped at once so
        // that HttpListener can take that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        byte[] png = { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 };
        // The background thread serves one request at a time, forever. A path containing "missing"
        // gets a 404, a ".png" path gets the whole array, and any other path gets a three-byte
        // slice of it.
        new Thread(() =>
        {
            while (true)
            {
                var c = http.GetContext();
                var path = c.Request.Url.AbsolutePath;
                c.Response.StatusCode = path.Contains("missing") ? 404 : 200;
                c.Response.OutputStream.Write(path.EndsWith(".png") ? png : png[1..4]);
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return $"http://127.0.0.1:{port}/";
    }

    static void RunUntilReady(string id)
    {
        // The loop runs up to 500 steps with a 5 ms sleep after each, about 2.5 s of wall time for
        // the network requests to finish. It returns early once id is ready.
        for (int i = 0; i < 500 && !CrosspromoLoader.ItemsID.Contains(id); i++, Thread.Sleep(5))
            StandIn.Step();
    }

    [Fact]
    public void CrosspromoListsCheckedItemsWithTheirIconAndLink()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CrosspromoLoader.MD5Hash("abc"));
        // The slashes are escaped as in JSON text, and GetUrl must return them unescaped.
        var link = Site.Replace("/", "\\/") + "store\\/fox";
        var entry = $"{{\"url\":\"{link}\",\"icon\":\"{Site}icons/fox%2Epng\"}}";
        // The id is the MD5 of the entry's raw JSON text, so it has to be hashed with exactly the
        // text that is passed to the loader.
        var id = CrosspromoLoader.MD5Hash(entry);
        CrosspromoLoader.LoadCrosspromo($"{{\"fox\": {entry}}}");
        RunUntilReady(id);

        Assert.Contains(id, CrosspromoLoader.ItemsID);
        Assert.Equal(Site + "store/fox", CrosspromoLoader.GetUrl(id));
        var sprite = CrosspromoLoader.GetSprite(id);
        // The sprite covers the whole texture and takes the entry's id as its name.
        Assert.Equal((64, 32, 64f, id), (sprite.texture.width, sprite.texture.height, sprite.rect.width, sprite.name));
    }

    [Fact]
    public void CrosspromoLeavesAFailedStoreLinkUnready()
    {
        var bad = $"{{\"url\":\"{Site}missing/wolf\",\"icon\":\"{Site}wolf.png\"}}";
        var good = $"{{\"url\":\"{Site}store/bear\",\"icon\":\"{Site}bear.png\"}}";
        CrosspromoLoader.LoadCrosspromo($"[{bad},{good}]");
        // Entries are checked in order, so the bad one is done once the good one is ready.
        RunUntilReady(CrosspromoLoader.MD5Hash(good));

        var id = CrosspromoLoader.MD5Hash(bad);
        // A link that answers 404 is still recorded under its id, but it never becomes ready and
        // gets no sprite.
        Assert.Equal(Site + "missing/wolf", CrosspromoLoader.GetUrl(id));
        Assert.DoesNotContain(id, CrosspromoLoader.ItemsID);
        Assert.Null(CrosspromoLoader.GetSprite(id));
    }

    [Fact]
    public void CrosspromoLoadsNothingFromAnEmptyJsonOrAnEntryWithoutIcon()
    {
        int ready = CrosspromoLoader.ItemsID.Count;
        CrosspromoLoader.LoadCrosspromo("");
        // Empty JSON creates no loader object at all.
        Assert.Null(Object.FindObjectOfType<CrosspromoLoader>());
        var noIcon = $"{{\"url\":\"{Site}store/hare\"}}";
        CrosspromoLoader.LoadCrosspromo($"[{noIcon}]");
        StandIn.Run(0.2f);
        // An entry without an icon is dropped entirely. It gets no URL, and the count of ready
        // items does not change.
        Assert.Null(CrosspromoLoader.GetUrl(CrosspromoLoader.MD5Hash(noIcon)));
        Assert.Equal(ready, CrosspromoLoader.ItemsID.Count);
    }
}
