// Modes, pause, hints, anxiety, wood sounds and music as a player meets them in the example,
// mostly on the second level (no tutorial in the way), then the rules and error paths they rest on.
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Each test resets the example through Boot, Level2 or Anxious. It then drives the example with
/// text commands passed to Play.Run and with held keys, mouse axes and looks. Finally it checks
/// either the returned log text, where sounds, warnings and exceptions appear as tagged lines, or
/// the state of components and panels. GameModeSettings.SelectedGameMode is static, so Boot sets it
/// on every start. Later mode changes go through the persistent GameManager and a Backspace reload.
/// The asserted counts and ranges follow from the level prices, the budgets and the shortened
/// anxiety settings, traced at each step.
/// </summary>
public class LevelModeTests
{
    /// <summary>Boots the example as a fresh run, whose chosen mode is the first.</summary>
    static void Boot()
    {
        Play.Boot();
        // Setting the mode here fixes the first load's mode for every test, whatever an earlier
        // test chose.
        GameModeSettings.SelectedGameMode = GameMode.CurrencyMode;
    }

    /// <summary>Boots the example, starts the first level from the menu, then goes on to the second.</summary>
    static void Level2()
    {
        Boot();
        // Two frames let the menu click load the first level before the NextScene message moves
        // on; the last 30 frames let the second level start before the test acts.
        Play.Run("click PlayButton", "frames 2", "send NextLevel NextScene", "frames 30");
    }

    /// <summary>Switches the persistent GameManager's mode, then reloads the level with Backspace.</summary>
    static string Reload(string mode) =>
        Play.Run($"send GameManager SetGameMode {mode}", "press Backspace", "frames 1", "release Backspace", "frames 30");

    /// <summary>Spawns a stick, turns slowly down-left until it points at the crossed planks, then scrolls the given amount each frame.</summary>
    static string PushStick(float scroll, int frames)
    {
        Hold("F");
        // Both axes are held together for 30 frames, so the view turns left and down at once;
        // zeroing them stops the turn before 30 still frames precede the scroll.
        Input.SetAxis("Mouse X", -0.75f);
        Input.SetAxis("Mouse Y", -0.44f);
        Play.Run("frames 30");
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Mouse Y", 0f);
        Play.Run("frames 30");
        // The scroll stays set for the given number of frames: 1 for one frame throws the stick,
        // while 0.01 over 60 frames only nudges it.
        Input.SetAxis("Mouse ScrollWheel", scroll);
        var output = Play.Run($"frames {frames}");
        Input.SetAxis("Mouse ScrollWheel", 0f);
        // The trailing 30 frames are part of the returned text, so an impact sound that comes
        // after the scroll ends is still counted.
        return output + Play.Run("frames 30");
    }

    static string Text(string name) => Part<TextMeshProUGUI>(name).text;
    /// <summary>
    /// The order is currency, speed, budget, so the budget mode alone reads false, false, true.
    /// </summary>
    static bool[] Panels => new[] { "CurrencyUI", "SpeedUI", "BudgetUI" }.Select(Shown).ToArray();
    static GameManager Manager => GameManager.Instance;
    /// <summary>
    /// Regex.Escape keeps the brackets of [audio] literal. Matches are substrings, so [audio]
    /// WoodImpact also counts [audio] WoodImpactHard and [audio] WoodImpactSoft.
    /// </summary>
    static int Count(string output, string text) => Regex.Matches(output, Regex.Escape(text)).Count;

    [Fact]
    public void TheModeSetBeforeALoadShowsItsPanelAloneWithItsTexts()
    {
        Boot();
        Play.Run("click PlayButton", "frames 30");
        Assert.Equal(new[] { true, false, false }, Panels);
        Assert.Equal("0$", Text("MoneyText"));
        Hold("F");
        Hold("Mouse0", 2, 60);
        Hold("G");
        // F spawns a stick at 10, the click drops it, and G buys a plank at 15: 10 + 15 = 25
        // spent.
        Assert.Equal("25$", Text("MoneyText"));
        Assert.Equal("25$", Text("MoneySpentStat"));
        Hold("F"); // the held plank goes and its price is refunded
        // The held plank's 15 comes back and the new stick costs 10: 25 - 15 + 10 = 20.
        Assert.Equal("20$", Text("MoneyText"));

        Reload("BudgetMode");
        Assert.Equal(new[] { false, false, true }, Panels);
        Assert.Equal("Budget Left: 30$", Text("BudgetText")); // the first level's budget
        Hold("F");
        // One stick at 10 out of the first level's 30 leaves 20.
        Assert.Equal("Budget Left: 20$", Text("BudgetText"));

        Reload("SpeedMode");
        Assert.Equal(new[] { false, true, false }, Panels);
        Play.Run("wait 1");
        // One waited second shows as 1 with two decimals, so the timer started from zero on this
        // load.
        Assert.Matches(@"^Time: 1\.\d\ds$", Text("TimerText"));
    }

