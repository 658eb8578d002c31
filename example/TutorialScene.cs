// The first level's own content: the tutorial with its steps, triggers and UI, and the small
// set pieces. LevelScene.Build calls it for the first level. From the player's start: the sign hangs
// high on the wall ahead, the plank zone lies 1.5 m ahead, the tab trigger 2 m behind, the ghost
// spot just behind on the left, the sleeping crate back-left and the two tutorial pieces 4 m behind.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static SceneKit;

public static class TutorialScene
{
    public static void Build(GameObject player, GameObject hud)
    {
        // The tips the steps show, hide and destroy, and the stored-pieces counter they toggle.
        var tipsRoot = Ui("TutorialUI", hud);
        var ui = tipsRoot.Add<UITutorialManager>();
        var tips = new[]
        {
            Tip("WelcomeTip", tipsRoot, "Welcome! Look around with the mouse and find the sign."),
            Tip("GrabTip", tipsRoot, "Click a piece to grab it."),
            Tip("StickTip", tipsRoot, "Throw a stick end-first into the wall."),
            Tip("PlankTip", tipsRoot, "Lay a plank into the marked zone."),
            Tip("NailTip", tipsRoot, "Look at two touching pieces and press E to nail them."),
        };
        ui.uiElements = tips;
        var counter = Ui("StoreCounter", tipsRoot, -40f);
        ui.uiIndependent = new[] { counter };
        var counterText = Text("StoreCounterText", counter, "0/2");
        counter.SetActive(false);

        // Two loose pieces behind the player, to store in the inventory; ObjectActivityCounter counts them.
        var prefabs = player.GetComponent<Inventory>().prefabsToSpawn;
        var stick = Piece(prefabs[0], "TutorialStick", new Vector3(1.5f, 0.075f, -4f), Quaternion.Euler(90f, 0f, 0f));
        var plank = Piece(prefabs[1], "TutorialPlank", new Vector3(-1.5f, 0.05f, -4f), Quaternion.identity);

        var tutorial = Obj("Tutorial").Add<TutorialEvents>(t => t.objectGrabber = player.GetComponent<ObjectGrabber>());
        Passive(tutorial, "Welcome", 2f, () => ui.ShowUIandForget("WelcomeTip", 2f));
        Active(tutorial, "LookAtSign", UnityEventTrigger.RetrievedFromInventory, () => ui.ShowOnceUntilKeyPress("GrabTip", KeyCode.Mouse0));
        Active(tutorial, "GrabPiece", UnityEventTrigger.ObjectGrabbed, () => ui.ToggleUIIndependent("StoreCounter"));
        Active(tutorial, "StorePieces", UnityEventTrigger.StoredInInventory, () => ui.ToggleUIIndependent("StoreCounter"));
        Passive(tutorial, "StickPause", 3f, () => ui.ShowUIElement("StickTip"));
        Active(tutorial, "StickInWall", UnityEventTrigger.StickAttached, () => { ui.HideUIElement("StickTip"); ui.ShowUIElement("PlankTip"); });
        Active(tutorial, "PlacePlank", UnityEventTrigger.PickedUpKufer, () => ui.ShowUIElement("NailTip"));
        Active(tutorial, "NailPieces", UnityEventTrigger.OnNailed, () => ui.DestroyElement("NailTip"));

        // The external triggers. The trigger enum has no values of their own for a look or a laid
        // plank, so these use ones the grabber does not raise during their steps.
        var sign = Obj("TutorialSign", null, new Vector3(0f, 4.2f, 3.4f)); // high on the wall: the player looks up to it
        sign.Add<BoxCollider>(b => b.size = new Vector3(2f, 1f, 0.1f));
        sign.Add<MeshRenderer>();
        sign.Add<LookAtTrigger>(l => l.triggerType = UnityEventTrigger.RetrievedFromInventory);

        Obj("PieceCounter").Add<ObjectActivityCounter>(c =>
        {
            c.triggerType = UnityEventTrigger.StoredInInventory;
            c.statusText = counterText;
            c.trackedObjects = new List<GameObject> { stick, plank };
        });

        // Watches the wall's face ahead of the player for an embedded stick.
        var detector = Obj("WallStickDetector", null, new Vector3(0.5f, 1.5f, 3.5f));
        detector.Add<StickDetector>(d => { d.castOrigin = detector.transform; d.castRadius = 1.5f; d.triggerType = UnityEventTrigger.StickAttached; });

        // Trigger volumes sit on Ignore Raycast, so they block no look, grab or spawn check.
        var zone = Zone("PlankZone", new Vector3(0f, 0.05f, 1.5f), new Vector3(2.5f, 0.6f, 1f));
        zone.Add<MeshRenderer>();
        zone.Add<PlankCheckZone>(z =>
        {
            z.triggerType = UnityEventTrigger.PickedUpKufer;
            z.zoneRenderer = zone.GetComponent<MeshRenderer>();
            z.defaultMaterial = new Material((Shader)null) { name = "ZoneWaiting" };
            z.successMaterial = new Material((Shader)null) { name = "ZoneSatisfied" };
            z.positionThreshold = 0.3f;
            z.rotationThreshold = 10f;
        });

        // Walking back into it shows the controls tab for a while, then both go.
        var tab = Text("ControlsTab", hud, "WASD walk, Space jump, F stick, G plank, E nail", 60f).gameObject;
        Zone("ControlsTabTrigger", new Vector3(0f, 1f, -2f), new Vector3(3f, 2f, 0.5f)).Add<ShowUITabOnTrigger>(s => s.uiTab = tab);

        // A ghost stick on the ground behind the player; a stick laid on it removes it.
        var ghost = Obj("GhostMarker", null, new Vector3(-0.4f, 0.075f, -1.6f));
        ghost.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        ghost.Add<MeshRenderer>();
        Zone("GhostSpot", ghost.transform.position, new Vector3(1f, 0.4f, 1.8f)).Add<DeleteGhost>(d => d.GhostToDelete = ghost);

        Obj("Balloon", null, new Vector3(4f, 4f, 2f)).Add<BalloonAnimatorOffset>();

        var crate = Obj("SleepingCrate", null, new Vector3(-2f, 0.25f, -2f));
        crate.Add<BoxCollider>(b => b.size = new Vector3(0.5f, 0.5f, 0.5f));
        crate.Add<Rigidbody>();
        crate.Add<RigidbodySleepAtStart>();

        var banner = Obj("StartBanner", null, new Vector3(0f, 3f, 3f));
        banner.Add<MeshRenderer>();
        banner.Add<DeleteMeAfterSeconds>(d => d.seconds = 3f);
    }

