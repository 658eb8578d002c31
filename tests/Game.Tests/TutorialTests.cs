// The first level's tutorial and its set pieces played through the example, then the rules of
// TutorialEvents and UITutorialManager that they rest on.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

/// <summary>
/// Runs the first level's tutorial through player commands and checks the trigger messages it
/// prints and the state of its UI.
/// </summary>
public class TutorialTests
{
    /// <summary>Boots the example and loads the first level; its Start frame has run.</summary>
    static void Level1()
    {
        // Boot is needed first, because it clears saved settings before the level scene replaces
        // the menu.
        Play.Boot();
        SceneManager.LoadScene("Level1");
        Host.Frames(2);
    }

    /// <summary>
    /// Fires a named tutorial trigger directly, runs one frame, and returns what was printed.
    /// </summary>
    static string Trigger(string trigger) => Play.Run($"send Tutorial OnExternalTrigger {trigger}", "frames 1");

    /// <summary>
    /// Unlike Play.Shown, this returns false for a destroyed object instead of dereferencing null.
    /// </summary>
    static bool Shown(string name) => Play.Find(name) != null && Play.Find(name).activeInHierarchy;

    static void InOrder(string output, params string[] parts)
    {
        // Each part is searched from the end of the previous match, so for output "BA" the parts
        // "A","B" fail: B is sought only after index 2.
        int at = 0;
        foreach (var part in parts)
        {
            int found = output.IndexOf(part, at, System.StringComparison.Ordinal);
            Assert.True(found >= 0, $"missing, or out of order: {part}\n{output}");
            at = found + part.Length;
        }
    }

    [Fact]
    public void TheTutorialFollowsThePlayersActions()
    {
        Level1();
        // The first step starts just after 2 s; nothing has started at 1.9 s.
        var output = Play.Run("wait 2.1");
        // Play.Look turns the view by twice its values, so 19 means 38° up.
        output += Look(0f, 19f);                                   // up to the sign on the wall
        output += Look(22.5f, -36.85f);                            // down-right to Stick1
        output += Play.Run("press Mouse0", "frames 2", "release Mouse0", "frames 2", "press Mouse0", "frames 2", "release Mouse0",
            "send Player StoreObjectInInventory TutorialStick", "send Player StoreObjectInInventory TutorialPlank", "frames 2");
        // Both pieces are stored, and the counter shows stored over required.
        Assert.Equal("2/2", Play.Find("StoreCounterText").GetComponent<TMPro.TextMeshProUGUI>().text);
        output += Look(-22.5f, 17.85f);                            // back to the wall, during the 3 s pause
        // F spawns a stick, F being the default stick key.
        output += Play.Run("press F", "frames 2", "release F", "frames 2");
        output += Play.Run("axis Mouse ScrollWheel 1", "frames 1", "axis Mouse ScrollWheel 0");                // the held stick flies at the wall
        // Twenty frames let the stick land; G then spawns a plank and the click places it.
        output += Play.Run("frames 20", "press G", "frames 2", "release G", "frames 2",
            "press Mouse0", "frames 2", "release Mouse0", "wait 1.5");
        output += Look(-22.5f, -13.25f);                           // down-left to the crossed planks
        output += Play.Run("press E", "frames 2", "release E", "frames 1");
        // Each step's message must appear after the previous one. The stick pause is skipped once
        // StickInWall has been reached early.
        InOrder(output, "Tutorial Step Started: LookAtSign", "Triggered On Time: LookAtSign", "Triggered On Time: GrabPiece",
            "Triggered On Time: StorePieces", "Passive Step Started: StickPause", "Skipping to future active step: StickInWall",
            "Triggered On Time: PlacePlank", "Triggered On Time: NailPieces");
        // The plank guide zone is gone once the planks are nailed.
        Assert.False(Shown("PlankZone"));
    }