    [Fact]
    public void TheBudgetRefusesOnePastItsLimitWithTheWarningAndTakesExactlyTheRest()
    {
        Boot();
        Play.Run("click PlayButton", "frames 2");
        Reload("BudgetMode");
        // 31 is one past the first level's 30; the refused spend leaves TotalMoneySpent at 0 and
        // raises the warning.
        Assert.Contains("Budget limit exceeded!", Play.Run("send GameManager TrySpendMoney 31", "frames 1"));
        Assert.Equal(0, Manager.TotalMoneySpent);
        Assert.True(Shown("BudgetWarning"));
        // Exactly 30 is accepted and hides the warning; with nothing left, even 1 can't be
        // afforded.
        Play.Run("send GameManager TrySpendMoney 30", "frames 1");
        Assert.False(Shown("BudgetWarning"));
        Assert.Equal("Budget Left: 0$", Text("BudgetText"));
        Assert.False(Manager.CanAfford(1));
    }

    [Fact]
    public void ARefundNeverTakesTheMoneySpentBelowNothing()
    {
        Level2();
        Reload("SpeedMode");
        // In the speed mode both spawns cost nothing, so the refund of the plank is what would
        // push the total below zero; the assertion shows it stops at 0.
        Hold("G"); // free in the speed mode
        Hold("F"); // the held plank goes and its price is refunded
        Assert.Equal(0, Manager.TotalMoneySpent);
    }

    [Fact]
    public void EachLoadResetsTheTimerRestartsAndBudget()
    {
        Level2();
        Reload("BudgetMode");
        Hold("G");
        // RegisterRestart raises the count to 1 and the wait runs the timer to about 2 s, so the
        // reload below has both to reset.
        Play.Run("send GameManager RegisterRestart", "wait 2");
        Assert.Equal(1, Manager.RestartCount);
        Assert.Contains("Restarting game...", Hold("Backspace", 1, 30));
        Assert.Equal(0, Manager.RestartCount);
        Assert.Equal(0, Manager.TotalMoneySpent);
        // About half a second remains from the frames after the reload, not the 2 s waited before
        // it.
        Assert.InRange(Manager.ElapsedTime, 0.4f, 0.6f);
        // The plank bought before the reload no longer counts: the second level's full 50 is back.
        Assert.Equal("Budget Left: 50$", Text("BudgetText"));
    }

    [Fact]
    public void PauseStopsTimeAndFreesTheCursorResumeAndRestartKeepTheModeExitQuits()
    {
        Level2();
        // One frame of Escape pauses the level and plays the pause sound.
        Assert.Contains("[audio] PauseGame", Hold("Escape", 1, 1));
        float at = Manager.ElapsedTime;
        Play.Run("wait 1");
        // A second of waiting leaves the elapsed time unchanged while paused.
        Assert.Equal(at, Manager.ElapsedTime);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.lockState == CursorLockMode.None && Cursor.visible);
        Assert.True(Shown("PauseMenu"));