    static GameObject Zone(string name, Vector3 position, Vector3 size)
    {
        var zone = Obj(name, null, position);
        zone.layer = LayerMask.NameToLayer("Ignore Raycast");
        zone.Add<BoxCollider>(b => { b.isTrigger = true; b.size = size; });
        return zone;
    }

    static GameObject Tip(string name, GameObject parent, string text)
    {
        var tip = Text(name, parent, text, 40f).gameObject;
        tip.SetActive(false);
        return tip;
    }

    static GameObject Piece(GameObject prefab, string name, Vector3 position, Quaternion rotation)
    {
        var piece = Object.Instantiate(prefab, position, rotation);
        piece.name = name;
        return piece;
    }

    static void Active(TutorialEvents tutorial, string name, UnityEventTrigger trigger, UnityAction completed) =>
        Step(tutorial, new TutorialStep { stepName = name, trigger = trigger }, completed);

    static void Passive(TutorialEvents tutorial, string name, float delay, UnityAction completed) =>
        Step(tutorial, new TutorialStep { stepName = name, isPassive = true, delayAfterCompletion = delay }, completed);

    static void Step(TutorialEvents tutorial, TutorialStep step, UnityAction completed)
    {
        step.onStepCompleted = new UnityEvent();
        step.onStepCompleted.AddListener(completed);
        tutorial.steps.Add(step);
    }
}