    [Fact]
    public void APieceDestroyedBeforeItIsStoredLeavesTheCount()
    {
        Level1();
        Play.Run("wait 2.1");
        // These two triggers move the tutorial on to StorePieces.
        Trigger("RetrievedFromInventory");
        Trigger("ObjectGrabbed");
        Play.Run("send Player GrabObject TutorialPlank", "frames 2");
        Hold("F", 2, 2); // the held plank gives way to a new stick
        Assert.Null(Play.Find("TutorialPlank"));
        // The destroyed plank is dropped from the required count, so one stored stick gives "1/1"
        // and completes the step.
        var output = Play.Run("send Player StoreObjectInInventory TutorialStick", "frames 2");
        Assert.Equal("1/1", Play.Find("StoreCounterText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Contains("Triggered On Time: StorePieces", output);
    }

    [Fact]
    public void StepEventsDriveTheTipsAndTheTabComesAndGoes()
    {
        Level1();
        // The welcome tip shows from the start, while the controls tab waits for movement.
        Assert.True(Shown("WelcomeTip"));
        Assert.False(Shown("ControlsTab"));
        Play.Run("wait 2.1");
        Assert.Null(Play.Find("WelcomeTip"));                      // shown, then destroyed
        Look(0f, 19f);
        Assert.True(Shown("GrabTip"));
        Play.Run("press Mouse0", "frames 1", "release Mouse0");
        Assert.Null(Play.Find("GrabTip"));                         // shown until the key
        Trigger("ObjectGrabbed");
        Assert.True(Shown("StoreCounter"));                        // toggled on
        Trigger("StoredInInventory");
        Assert.False(Shown("StoreCounter"));                       // toggled off
        Assert.True(Shown("StickTip"));
        Trigger("StickAttached");
        Assert.False(Shown("StickTip"));                           // hidden
        Assert.True(Shown("PlankTip"));
        Trigger("PickedUpKufer");
        Assert.Null(Play.Find("PlankTip"));                        // showing another destroys the shown one
        Assert.True(Shown("NailTip"));
        Trigger("OnNailed");
        Assert.Null(Play.Find("NailTip"));

        // Half a second of walking backwards enters the tab's trigger.
        Play.Run("press S", "wait 0.5", "release S");
        Assert.True(Shown("ControlsTab"));
        Play.Run("wait 3");
        // After 3 s, both the tab and its trigger are destroyed.
        Assert.Null(Play.Find("ControlsTab"));
        Assert.Null(Play.Find("ControlsTabTrigger"));
    }

    [Fact]
    public void AStickLaidOnTheGhostSpotRemovesTheGhost()
    {
        Level1();
        // 90 turns the view by 180°, facing away from the sign.
        Look(90f, 0f);                                              // turn round
        Play.Run("press F", "frames 2", "release F", "frames 2");
        // A held stick shows a ghost marker where it would be laid.
        Assert.NotNull(Play.Find("GhostMarker"));
        Play.Run("press Mouse0", "frames 2", "release Mouse0", "wait 1");
        Assert.Null(Play.Find("GhostMarker"));
    }

    [Fact]
    public void TheBalloonStartsAtARandomPointAndSpeed()
    {
        Level1();
        // The printed scene reports the balloon animation's random start time and speed.
        var line = Regex.Match(Play.Run("show"), @"Balloon: animation BalloonFloat from ([0-9.]+), speed ([0-9.]+)");
        Assert.True(line.Success);
        var start = float.Parse(line.Groups[1].Value, CultureInfo.InvariantCulture);
        var speed = float.Parse(line.Groups[2].Value, CultureInfo.InvariantCulture);
        Assert.InRange(start, 0f, 1f);
        // The start time is a fraction of the clip from 0 to 1, and the speed varies by at most
        // 5%.
        Assert.InRange(speed, 0.95f, 1.05f);
    }

    [Fact]
    public void TheCrateSleepsUntilThePlayerWalksIntoIt()
    {
        Level1();
        var crate = Play.Find("SleepingCrate").GetComponent<Rigidbody>();
        Play.Run("wait 1");
        // After a second the crate still sleeps at its placed position.
        Assert.True(crate.IsSleeping());
        Assert.Equal(new Vector3(-2f, 0.25f, -2f), crate.position);
        // Walking left and back together carries the player into the crate and wakes it.
        Play.Run("press A", "press S", "wait 0.5", "release A", "release S", "wait 0.5");
        Assert.False(crate.IsSleeping());
        Assert.NotEqual(new Vector3(-2f, 0.25f, -2f), crate.position);
    }

    [Fact]
    public void TheBannerDeletesItselfAfterItsDelay()
    {
        Level1();
        // The banner lives between 2.9 and 3.1 s from the level start.
        Play.Run("wait 2.9");
        Assert.NotNull(Play.Find("StartBanner"));
        Play.Run("wait 0.2");
        Assert.Null(Play.Find("StartBanner"));
    }

    [Fact]
    public void StepsCompleteInOrderAndIgnoreTriggersOfOtherSteps()
    {
        Level1();
        Play.Run("wait 2.1");
        // LookAtSign is current: the next step's trigger and a later one do nothing.
        Assert.DoesNotContain("Triggered", Trigger("ObjectGrabbed") + Trigger("StoredInInventory"));
        // Only the current step's trigger completes it, and the next step starts in the same
        // frame.
        InOrder(Trigger("RetrievedFromInventory"), "Triggered On Time: LookAtSign", "Tutorial Step Started: GrabPiece");
        InOrder(Trigger("ObjectGrabbed"), "Triggered On Time: GrabPiece", "Tutorial Step Started: StorePieces");
    }

    [Fact]
    public void APassiveStepWaitsItsDelayUnlessTheNextActiveStepIsReachedEarly()
    {
        Level1();
        Assert.DoesNotContain("Started", Play.Run("wait 1.9"));
        Assert.Contains("Tutorial Step Started: LookAtSign", Play.Run("wait 0.2"));
        Trigger("RetrievedFromInventory");
        Trigger("ObjectGrabbed");
        // A passive step starts on its own after the active step before it and waits 3 s.
        InOrder(Trigger("StoredInInventory"), "Passive Step Started: StickPause", "Waiting 3 seconds");
        // During the pause only the next active step counts; reaching it ends the pause early.
        Assert.DoesNotContain("Triggered", Trigger("OnNailed"));
        InOrder(Trigger("StickAttached"), "Skipping to future active step: StickInWall", "Tutorial Step Started: PlacePlank");
        // The cancelled pause does not advance the tutorial when its time is up.
        Assert.DoesNotContain("Started", Play.Run("wait 3.5"));
        Assert.Contains("Triggered On Time: PlacePlank", Trigger("PickedUpKufer"));
    }

    [Fact]
    public void AnElementShownOnceIsNotShownAgain()
    {
        Level1();
        var ui = Play.Find("TutorialUI").GetComponent<UITutorialManager>();
        // The first request shows the element and returns true.
        Assert.True(ui.ShowOnceUntilKeyPress("StickTip", KeyCode.Q));
        Play.Run("frames 2");
        Assert.True(Shown("StickTip"));                            // stays until its own key
        Play.Run("press Q", "frames 1", "release Q", "frames 1");
        Assert.Null(Play.Find("StickTip"));
        // An element shown once is refused later, even by ShowUIElement.
        Assert.False(ui.ShowUIElement("StickTip"));
        Assert.True(ui.ShowUIandForget("PlankTip", 1f));
        // ShowUIandForget also refuses the second time for the same element.
        Assert.False(ui.ShowUIandForget("PlankTip", 1f));
    }
}