        Assert.Contains("[audio] ResumeGame", Play.Run("click Resume", "frames 1"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);
        Assert.False(Shown("PauseMenu"));

        // F1 also pauses, as the time scale dropping to 0 shows.
        Hold("F1", 1, 1);
        Assert.Equal(0f, Time.timeScale);
        // The mode is changed while paused; Restart saves it and reloads, so afterwards the speed
        // panel shows alone.
        Play.Run("send GameManager SetGameMode SpeedMode");
        Assert.Contains("Saving game mode: SpeedMode", Play.Run("click Restart", "frames 30"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { false, true, false }, Panels);

        Hold("Escape", 1, 1);
        Assert.Contains("Exiting game...", Play.Run("click Exit"));
        // Clicking Exit sets the host's quit request.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void TheClickThatResumesGrabsNothingButTheNextOneDoes()
    {
        Level2();
        Look(22.5f, -17.5f); // down at the stick front-right
        Hold("Escape", 1, 1);
        // Mouse0 is pressed before Resume is clicked and released after it, so the grabber sees a
        // click that began in the pause menu, and nothing may be grabbed.
        Play.Run("press Mouse0", "click Resume", "frames 2", "release Mouse0", "frames 2");
        Assert.Null(Part<ObjectGrabber>("Player").grabbedObject);
        // A fresh press and release with the same view grabs Stick1.
        Assert.Contains("[audio] GrabObject", Hold("Mouse0", 2, 2));
        Assert.Equal("Stick1", Part<ObjectGrabber>("Player").grabbedObject.name);
    }

    [Fact]
    public void HintsShowHideAfterTheirTimeIgnoreUnknownsAndStayOffWhenDisabled()
    {
        Level2();
        // The hint is shown for 1 s: visible on the next frame, gone after 1.1 s.
        Play.Run("send HintManager ShowHintForDuration StickToWall 1", "frames 1");
        Assert.True(Shown("StickToWallHint"));
        Play.Run("wait 1.1", "send HintManager ShowHint 42", "frames 1"); // no hint of that number: nothing
        Assert.False(Shown("StickToWallHint"));
        // Hint 42 matches none, so no hint object is active.
        Assert.DoesNotContain(Part<HintManager>("HintManager").hints, h => h.hintObject.activeSelf);

        Part<GameSettingsManager>("GameSettingsManager").enableHints = false;
        // Both the settings flag and the manager's own flag are turned off before looking at the
        // stick.
        Part<HintManager>("HintManager").hintsEnabled = false;
        Look(22.5f, -17.5f);
        Play.Run("frames 2");
        Assert.False(Shown("GrabThingHint"));
        Hold("Mouse0", 2, 2);
        Assert.Equal("Stick1", Part<ObjectGrabber>("Player").grabbedObject.name);
        // Grabbing still works, but neither the grab hint nor the manipulate hint appears.
        Assert.False(Shown("ManipulateObjectHint"));
    }

    [Fact]
    public void AHintShownAgainWaitsItsWholeTimeFromTheNewShowing()
    {
        Level2();
        Look(0f, 40f); // the sky: no nail there, the hint for 2 s
        // The first showing at time 0 would end at 2 s; the second, at 1.5 s, moves the end to 3.5
        // s.
        Hold("E", 1, 1);
        Play.Run("wait 1.5");
        Hold("E", 1, 1);
        Play.Run("wait 1");
        // At 2.5 s the hint is still up, so the second showing restarted its time.
        Assert.True(Shown("CantPlaceNailHereHint"));
        Play.Run("wait 1.1");
        // At 3.6 s, past 3.5 s, the hint is gone.
        Assert.False(Shown("CantPlaceNailHereHint"));
    }

    /// <summary>The second level with the anxiety bands and times shrunk to fit a short test.</summary>
    static AnxietyManager Anxious()
    {
        Boot();
        // Only one frame passes after the load, so the values below are set before the player has
        // walked anywhere.
        Play.Run("click PlayButton", "frames 2", "send NextLevel NextScene", "frames 1");
        var a = Part<AnxietyManager>("AnxietyManager");
        // The bands shrink to 2, 4 and 8 m, so a few dozen frames of walking cross them.
        a.closeDistance = 2f; a.mediumDistance = 4f; a.farDistance = 8f;
        a.mediumAnxietyRate = 30f; a.farAnxietyRate = 60f; a.veryFarAnxietyRate = 120f; a.anxietyDecreaseRate = 100f;
        // Equal fastest and slowest intervals fix the interval at 0.1 s; maxAnxietyDuration is how
        // long the top level must last before the game-over event.
        a.slowestInterval = a.fastestInterval = 0.1f; a.maxAnxietyDuration = 1f;
        return a;
    }

    [Fact]
    public void WalkingAwayRaisesAnxietyByBandWithItsBarSoundsAndShake()
    {
        var a = Anxious();
        Play.Run("frames 30");
        // Thirty frames at the suitcase keep the level at 0, inside the close band.
        Assert.Equal(0f, a.anxietyLevel);
        var sounds = Hold("S", 25, 20); // between 2 and 4 m from the suitcase
        float level = a.anxietyLevel;
        sounds += Play.Run("wait 0.5");
        // The medium rate of 30 per second over 0.5 s adds 15, to one decimal.
        Assert.Equal(level + 15f, a.anxietyLevel, 1);
        Assert.Equal(a.anxietyLevel, Part<UnityEngine.UI.Slider>("AnxietyBar").value);
        sounds += Hold("S", 25, 20); // between 4 and 8 m
        level = a.anxietyLevel;
        sounds += Play.Run("wait 0.2");
        // The far rate of 60 per second over 0.2 s adds 12.
        Assert.Equal(level + 12f, a.anxietyLevel, 1);
        sounds += Play.Run("wait 1");
        int low = sounds.IndexOf("AnxietyLow"), medium = sounds.IndexOf("AnxietyMedium"), high = sounds.IndexOf("AnxietyHigh");
        // The low, medium and high sounds must appear in that order as the level rises.
        Assert.True(low >= 0 && low < medium && medium < high);
        // A camera turned off its resting rotation shows that the shake is running.
        Assert.True(Quaternion.Angle(Quaternion.identity, Play.Find("Main Camera").transform.localRotation) > 0.01f);
    }

    [Fact]
    public void AnxietyAtMaxFiresOnlyAfterItsTimeAndFallsNearTheSuitcaseWithOneRelief()
    {
        var a = Anxious();
        int gameOvers = 0;
        a.onMaxAnxietyReached.AddListener(() => gameOvers++);
        Play.Run("press S");
        // Walk away one frame at a time, for at most 200 frames, until the level reaches 100.
        for (int i = 0; i < 200 && a.anxietyLevel < 100f; i++) Play.Run("frames 1");
        Play.Run("release S", "wait 0.5");
        // 0.5 s at the maximum is under the 1 s needed, so there is no game over yet.
        Assert.False(Shown("AnxietyGameOver"));
        Play.Run("wait 0.6");
        Assert.True(Shown("AnxietyGameOver"));
        // After 1.1 s the game-over panel shows, and the listener ran exactly once.
        Assert.Equal(1, gameOvers);

        var back = Hold("W", 100, 1);
        // Coming back plays the relief sound once, not on every frame the level falls.
        Assert.Equal(1, Count(back, "[audio] AnxietyRelief"));
        Assert.True(a.anxietyLevel < 100f);
        Play.Run("wait 1");
        // The decrease rate of 100 per second empties the level within the waited second.
        Assert.Equal(0f, a.anxietyLevel);
        // With no anxiety, the camera is back at its resting rotation.
        Assert.True(Quaternion.Angle(Quaternion.identity, Play.Find("Main Camera").transform.localRotation) < 0.01f);
    }

    [Fact]
    public void AStickThrownIntoThePlanksSoundsHardFromItselfOnly()
    {
        Level2();
        var output = PushStick(1f, 1);
        // Count matches by substring, so 1 here means a single WoodImpact sound of any strength.
        Assert.Equal(1, Count(output, "[audio] WoodImpact"));
        Assert.Contains("[audio] WoodImpactHard", output);
        // The temporary audio object of the one hard impact stands within 1 m of (-2, 0.1, 2).
        Assert.True(Vector3.Distance(Play.Find("TempAudio_WoodImpactHard").transform.position, new Vector3(-2f, 0.1f, 2f)) < 1f);
    }

    [Fact]
    public void AGentlePushSoundsSoftOnceAndTheGroundNothing()
    {
        Level2();
        var drop = Hold("F") + Hold("Mouse0", 2, 60); // onto the ground, no piece of wood
        // A spawned stick dropped on bare ground plays no wood sound and throws no exception.
        Assert.DoesNotContain("WoodImpact", drop);
        Assert.DoesNotContain("[exception]", drop);
        // A scroll of 0.01 each frame for 60 frames nudges the stick into the planks instead of
        // throwing it.
        var output = PushStick(0.01f, 60);
        Assert.Equal(1, Count(output, "[audio] WoodImpact"));
        Assert.Contains("[audio] WoodImpactSoft", output);
    }

    [Fact]
    public void TheTrackIsWarmedUpThenStartedAfterItsPauseOnlyWhenSilent()
    {
        Boot();
        Play.Run("click PlayButton", "frames 1");
        // Equal minimum and maximum delays fix the pause before the track at 1 s.
        Manager.minDelay = Manager.maxDelay = 1f;
        Assert.Contains("[audio] BackgroundTrack", Play.Run("frames 2"));
        var track = AudioManager.Instance.sounds.First(s => s.name == "BackgroundTrack");
        Assert.False(track.source.isPlaying);
        // Warmed up: the track was logged within two frames but left stopped, at time 0 and at its
        // set volume.
        Assert.True(track.source.time == 0f && track.source.volume == track.volume);

        // After the 1 s pause, the track starts playing.
        Assert.Contains("[audio] BackgroundTrack", Play.Run("wait 1.1"));
        Assert.True(track.source.isPlaying);
        // While the track still plays, no further start is logged.
        Assert.DoesNotContain("BackgroundTrack", Play.Run("wait 2.2")); // still playing: left alone
        // An unknown sound name logs a warning.
        Assert.Contains("[warning] Sound not found: NoSuchTrack", Play.Run("send AudioManager Play NoSuchTrack"));
    }
}
