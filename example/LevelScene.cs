// The two level scenes, built in code as the engine would load them; the first holds the tutorial.
// The player starts at the origin looking along +z: the wall's face is 3.5 m ahead with a rock
// floor before it and the stone to its left, the crossed planks lie front-left and a stick
// front-right, the suitcase 1.6 m to the right, the goal beyond it and the hazard 5.5 m to the left.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Builds one level scene in a single pass of Build. Both level registrations call it, and the
/// tutorial flag picks between them.
/// </summary>
public static class LevelScene
{
    static readonly string[] Sounds = { "Ambient", "CannotJumpWithPackage", "ErrorSound", "GrabObject", "PauseGame", "ResumeGame",
        "SpawnPlank", "SpawnStick", "Victory", "ButtonClick", "StartClick", "BackgroundTrack" };
    /// <summary>
    /// Each name becomes a randomized sound holding two blank 0.5 s clips, named with the suffixes
    /// _1 and _2.
    /// </summary>
    static readonly string[] RandomSounds = { "DarcekDrop", "DarcekPickup", "Footstep_Default", "Footstep_Grabbable", "Footstep_Wall",
        "Jump", "Landing", "NailHit", "WoodImpactHard", "WoodImpactMedium", "WoodImpactSoft", "StickImpact", "StoneImpact" };
    static readonly string[] HintTexts = { "LMB: grab", "Throw the stick end-first at the wall", "Store it in the inventory",
        "RMB + mouse: rotate, wheel: distance, R: straighten", "LMB: pick up the suitcase", "Put the suitcase down first",
        "You cannot walk yet", "You cannot jump with the suitcase", "A nail needs two touching pieces" };

