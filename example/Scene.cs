// Does what Unity's scene loader would: builds the game's objects as the scene holds them, sets
// their serialized fields (private ones by name), loads the level data and activates it all.
// Art is blank placeholder sprites; the keys in the settings assets are placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BranoRio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene graph in code: every object is made inactive, wired through its fields, and
/// switched on only at the end of Build, so no component wakes before the references it reads are
/// set.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Skin counts size the sprite lists and the shop cells; the shop loops index the price tables
    /// with the same counter, so each table must be at least this long.
    /// </summary>
    const int BallSkins = 6, RingSkins = 5;
    /// <summary>
    /// Gem price per ball skin, read by index as each shop cell's unlockDiamonds; ballPrices[2]
    /// gives the third ball cell a price of 300.
    /// </summary>
    static readonly int[] ballPrices = { 0, 200, 300, 0, 500, 800 };
    static readonly int[] ringPrices = { 0, 150, 250, 0, 400 };
    /// <summary>
    /// The length of this table sets how many power cells the shop gets, and
    /// Constant.powerUnlockTime must hold at least that many entries, since it is read with the
    /// same index.
    /// </summary>
    static readonly int[] powerPrices = { 0, 150, 200, 300 };

    /// <summary>Sets a serialized field by name, as Unity's loader does.</summary>
    public static void Set(object target, string field, object value)
    {
        // Walks from the runtime type up through each base type, because a private field declared
        // on a base class is not returned when it is looked up on a derived type.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                // SetValue throws an ArgumentException when the value does not fit the field's
                // type, so each call must pass exactly what the field holds, such as a Transform
                // rather than its GameObject.
                info.SetValue(target, value);
                return;
            }
        }
        // Reached only when no type in the chain declares the name, so a misspelled field stops
        // the build here instead of leaving a reference unset.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>A new object under the parent; a root stays inactive until the scene is activated.</summary>
    static GameObject Obj(string name, Transform parent, bool active = true, params Type[] types)
    {
        // Objects under a canvas element need a RectTransform, so one is used when the parent has
        // one or the caller asks for it; in this way every descendant of the canvas gets one.
        bool rect = parent is RectTransform || types.Contains(typeof(RectTransform));
        var gameObject = new GameObject(name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
        // Deactivated before parenting and adding components, so no component's Awake runs while
        // the object is half built.
        gameObject.SetActive(false);
        // worldPositionStays false keeps local position, rotation and scale at their defaults
        // instead of compensating for the parent.
        if (parent != null) gameObject.transform.SetParent(parent, false);
        foreach (var type in types.Where(t => t != typeof(RectTransform))) gameObject.AddComponent(type);
        // A root always ends inactive, whatever is asked, and Build switches roots on itself. A
        // child asked to be active is active itself but still sleeps while any ancestor is
        // inactive.
        gameObject.SetActive(active && parent != null);
        return gameObject;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component =>
        Obj(name, parent, active, typeof(T)).GetComponent<T>();

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A collider can be created disabled, as the ball and ring prefabs do, so their copies do not
    /// collide until something enables it.
    /// </summary>
    static BoxCollider2D Box(GameObject gameObject, float width, float height, bool trigger = false, bool enabled = true)
    {
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        box.enabled = enabled;
        return box;
    }

    /// <summary>
    /// Makes count distinct sprites with the index appended to the name: Sprites("ball", 3) yields
    /// ball0, ball1 and ball2.
    /// </summary>
    static List<Sprite> Sprites(string name, int count) =>
        Enumerable.Range(0, count).Select(i => new Sprite(name + i)).ToList();

    /// <summary>Builds the scene and activates it; the first frame then starts the game.</summary>
    public static GameManager Build()
    {
        var services = BuildServices();
        var game = Obj("GameManager", null);
        // GameManager comes first, so its Awake sets the instance that the others read.
        var gameManager = game.AddComponent<GameManager>();
        var gamePlay = game.AddComponent<GamePlayManager>();
        var ui = game.AddComponent<UIManager>();
        var score = game.AddComponent<ScoreManager>();
        var network = game.AddComponent<NetWorkManager>();
        network.adsHandler = game.AddComponent<AdsHandler>();
        network.purchaseHandler = game.AddComponent<PurchaseHandler>();
        gameManager.gamePlayManager = gamePlay;
        gameManager.uiManager = ui;
        gameManager.scoreManager = score;
        gameManager.netWorkManager = network;
        // The level data is read from Levels.json beside the program's binaries, not from the
        // working folder; a missing file throws here, before anything is activated. Its level
        // count later sizes the level grid.
        gameManager.levelCreator = JsonUtility.FromJson<LevelCreator>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Levels.json")));

        var audio = Obj("Audio", game.transform).transform;
        // Each name is both the child object's name and the private UIManager field its
        // AudioSource goes into, so renaming one side breaks the Set call.
        foreach (var name in new[] { "buttonClick", "buttonLocked", "buttonGemCollect", "buttonGiftOpen", "buttonGiftLocked" })
            Set(ui, name, Add<AudioSource>(name, audio));
        foreach (var name in new[] { "sfxGood", "sfxMaster", "sfxBad", "sfxPass", "sfxBlow", "sfxRelease", "sfxLoss", "sfxFreeze", "sfxLetter" })
            Set(gamePlay, name, Add<AudioSource>(name, audio));

        var camera = Obj("Main Camera", null, true, typeof(Camera));
        // The MainCamera tag is what makes Camera.main find this camera, which Host uses to turn
        // world points into screen points.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var world = BuildWorld(gamePlay);
        var prefabs = BuildPrefabs(gamePlay);
        // The canvas gets the prefab root, so the lobby diamond can sit among the dormant prefabs,
        // and the level count, so it can make one grid cell per level.
        var canvas = BuildCanvas(ui, prefabs.transform, gameManager.levelCreator.levelData.Count);
        // Done after BuildCanvas because the background scaler needs the canvas RectTransform,
        // which does not yet exist when BuildWorld runs.
        Set(gamePlay.spriteBG.GetComponent<BGScale>(), "canvasParent", (RectTransform)canvas.transform);
        var frameRate = Obj("TargetFrameRate", null, true, typeof(TargetFrameRate));

        // Activating in this order wakes the services before the managers, and the managers before
        // the world and UI they point to. The prefab root is not in the list, so the prefabs never
        // wake themselves.
        foreach (var root in new[] { services, game, camera, world, canvas, frameRate })
            root.SetActive(true);
        return gameManager;
    }

    static GameObject BuildServices()
    {
        // The provider's private references to each service are set by name, and each service gets
        // a settings asset, all while the root is inactive, so every field is in place before any
        // Awake runs.
        var root = Obj("ServiceProvider", null);
        var provider = root.AddComponent<ServiceProvider>();
        root.AddComponent<InternetChecker>();
        var ads = root.AddComponent<AdsProvider>();
        var analytics = root.AddComponent<AnalyticsProvider>();
        var gameServices = root.AddComponent<GameServicesProvider>();
        // The settings assets are made in memory with CreateInstance rather than loaded, and their
        // private fields are filled by name.
        var adsSettings = ScriptableObject.CreateInstance<AdsSettings>();
        Set(adsSettings, "_androidAppKey", "placeholder-android-app-key");
        var analyticsSettings = ScriptableObject.CreateInstance<AnalyticsSettings>();
        Set(analyticsSettings, "_tenjinApiKey", "placeholder-tenjin-api-key");
        var servicesSettings = ScriptableObject.CreateInstance<GameServicesSettings>();
        Set(servicesSettings, "_authenticateOnStart", true);
        Set(servicesSettings, "_leaderboardIDAndroid", "placeholder-leaderboard-id");
        Set(servicesSettings, "_enableCloudSave", true);
        Set(ads, "_settings", adsSettings);
        Set(analytics, "_settings", analyticsSettings);
        Set(gameServices, "_settings", servicesSettings);
        Set(provider, "_analytics", analytics);
        Set(provider, "_ads", ads);
        Set(provider, "_remoteConfig", root.AddComponent<RemoteConfigProvider>());
        Set(provider, "_gameServices", gameServices);
        Set(provider, "_purchases", root.AddComponent<PurchasesProvider>());
        return root;
    }

    static GameObject BuildWorld(GamePlayManager gamePlay)
    {
        var world = Obj("World", null);
        // BGScale's canvasParent is left empty here; Build fills it once the canvas exists.
        var background = Obj("Background", world.transform, true, typeof(SpriteRenderer), typeof(BGScale));
        gamePlay.spriteBG = background.GetComponent<SpriteRenderer>();
        gamePlay.spritesOfBG = Sprites("background", 4);
        // Level objects and fired balls get their own containers, which Host.Show walks to list
        // rings, stations, pickups and balls.
        gamePlay.levelContainer = Obj("Level", world.transform).transform;
        gamePlay.firedBallsContainer = Obj("FiredBalls", world.transform);
        gamePlay.handObj = Obj("Hand", world.transform, false, typeof(SpriteRenderer));
        gamePlay.handObj.transform.position = new Vector3(0f, -4.5f, 0f);
        // With a thickness of 1, the inner faces of the walls sit at x -2.8 and 2.8 (3.3 minus
        // 0.5) and at y -6.0 and 6.0, which encloses a field 5.6 wide and 12 high.
        foreach (var (name, x, y, w, h) in new[] { ("WallLeft", -3.3f, 0f, 1f, 20f), ("WallRight", 3.3f, 0f, 1f, 20f), ("WallTop", 0f, 6.5f, 10f, 1f), ("WallBottom", 0f, -6.5f, 10f, 1f) })
        {
            var wall = Obj(name, world.transform);
            wall.tag = Constant.tagOfWall;
            wall.transform.position = new Vector3(x, y, 0f);
            Box(wall, w, h);
        }
        var endLine = Obj("EndLine", world.transform);
        endLine.tag = Constant.tagOfEndLine;
        endLine.transform.position = new Vector3(0f, -2.2f, 0f);
        // A trigger rather than a solid box: it is 0.2 high at y -2.2, so it spans y -2.3 to -2.1
        // across the field and reports overlaps without stopping anything.
        Box(endLine, 10f, 0.2f, trigger: true);
        return world;
    }

    static GameObject BuildPrefabs(GamePlayManager gamePlay)
    {
        // Prefabs wait under an inactive parent, so only their copies run.
        var prefabs = Obj("Prefabs", null, false);
        gamePlay.ballSprite = Sprites("ball", BallSkins);
        gamePlay.upperRingsSprites = new RingsSprites();
        gamePlay.lowerRingsSprites = new RingsSprites();
        // Each ring skin gets one entry with five upper and five lower sprites, named
        // ring0-upper-0 to ring0-upper-4 and so on, so the upper and lower lists stay the same
        // length and order.
        for (int skin = 0; skin < RingSkins; skin++)
        {
            gamePlay.upperRingsSprites.spriteLevel.Add(new RingSpriteLevel { sprites = Sprites($"ring{skin}-upper-", 5).ToArray() });
            gamePlay.lowerRingsSprites.spriteLevel.Add(new RingSpriteLevel { sprites = Sprites($"ring{skin}-lower-", 5).ToArray() });
        }
        gamePlay.lostMessages = new List<string> { "so close!", "try again!", "almost there!" };
        gamePlay.colorGoodSizePercentage = new Color(0.3f, 0.9f, 0.3f);
        gamePlay.colorBadSizePercentage = new Color(0.9f, 0.3f, 0.3f);
        gamePlay.colorMaster = new Color(1f, 0.85f, 0.2f);

        // Builds one flying-shape prefab; the four variants differ only in the ShapeType written
        // to the Ball's private shapeType field.
        GameObject Shape(string name, ShapeType type)
        {
            var shape = Obj(name, prefabs.transform, true, typeof(Rigidbody2D), typeof(SpriteRenderer));
            shape.tag = Constant.tagOfBall;
            var body = shape.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            var ball = shape.AddComponent<Ball>();
            Set(ball, "shapeType", type);
            ball.rigidbody2D = body;
            // The 5 by 5 collider starts disabled, so the copies carry it switched off.
            ball.colliderRef = Box(shape, 5f, 5f, enabled: false);
            ball.spriteOfBall = shape.GetComponent<SpriteRenderer>();
            ball.spriteOfBallExtra = Add<SpriteRenderer>("Extra", shape.transform);
            return shape;
        }
        gamePlay.prefabBall = Shape("Ball", ShapeType.BALL);
        gamePlay.prefabEggNormal = Shape("EggNormal", ShapeType.EGG_NORMAL);
        gamePlay.prefabEgg2Color = Shape("Egg2Color", ShapeType.EGG_2_COLOR);
        gamePlay.prefabEgg5Color = Shape("Egg5Color", ShapeType.EGG_5_COLOR);

        var ringObject = Obj("Ring", prefabs.transform);
        ringObject.tag = Constant.tagOfGoal;
        var ring = ringObject.AddComponent<Ring>();
        // The ring's collider is 1 wide and 0.3 high and starts disabled; its upper and lower
        // sprites are separate child objects.
        Set(ring, "colliderObject", Box(ringObject, 1f, 0.3f, enabled: false));
        Set(ring, "spriteUpper", Add<SpriteRenderer>("Upper", ringObject.transform));
        Set(ring, "spriteLower", Add<SpriteRenderer>("Lower", ringObject.transform));
        gamePlay.prefabRing = ringObject;

        var stationObject = Obj("BlowStation", prefabs.transform);
        stationObject.tag = Constant.tagOfBlowStation;
        var station = stationObject.AddComponent<BlowStation>();
        // Unlike the shapes and the ring, the station's 2 by 2 collider is enabled from the start.
        station.myCollder = Box(stationObject, 2f, 2f);
        station.textObj = Label("Hint", stationObject.transform, "hold to blow").gameObject;
        Set(station, "objSmokePool", new List<GameObject>());
        gamePlay.prefabBlowStation = stationObject;

        var freeze = Obj("Freeze", prefabs.transform, true, typeof(SpriteRenderer), typeof(PowerFreeze));
        // A 10 by 10 trigger on an object scaled to zero, so its world size is zero until
        // something scales the copy up.
        Box(freeze, 10f, 10f, trigger: true);
        freeze.transform.localScale = Vector3.zero;
        gamePlay.prefabFreeze = freeze;
        gamePlay.particleBallBlast = Obj("BallBlast", prefabs.transform, true, typeof(ParticleSystem));
        gamePlay.prefabPercentageText = Label("Percentage", prefabs.transform).gameObject;
        return prefabs;
    }

    static GameObject BuildCanvas(UIManager ui, Transform prefabs, int levelCount)
    {
        var canvas = Obj("Canvas", null, true, typeof(RectTransform));
        ((RectTransform)canvas.transform).rect = new Rect(0f, 0f, 1080f, 1920f);
        var c = canvas.transform;

        // Each panel is built inactive by Panel, with its fields filled by the callback, so
        // nothing in a panel runs until the game turns it on.
        ui.panelLobby = Panel<PanelLobby>("PanelLobby", c, lobby =>
        {
            Set(lobby, "txtTotalStar", Label("TotalStar", lobby.transform));
            lobby.txtDiamonds = Label("Diamonds", Obj("DiamondCounter", lobby.transform).transform);
            var timer = Obj("GiftTimer", lobby.transform).transform;
            lobby.txtGiftTime = Label("GiftTime", timer);
            lobby.txtGiftDiamonds = Add<Text>("GiftDiamonds", lobby.transform);
            lobby.txtGiftDiamonds.gameObject.AddComponent<Animation>();
            lobby.giftAnim = Add<Animation>("Gift", lobby.transform);
            lobby.shineAnim = Add<Animation>("Shine", lobby.transform);
            // Parented to the prefab root rather than to the lobby, so this diamond stays dormant
            // like the other prefabs.
            lobby.objDiamond = Obj("Diamond", prefabs, true, typeof(Image));
            lobby.objGiftShine = Obj("GiftShine", lobby.transform);
            lobby.objGiftTop = Obj("GiftTop", lobby.transform);
            lobby.audioOn = new Sprite("audioOn");
            lobby.audioOff = new Sprite("audioOff");
            lobby.audioIcon = Add<Image>("AudioIcon", lobby.transform);
        });

        ui.panelLevels = Panel<PanelLevels>("PanelLevels", c, panel =>
        {
            Set(panel, "txtTotalStar", Label("TotalStar", panel.transform));
            panel.locksObjects = new List<GameObject>();
            panel.textObjects = new List<GameObject>();
            panel.starsObjects = new List<GameObject>();
            // Levels are numbered from 1, so level n's lock, number and stars sit at index n - 1
            // of the three lists, and each list gets levelCount entries.
            for (int level = 1; level <= levelCount; level++)
            {
                var cell = Obj("Level" + level, panel.transform).transform;
                panel.locksObjects.Add(Obj("Lock", cell));
                panel.textObjects.Add(Label("Number", cell, level.ToString()).gameObject);
                var stars = Obj("Stars", cell);
                for (int s = 0; s < 3; s++) Obj("Star" + s, stars.transform);
                panel.starsObjects.Add(stars);
            }
        });

        ui.panelInGame = Panel<PanelInGame>("PanelInGame", c, panel =>
        {
            var master = Obj("Master", panel.transform, true, typeof(Text), typeof(Animation));
            panel.txtMaster = master.GetComponent<Text>();
            Set(panel, "animMaster", master.GetComponent<Animation>());
            panel.txtDiamonds = Label("Diamonds", Obj("DiamondIcon", panel.transform).transform);
            panel.txtGiftDiamonds = Add<Text>("GiftDiamonds", panel.transform);
            panel.txtGiftDiamonds.gameObject.AddComponent<Animation>();
            panel.objUpperBar = Obj("UpperBar", panel.transform);
            panel.txtLevelCurent = Label("LevelCurrent", panel.objUpperBar.transform);
            panel.txtNextLevel = Label("NextLevel", panel.objUpperBar.transform);
            panel.imgFillBar = Add<Image>("FillBar", panel.objUpperBar.transform);
            panel.imgFillFreeze = Add<Image>("FillFreeze", panel.transform);
            panel.transAnimDiamond = Obj("AnimDiamond", panel.transform, false, typeof(Image)).transform;
            panel.transFreeze = Obj("FreezeIcon", panel.transform, false).transform;
            panel.tranFreezeMove = Obj("FreezeMove", panel.transform, false).transform;
            panel.objBackButton = Obj("BackButton", panel.transform);
            panel.tutorialShoot = Label("TutorialShoot", panel.transform, "release to shoot!").gameObject;
            // Label has no active flag, so the hint is created active and switched off right
            // after.
            panel.tutorialShoot.SetActive(false);

            // The first tutorial is a paged guide. Its four buttons are named by dropping the obj
            // prefix from the field name, so objNext becomes Next, and it holds three page labels.
            var guide = Obj("Tutorial1", panel.transform, false);
            var tutorial = guide.AddComponent<UITutorial>();
            foreach (var button in new[] { "objNext", "objPrev", "objSkip", "objReady" })
                Set(tutorial, button, Obj(button.Substring(3), guide.transform));
            Set(tutorial, "guidePages", Enumerable.Range(1, 3).Select(i => Label("Page" + i, guide.transform, "guide page " + i).gameObject).ToList());
            panel.uITutorial = tutorial;
            panel.tutorial1 = guide;
            panel.tutorial2 = Popup("Tutorial2", panel.transform, "eggs take the colour of the first ring they touch");
            panel.tutorial3 = Popup("Tutorial3", panel.transform, "tap a flying ball to drop it");
            panel.tutorial4 = Popup("Tutorial4", panel.transform, "a perfect fit makes you a master");
            panel.tutorial5 = Popup("Tutorial5", panel.transform, "collect the freeze to stop the rings");
            var rateus = Obj("Rateus", panel.transform, false);
            Label("Question", rateus.transform, "do you like the game?");
            ui.uiRateus = rateus.AddComponent<UIRateus>();
        });

        ui.panelWin = Panel<PanelWin>("PanelWin", c, panel =>
        {
            panel.listOfStars = Enumerable.Range(1, 3).Select(i => Obj("Star" + i, panel.transform).transform).ToList();
            panel.starSFX1 = Add<AudioSource>("Star1Sound", panel.transform);
            panel.starSFX2 = Add<AudioSource>("Star2Sound", panel.transform);
            panel.starSFX3 = Add<AudioSource>("Star3Sound", panel.transform);
            Set(panel, "txtLevel", Label("Level", panel.transform));
            Set(panel, "imgBG", Add<Image>("Background", panel.transform));
            Set(panel, "txtEarnDiamonds", Label("EarnDiamonds", panel.transform));
            // The label's GameObject is passed here because this field holds an object, not a
            // Text.
            Set(panel, "objWhatsHappen", Label("WhatsHappen", panel.transform, "what happens next?").gameObject);
        });

        ui.panelLost = Panel<PanelLost>("PanelLost", c, panel =>
        {
            foreach (var button in new[] { "objSkip", "objSlowDown", "objPowerup", "objFastBlow" })
                Set(panel, button, Obj(button.Substring(3), panel.transform).transform);
            Set(panel, "txtLevel", Label("Level", panel.transform));
            Set(panel, "imgBG", Add<Image>("Background", panel.transform));
            Set(panel, "txtMessage", Label("Message", panel.transform));
        });

        ui.panelOneMoreChance = Panel<PanelOneMoreChance>("PanelOneMoreChance", c, panel =>
        {
            panel.imageBG = Add<Image>("Background", panel.transform);
            panel.imgTimer = Add<Image>("TimerFill", panel.transform);
            panel.txtLevel = Label("Level", panel.transform);
            panel.txtTimer = Label("Timer", panel.transform);
            panel.transformNoThanks = Obj("NoThanks", panel.transform).transform;
        });

        ui.panelShop = Panel<PanelShop>("PanelShop", c, panel =>
        {
            panel.txtDiamoonds = Label("Diamonds", panel.transform);
            // The tabs are listed as Balls, Rings, Powers, and the loops below put their cells
            // under tabs 0, 1 and 2 in that order.
            var tabs = new[] { "Balls", "Rings", "Powers" }.Select(name => Obj(name, panel.transform)).ToList();
            Set(panel, "shopScrollview", tabs);
            // Ball i costs ballPrices[i], so Ball4 costs 500 gems.
            for (int i = 0; i < BallSkins; i++) Cell<CellBall>("Ball" + i, tabs[0].transform, "ballIndex", i, ballPrices[i]);
            for (int i = 0; i < RingSkins; i++) Cell<CellRing>("Ring" + i, tabs[1].transform, "ringIndex", i, ringPrices[i]);
            for (int i = 0; i < powerPrices.Length; i++)
            {
                // Power cells are wired through public fields rather than through Cell, and every
                // one of them can be unlocked with ads.
                var cell = Obj("Power" + i, tabs[2].transform).AddComponent<CellPower>();
                cell.powerIndex = i;
                cell.unlockTime = Constant.powerUnlockTime[i];
                cell.unlockDiamonds = powerPrices[i];
                cell.unlockAds = true;
                cell.objActive = Obj("Active", cell.transform);
                cell.objDeactive = Obj("Deactive", cell.transform);
                cell.objNonTimer = Obj("NonTimer", cell.transform);
                cell.txtTimeClock = Label("TimeClock", cell.transform);
            }
        });

        ui.panelDailyPrize = Panel<PanelDailyPrize>("PanelDailyPrize", c, panel =>
        {
            panel.imageBG = Add<Image>("Background", panel.transform);
            panel.objsHidden = new[] { "day 1", "day 2: ring 1", "day 3: ball 1", "day 4: 1000 gems" }
                .Select((prize, i) => Label("Day" + (i + 1), panel.transform, prize).transform).ToList();
        });
        return canvas;
    }

    static T Panel<T>(string name, Transform canvas, Action<T> build) where T : Component
    {
        // The panel object starts inactive, so the component added to it and filled by build
        // sleeps until the game activates the panel.
        var panel = Obj(name, canvas, false);
        var component = panel.AddComponent<T>();
        build(component);
        return component;
    }

    static GameObject Popup(string name, Transform parent, string text)
    {
        var popup = Obj(name, parent, false);
        Label("Text", popup.transform, text);
        return popup;
    }

    static void Cell<T>(string name, Transform tab, string indexField, int index, int price) where T : Component
    {
        var cell = Obj(name, tab).AddComponent<T>();
        Set(cell, indexField, index);
        Set(cell, "unlockDiamonds", price);
        // Only index 0 gets no ads unlock. Cell<CellRing>("Ring2", tab, "ringIndex", 2, 250) gives
        // a ring cell that costs 250 gems, with unlockAds true.
        Set(cell, "unlockAds", index != 0);
        Set(cell, "holderActive", Obj("ActiveMarker", cell.transform));
        var unlocked = Obj("Unlocked", cell.transform);
        Set(cell, "objUnlock", unlocked);
        // The status label is a child of Unlocked, so it is shown only while that object is
        // active.
        Set(cell, "txtStatus", Label("Status", unlocked.transform));
        Set(cell, "objLock", Obj("Locked", cell.transform));
    }
}