    public static void Build(bool tutorial)
    {
        string scene = tutorial ? "Level1" : "Level2";
        int ground = Mask("Default", "Grabbable", "Wall", "Kamen");
        Block("Rock", new Vector3(0f, -0.05f, 2.75f), new Vector3(6f, 0.1f, 1.5f), "Wall"); // before Ground: footsteps take the first found
        // Centre y -0.5 with height 1 puts the top face at y 0. The Rock spans y -0.1 to 0, so
        // both floors are flush.
        Block("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f), "Default");
        // Spans x -2.5 to 6, y 0 to 5 and z 3.5 to 4.5. Its near face at z 3.5 is exactly where
        // the Rock's z range of 2.0 to 3.5 ends.
        Block("Wall", new Vector3(1.75f, 2.5f, 4f), new Vector3(8.5f, 5f, 1f), "Wall");
        // Spans x -5.5 to -2.5, so it touches the wall's left edge. Its own layer Kamen is in the
        // ground mask and in the wall-sliding collision mask, but not in the wall mask.
        Block("Stone", new Vector3(-4f, 1f, 4f), new Vector3(3f, 2f, 1f), "Kamen");

        // Order matters here: Inventory receives these as prefabsToSpawn at index 0 (stick) and 1
        // (plank), and TutorialScene instantiates prefabs[0] and prefabs[1] by the same positions.
        var stickPrefab = Host.MakePrefab(Piece("Stick", "Stick", Vector3.zero, Quaternion.identity));
        var plankPrefab = Host.MakePrefab(Piece("Plank", "Plank", Vector3.zero, Quaternion.identity));
        var nail = Obj("Nail");
        nail.Add<MeshRenderer>(r => r.sharedMaterial = Mat("Metal"));
        Host.MakePrefab(nail);
        // The planks are 0.1 m thick. Plank1 spans y 0 to 0.1 and Plank2 spans y 0.1 to 0.2, so
        // the second lies crossed on top of the first at right angles.
        Piece("Plank1", "Plank", new Vector3(-2f, 0.05f, 2f), Quaternion.Euler(0f, 45f, 0f));
        Piece("Plank2", "Plank", new Vector3(-2f, 0.15f, 2f), Quaternion.Euler(0f, -45f, 0f));
        // An empty marker holding the pose Stick1 starts in and is reset to. The x rotation of 90
        // degrees lays the stick's 1.5 m up axis flat, and y 0.075 is half its 0.15 m thickness,
        // so it rests on the floor.
        var stickHome = Obj("StickReset", null, new Vector3(1.5f, 0.075f, 1.5f));
        stickHome.transform.rotation = Quaternion.Euler(90f, 45f, 0f);
        Piece("Stick1", "Stick", stickHome.transform.position, stickHome.transform.rotation)
            .Add<ResetPositionHandler>(r => { r.resetTarget = stickHome.transform; r.resetDelay = 1f; });

        // The player on the Ignore Raycast layer, so its own capsule never counts as ground.
        var player = Obj("Player", null, new Vector3(0f, 1f, 0f));
        // The tag is how other code can find the player by tag; the Ignore Raycast layer keeps its
        // capsule out of ground checks.
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Ignore Raycast");
        var body = player.Add<Rigidbody>();
        var capsule = player.Add<CapsuleCollider>();
        // The camera sits 0.6 above the player's centre at y 1, putting the eye 1.6 m up. The hold
        // point and both piece spots are its children, so they follow the view.
        var eye = Obj("Main Camera", player, new Vector3(0f, 0.6f, 0f));
        eye.tag = "MainCamera";
        var camera = eye.Add<Camera>();
        var hold = Obj("HoldPoint", eye, new Vector3(0f, 0f, 2f));
        var stickSpot = Obj("StickPosition", eye, new Vector3(0.4f, -0.3f, 1.2f));
        stickSpot.transform.localRotation = Quaternion.Euler(90f, 0f, 0f); // the stick's up axis points ahead
        var plankSpot = Obj("PlankPosition", eye, new Vector3(0f, -0.3f, 1.5f));
        var view = Ui("PlayerUI", player);
        view.Add<Canvas>();
        Ui("Crosshair", view).Add<Image>();
        var barBack = Ui("SprintBar", view, -400f);
        barBack.Add<CanvasGroup>();
        var barFill = Ui("SprintBarFill", barBack).Add<Image>();
        var slots = new Image[3];
        // Three slots at y -450. The expression 100 * (i - 1) places them at x -100, 0 and 100.
        for (int i = 0; i < 3; i++) slots[i] = Ui("Slot" + (i + 1), view, -450f, 100f * (i - 1)).Add<Image>();

        // Each setup lambda runs right after its component is added, so every field here is
        // assigned before the next component is added.
        player.Add<FirstPersonController>(f =>
        {
            f.playerCamera = camera; f.GroundMask = ground; f.wallLayer = Mask("Wall"); f.grabbableLayer = Mask("Grabbable");
            f.sprintBarBG = barBack.Add<Image>(); f.sprintBar = barFill; f.flyModeUItoDisable = view;
        });
        var grabber = player.Add<ObjectGrabber>(g =>
        {
            g.holdPointDistance = hold.transform; g.grabbableLayer = Mask("Grabbable"); g.wallLayer = Mask("Wall"); g.kuferLayer = Mask("Default");
            g.playerCollider = capsule; g.Cheating = true; g.hasRope = true;
            g.defaultStickPositionEmpty = stickSpot; g.defaultPlankPositionEmpty = plankSpot;
            // Ghosts get no collider, only the renderer from Ghost, so they cannot collide with
            // the pieces they preview.
            g.ghostPrefabStick = Host.MakePrefab(Ghost("StickGhost", "Stick", ground));
            g.ghostPrefabPlank = Host.MakePrefab(Ghost("PlankGhost", "Plank", ground));
            // Zero static and dynamic friction.
            g.slipperyMaterial = new PhysicsMaterial("Slippery") { dynamicFriction = 0f, staticFriction = 0f };
            g.highlightMaterial = Mat("Highlight");
        });
        player.Add<Inventory>(i =>
        {
            i.prefabsToSpawn = new[] { stickPrefab, plankPrefab }; i.inventorySlots = slots;
            // The sprites are created only with names here.
            i.stickSprite = new Sprite { name = "StickIcon" }; i.plankSprite = new Sprite { name = "PlankIcon" }; i.emptySprite = new Sprite { name = "Empty" };
        });
        // Checks a 0.55 m radius against the wall and stone layers, with grabbable pieces given as
        // a separate mask.
        player.Add<WallSlidingScript>(w => { w.rb = body; w.grabbableMask = Mask("Grabbable"); w.collisionMask = Mask("Wall", "Kamen"); w.checkRadius = 0.55f; });
        var shortcuts = player.Add<VariousShortcuts>();

        // y 0.25 is half the 0.5 m collider height, so the suitcase rests on the floor at x 1.6.
        // The tag "Kufer" is the only thing that marks it.
        var suitcase = Obj("Suitcase", null, new Vector3(1.6f, 0.25f, 0f));
        suitcase.tag = "Kufer";
        suitcase.Add<Rigidbody>(r => r.mass = 2f);
        suitcase.Add<BoxCollider>(c => c.size = new Vector3(0.3f, 0.5f, 0.6f));
        suitcase.Add<SuitcasePickup>();
        var goal = Block("Goal", new Vector3(5f, -0.05f, 0f), new Vector3(3f, 0.1f, 3f), "Default").Add<Delivered>();
        // At the player's start point, passed as a GameObject, not a name string, to the hazard's
        // respawnPointName.
        var respawn = Obj("RespawnPoint", null, new Vector3(0f, 1f, 0f));
        // Spans x -6.5 to -5.5 and y 0 to 2.
        Block("Hazard", new Vector3(-6f, 1f, 0f), new Vector3(1f, 2f, 4f), "Default").Add<RestartOnCollision>(r => r.respawnPointName = respawn);

        var hud = Ui("HUD", null);
        hud.Add<Canvas>();
        var hints = new List<HintManager.HintUI>();
        foreach (HintManager.HintType type in Enum.GetValues(typeof(HintManager.HintType)))
        {
            var hint = Text(type + "Hint", hud, HintTexts[(int)type], -300f).gameObject;
            hint.SetActive(false);
            hints.Add(new HintManager.HintUI { hintType = type, hintObject = hint });
        }
        // The currency, speed and budget panels all sit at y 450, one over another.
        var currency = Ui("CurrencyUI", hud, 450f);
        currency.Add<UIGameManagerConnector>(c => { c.isCurrencyUI = true; c.isMainUI = true; c.moneyText = Text("MoneyText", currency, "0$"); });
        var speed = Ui("SpeedUI", hud, 450f);
        speed.Add<UIGameManagerConnector>(c => { c.isSpeedUI = true; c.timerText = Text("TimerText", speed); });
        var budget = Ui("BudgetUI", hud, 450f);
        budget.Add<UIGameManagerConnector>(c =>
        {
            c.isBudgetUI = true; c.budgetText = Text("BudgetText", budget);
            c.budgetWarningText = Text("BudgetWarning", budget, "Over budget!", -40f);
            // The warning is created hidden.
            c.budgetWarningText.gameObject.SetActive(false);
        });
        var stats = Ui("Stats", hud, 300f, 700f);
        // Each stat sits 30 lower per enum value; value 2, for example, lands at y -60. The
        // foreach variable is fresh on each pass, and the setup runs immediately, so each
        // StatDisplay keeps its own type.
        foreach (StatDisplay.StatType type in Enum.GetValues(typeof(StatDisplay.StatType)))
            Ui(type + "Stat", stats, -30f * (int)type).Add<StatDisplay>(s => { s.statToDisplay = type; s.textField = s.gameObject.Add<TMPro.TextMeshProUGUI>(); });
        var anxietyBar = Slider("AnxietyBar", hud, 500f, 0f, 100f);

        var pause = Ui("PauseMenu", hud);
        // Buttons step down by 100 from y 100 to y -200.
        Button("Resume", pause, 100f, shortcuts.ForceResume, "Resume");
        Button("Restart", pause, 0f, () => shortcuts.LoadScene(scene), "Restart");
        Button("Menu", pause, -100f, () => shortcuts.LoadScene("MainMenu"), "Main menu");
        Button("Exit", pause, -200f, shortcuts.ExitGame, "Exit");
        // Hidden only after its buttons exist; the Esc and F1 events below show and hide it alike.
        pause.SetActive(false);
        // The AudioManager is created at the scene root.
        shortcuts.audioManager = Audio(null, Sounds, RandomSounds, "BackgroundTrack");
        shortcuts.OnPauseByEsc.AddListener(() => pause.SetActive(true));
        shortcuts.OnUnpauseByEsc.AddListener(() => pause.SetActive(false));
        shortcuts.OnPauseByF1.AddListener(() => pause.SetActive(true));
        shortcuts.OnUnpauseByF1.AddListener(() => pause.SetActive(false));

        var victory = Ui("Victory", hud);
        Text("VictoryText", victory, "Delivered!", 100f);
        // Created without an action. The listener is added once UI_controls exists on the button's
        // own object.
        var next = Button("NextLevel", victory, 0f, null, "Next level");
        next.onClick.AddListener(next.gameObject.Add<UI_controls>().NextScene);
        victory.SetActive(false);
        goal.onCollisionEnterEvent.AddListener(() => victory.SetActive(true));
        var gameOver = Text("AnxietyGameOver", hud, "Too long away from the suitcase!", 100f).gameObject;
        gameOver.SetActive(false);

        Obj("EventSystem").Add<EventSystem>();
        // Budgets are keyed by scene name: 30 for Level1 and 50 for Level2.
        Obj("GameManager").Add<GameManager>(g => g.levelBudgets = new[]
        {
            new GameManager.LevelBudget { levelName = "Level1", budget = 30 },
            new GameManager.LevelBudget { levelName = "Level2", budget = 50 },
        });
        Obj("HintManager").Add<HintManager>(h => h.hints = hints);
        Obj("GameSettingsManager").Add<GameSettingsManager>();
        var connect = Obj("ConnectPhysicObjects").Add<ConnectPhysicObjects>(c => { c.playerCamera = camera; c.nailPrefab = nail; });
        Obj("ScoreManager").Add<ScoreManager>(s => { s.objectGrabber = grabber; s.connectPhysicObjects = connect; });
        var anxiety = Obj("AnxietyManager");
        anxiety.Add<AnxietyManager>(a =>
        {
            // The AudioSource is added to the manager's own object.
            a.player = player.transform; a.kufer = suitcase.transform; a.mainCamera = camera; a.audioSource = anxiety.Add<AudioSource>();
            a.lowAnxietySounds = new[] { Clip("AnxietyLow1"), Clip("AnxietyLow2") };
            a.mediumAnxietySounds = new[] { Clip("AnxietyMedium1"), Clip("AnxietyMedium2") };
            a.highAnxietySounds = new[] { Clip("AnxietyHigh1"), Clip("AnxietyHigh2") };
            a.anxietyReliefSound = Clip("AnxietyRelief"); a.anxietyBarFill = anxietyBar;
            a.onMaxAnxietyReached.AddListener(() => gameOver.SetActive(true));
        });

        // Runs last because TutorialScene reads the player's Inventory and ObjectGrabber with
        // GetComponent, which must already exist.
        if (tutorial) TutorialScene.Build(player, hud);
    }

    /// <summary>
    /// LayerMask.GetMask combines one bit per named layer into one mask.
    /// </summary>
    static int Mask(params string[] layers) => LayerMask.GetMask(layers);

    /// <summary>
    /// Each call makes a new Standard-shader material, so two calls with the same name never share
    /// one.
    /// </summary>
    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>A static box collider on a layer.</summary>
    static GameObject Block(string name, Vector3 center, Vector3 size, string layer)
    {
        // No Rigidbody is added, so the box stays static at its centre.
        var go = Obj(name, null, center);
        go.layer = LayerMask.NameToLayer(layer);
        go.Add<BoxCollider>(c => c.size = size);
        return go;
    }

    /// <summary>A grabbable piece: a 1.5 m stick along its up axis, or a 2 m plank along its right axis.</summary>
    static GameObject Piece(string name, string tag, Vector3 position, Quaternion rotation)
    {
        // Only the tag "Stick" selects the stick shape; any other tag gets the plank size.
        bool stick = tag == "Stick";
        var go = Obj(name, null, position);
        go.transform.rotation = rotation;
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("Grabbable");
        go.Add<Rigidbody>();
        // A stick is 0.15 x 1.5 x 0.15 along its up axis, and a plank is 2 x 0.1 x 0.3 along its
        // right axis.
        go.Add<BoxCollider>(c => c.size = stick ? new Vector3(0.15f, 1.5f, 0.15f) : new Vector3(2f, 0.1f, 0.3f));
        go.Add<MeshRenderer>(r => r.sharedMaterial = Mat("Wood"));
        go.Add<WoodObjectCollision>();
        if (stick)
            go.Add<StickMechanics>(s =>
            {
                // The end points sit at ±0.75, half the 1.5 m length, so they mark the stick's two
                // ends.
                s.startPoint = Obj("StartPoint", go, new Vector3(0f, -0.75f, 0f)).transform;
                s.endPoint = Obj("EndPoint", go, new Vector3(0f, 0.75f, 0f)).transform;
                s.StickDepth = 0.3f;
            });
        return go;
    }

    /// <summary>A spawn ghost: its renderer shows while the spot is blocked.</summary>
    static GameObject Ghost(string name, string tag, int blocking)
    {
        var go = Obj(name);
        go.tag = tag;
        // The renderer is created inside the setup and assigned as ghostRenderer; blocking becomes
        // the placement mask.
        go.Add<GhostPlacer>(g => { g.placementLayerMask = blocking; g.ghostRenderer = go.Add<MeshRenderer>(r => r.sharedMaterial = Mat("GhostBlocked")); });
        return go;
    }
}
