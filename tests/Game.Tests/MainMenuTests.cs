/*
 * Checks the main menu end to end: each test boots the example, types player commands through
 * Play.Run, then reads GameObjects, PlayerPrefs, service singletons and printed output. The
 * authentication and leaderboard services are static instances that outlive a single test. So
 * tests sign up freshly generated names, and replace an Instance where earlier sign-ins or scores
 * would change the result. SignUp leaves the services signed in as the new player, and AddScore
 * then credits whoever is signed in at that moment.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Leaderboards;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void SignUpSignsInHidesTheLoginAndUnlocksTheOnlineButtons()
    {
        Play.Boot();
        var name = Unique();
        // Sign-up needs both fields filled first; the click then signs in, hides LogInMenu and
        // enables the two online buttons.
        Play.Run("set NameInput " + name, "set PasswordInput pw", "click SignUpButton");
        Assert.Equal("Signed in as " + name, Text("SuccessMessage"));
        Assert.False(Play.Find("LogInMenu").activeSelf);
        Assert.True(Play.Find("LeaderboardButton").GetComponent<Button>().interactable);
        Assert.True(Play.Find("TextButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void SignInRenamesThePlayerAndCopiesLevelTimesIntoPlayerPrefs()
    {
        var name = Unique();
        SignUp(name);
        AddScore("Level1_leaderboard", 65432);
        PlayerPrefs.SetString("Level2", "09:09:999");
        // RestartButton reloads the menu, and two frames let it start again before the fields are
        // typed into.
        var output = Play.Run("click RestartButton", "frames 2", "set NameInput " + name, "set PasswordInput pw", "click SignInButton");
        Assert.Contains("Sign-in successful for username: " + name, output);
        Assert.StartsWith(name + "#", AuthenticationService.Instance.PlayerName);
        // The Level1 score is read as milliseconds and written as minutes, seconds and
        // milliseconds: 65432 becomes 1 min 5 s 432 ms, that is "01:05:432".
        Assert.Equal("01:05:432", PlayerPrefs.GetString("Level1"));
        // The stale Level2 time is removed because this player has no Level2 score.
        Assert.False(PlayerPrefs.HasKey("Level2"));
    }

    [Fact]
    public void LeaderboardListsLevelsAndTheirEntriesWithoutNameSuffixes()
    {
        // A fresh service drops the scores left by earlier tests, so only the entries added here
        // are listed.
        LeaderboardsService.Instance = new LeaderboardsService();
        var names = new[] { Unique(), Unique(), Unique() };
        for (int i = 0; i < 3; i++)
        {
            SignUp(names[i]);
            // Each score goes to the player just signed up: names[0] gets 3000, names[1] 2000 and
            // names[2] 1000.
            AddScore("Level1_leaderboard", 3000 - 1000 * i);
        }
        // Still signed in as names[2], so this Level2 score belongs to that player.
        AddScore("Level2_leaderboard", 777);
        Play.Run("click LeaderboardButton", "frames 1");
        var dropdown = Play.Find("LeaderboardDropdown").GetComponent<TMP_Dropdown>();
        // The two leaderboards are offered under display titles rather than their ids.
        Assert.Equal(new[] { "Tutorial", "Mountain Pass" }, dropdown.options.Select(o => o.text));
        // Entries alternate name and score, lowest first, two per page: 1000 and 2000 are shown
        // and 3000 falls to the next page. Names appear without the "#" suffix that PlayerName
        // carries.
        Assert.Equal(new[] { names[2], "1000", names[1], "2000" }, Entries());
        // Choosing option 1 switches the list to the second level's board.
        Play.Run("set LeaderboardDropdown 1", "frames 1");
        Assert.Equal(new[] { names[2], "777" }, Entries());
    }

    [Fact]
    public void LeaderboardSignsInAnonymouslyWhenNobodyIsSignedIn()
    {
        // A new service instance has nobody signed in, whatever earlier tests did.
        AuthenticationService.Instance = new AuthenticationService();
        Play.Boot();
        // The click handler is called directly with send, so the button's interactable state does
        // not block it.
        var output = Play.Run("send LeaderboardButton SwitchCanvas", "frames 1");
        Assert.True(AuthenticationService.Instance.IsSignedIn);
        Assert.Contains("Signed in as: " + AuthenticationService.Instance.PlayerId, output);
    }

    [Fact]
    public void PlayerNameIsSavedAndItsPanelStaysHiddenAtTheNextStart()
    {
        Play.Boot();
        // Saving with an empty field logs an error and keeps the panel open.
        Assert.Contains("[error] Player name cannot be empty!", Play.Run("click SaveNameButton"));
        Assert.True(Play.Find("PlayerNamePanel").activeSelf);
        Play.Run("set PlayerNameField Bob", "click SaveNameButton");
        Assert.False(Play.Find("PlayerNamePanel").activeSelf);
        // The saved name reaches the JSON file behind PlayerPrefs, so it survives the restart
        // below.
        Assert.Contains("\"Bob\"", File.ReadAllText("PlayerPrefs.json"));
        Play.Run("click RestartButton", "frames 2");
        Assert.False(Play.Find("PlayerNamePanel").activeSelf);
    }

    [Fact]
    public void ForgetNameDeletesTheSavedNameAndWarnsWhenThereIsNone()
    {
        Play.Boot();
        Play.Run("set PlayerNameField Bob", "click SaveNameButton");
        // The first forget deletes the key; the second finds nothing and warns instead.
        Assert.Contains("Player name removed", Play.Run("click ForgetNameButton"));
        Assert.False(PlayerPrefs.HasKey("PlayerName"));
        Assert.Contains("[warning] No player name found", Play.Run("click ForgetNameButton"));
    }

    [Fact]
    public void VolumeSliderSetsTheMixerInDecibelsAndStartsAtTheSavedValue()
    {
        Play.Boot();
        Play.Run("click SettingsButton", "set SfxSlider 0.5", "frames 1"); // typed before the panel's first frame
        AudioManager.Instance.audioMixer.GetFloat("SFXVolume", out var db);
        // A slider value of 0.5 maps to 20·log10(0.5) ≈ -6.02 dB on the mixer. The raw 0.5 is what
        // gets saved.
        Assert.Equal(-6.02f, db, 2);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
        Play.Run("click RestartButton", "frames 2", "click SettingsButton", "frames 1");
        // After a restart the slider starts at the saved value rather than its default.
        Assert.Equal(0.5f, Play.Find("SfxSlider").GetComponent<Slider>().value);
    }

    [Fact]
    public void GraphicsListsAreFilledAndResolutionAppliesTwoFramesLater()
    {
        Play.Boot();
        Play.Run("click SettingsButton", "frames 1");
        var resolutions = Play.Find("ResolutionDropdown").GetComponent<TMP_Dropdown>();
        var current = Screen.currentResolution;
        // The dropdown preselects the entry matching the current screen resolution, written as
        // "WIDTHxHEIGHT".
        Assert.Equal(current.width + "x" + current.height, resolutions.options[resolutions.value].text);
        Assert.Equal(QualitySettings.names, Play.Find("QualityDropdown").GetComponent<TMP_Dropdown>().options.Select(o => o.text));
        // Any index other than the current one makes the change observable.
        int other = resolutions.value == 0 ? 1 : 0;
        Play.Run("set ResolutionDropdown " + other, "frames 1");
        // One frame after the choice, the resolution is still unchanged.
        Assert.Equal(current.width, Screen.currentResolution.width);
        Play.Run("frames 1", "set QualityDropdown 1", "set FullscreenToggle off");
        // The second frame applies it; quality and fullscreen apply immediately.
        Assert.Equal(Screen.resolutions[other].width, Screen.currentResolution.width);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void SensitivityShowsOneDecimalIsSavedAndUsedInTheNextLevel()
    {
        Play.Boot();
        Play.Run("click SettingsButton", "frames 1", "set SensitivitySlider 0");
        // A slider set to 0 reads 0.1, so the shown value never drops below 0.1 and keeps one
        // decimal.
        Assert.Equal("0.1", Text("SensitivityText"));
        Play.Run("set SensitivitySlider 2.5");
        Assert.Equal("2.5", Text("SensitivityText"));
        Assert.Equal(2.5f, PlayerPrefs.GetFloat("MouseSensitivity"));
        Play.Run("click BackButton", "click PlayButton", "frames 2");
        // The level's controller reads the saved sensitivity when the scene starts.
        Assert.Equal(2.5f, UnityEngine.Object.FindFirstObjectByType<FirstPersonController>().mouseSensitivity);
    }

    [Fact]
    public void SpawnKeysAreBoundResetAndUsedInTheNextLevel()
    {
        Play.Boot();
        // The key is captured while waiting after the button click, so frames must pass between
        // press and release.
        Play.Run("click SettingsButton", "frames 1", "click ChangeStickKeyButton", "press Q", "frames 1", "release Q", "frames 1");
        Assert.Equal("Q", Text("StickKeyText"));
        Play.Run("click ResetKeysButton");
        // Reset restores the defaults F for stick and G for plank.
        Assert.Equal(("F", "G"), (Text("StickKeyText"), Text("PlankKeyText")));
        Play.Run("click ChangePlankKeyButton", "press H", "frames 1", "release H");
        Assert.Equal("H", PlayerPrefs.GetString("SpawnPlankKey"));
        Play.Run("click BackButton", "click PlayButton", "frames 2");
        // ObjectGrabber in the loaded level takes the rebound plank key from PlayerPrefs.
        Assert.Equal(KeyCode.H, UnityEngine.Object.FindFirstObjectByType<ObjectGrabber>().spawnPlankKey);
    }

    [Fact]
    public void MenuButtonsLoadScenesSwitchPanelsAndQuit()
    {
        Play.Boot();
        Play.Run("click SettingsButton");
        Assert.False(Play.Find("Menu").activeSelf);
        // Opening settings hides Menu and moves selection to the first control; Back returns it to
        // the button that opened the panel.
        Assert.Equal("SfxSlider", EventSystem.current.currentSelectedGameObject.name);
        Play.Run("click BackButton");
        Assert.Equal("SettingsButton", EventSystem.current.currentSelectedGameObject.name);
        var canvas = Play.Find("Canvas");
        Play.Run("click RestartButton", "frames 1");
        // Restart reloads the scene, so Canvas is a different object afterwards.
        Assert.NotSame(canvas, Play.Find("Canvas"));
        Play.Run("click NextButton", "frames 1");
        // From the menu, Next loads Level1.
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        // Booting again returns to the menu, since the previous step left Level1 active.
        Play.Boot();
        Play.Run("click QuitButton");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void TabMovesTheSelectionDownAndShiftTabUp()
    {
        Play.Boot();
        // From NameInput, two Tabs pass PasswordInput and reach SignUpButton.
        Play.Run("set NameInput x", "press Tab", "frames 1", "release Tab", "press Tab", "frames 1", "release Tab");
        Assert.Equal("SignUpButton", EventSystem.current.currentSelectedGameObject.name);
        Play.Run("press LeftShift", "press Tab", "frames 1", "release Tab", "release LeftShift");
        Assert.Equal("PasswordInput", EventSystem.current.currentSelectedGameObject.name);
    }

    [Fact]
    public void TextButtonIsGreyedOfflineAndHighlightedWhenSelected()
    {
        // The static flag is forced off so the label starts in its offline look.
        Authentication.LoggedIn = false;
        Play.Boot();
        var label = Play.Find("TextButtonLabel").GetComponent<TMP_Text>();
        // Offline the label is half grey at half alpha; signing up turns it white.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), label.color);
        Play.Run("set NameInput " + Unique(), "set PasswordInput pw", "click SignUpButton");
        Assert.Equal(Color.white, label.color);
        Play.Run("click SettingsButton", "click BackButton", "press LeftShift", "press Tab", "frames 1", "release Tab");
        // Shift-Tab from the button below selects it, which turns the label full-alpha grey;
        // moving on restores white.
        Assert.Equal(Color.grey, label.color);
        Play.Run("press Tab", "frames 1", "release Tab", "release LeftShift");
        Assert.Equal(Color.white, label.color);
    }

    [Fact]
    public void LeaderboardButtonIsOffUntilSignedIn()
    {
        // Even with the static flag preset to true, a freshly booted menu leaves the leaderboard
        // button disabled.
        Authentication.LoggedIn = true;
        Play.Boot();
        Assert.Contains("LeaderboardButton is not interactable", Play.Run("click LeaderboardButton"));
    }

    [Fact]
    public void MenuPlaysItsSoundsAndWarnsOfAnUnknownOne()
    {
        // Program.Boot alone keeps saved prefs and runs no frames, so one frame is run before
        // checking the menu sounds.
        Program.Boot();
        var output = Play.Run("frames 1", "send AudioManager Play Thunder");
        Assert.Contains("[audio] MenuMusic", output);
        Assert.Contains("[audio] HighWind", output);
        Assert.Contains("[warning] Sound not found: Thunder", output);
    }

    [Fact]
    public void SignUpRefusesATakenNameAndAnEmptyPassword()
    {
        var name = Unique();
        SignUp(name);
        // The same name in upper case is still refused, so the existence check ignores case.
        Play.Run("click RestartButton", "frames 2", "set NameInput " + name.ToUpperInvariant(), "set PasswordInput other", "click SignUpButton");
        Assert.StartsWith("Username already exists.", Text("ErrorText"));
        Assert.True(Play.Find("LogInMenu").activeSelf);
        // A set command with no value leaves the password empty.
        Play.Run("set NameInput " + Unique(), "set PasswordInput", "click SignUpButton");
        Assert.Equal("Sign-up error: Username and password are required.", Text("ErrorText"));
    }

    [Fact]
    public void SignInRefusesAWrongPassword()
    {
        var name = Unique();
        SignUp(name);
        Play.Run("click RestartButton", "frames 2", "set NameInput " + name, "set PasswordInput wrong", "click SignInButton");
        Assert.Equal("Sign-in failed: Invalid username or password.", Text("ErrorText"));
        // A failed sign-in keeps the success message hidden.
        Assert.False(Play.Find("SuccessMessage").activeSelf);
    }

    [Fact]
    public void KeyChangeRefusesAReservedOrBoundKey()
    {
        Play.Boot();
        // W is refused as a reserved key, then G is refused because the plank already uses it.
        Play.Run("click SettingsButton", "frames 1", "click ChangeStickKeyButton", "press W", "frames 1", "release W", "frames 1", "press G", "frames 1", "release G");
        Assert.Equal("Tato klávesa je již pøiøazená, zvolte jinou.", Text("KeyPromptText"));
        Assert.Equal("F", Text("StickKeyText"));
        // Neither refusal saves anything, so the stick stays on its default.
        Assert.False(PlayerPrefs.HasKey("SpawnStickKey"));
    }

    [Fact]
    public void LeaderboardPagesStopAtBothEnds()
    {
        LeaderboardsService.Instance = new LeaderboardsService();
        for (int i = 0; i < 4; i++)
        {
            SignUp(Unique());
            AddScore("Level1_leaderboard", i);
        }
        Play.Run("click LeaderboardButton", "frames 1");
        // On the first page, the previous button is disabled.
        Assert.Contains("PreviousPageButton is not interactable", Play.Run("click PreviousPageButton"));
        var output = Play.Run("click NextPageButton", "frames 1", "click NextPageButton");
        // The second page starts at offset 2, which means pages of two entries. With four scores
        // it is the last page, so Next becomes disabled.
        Assert.Contains("Offset: 2", output);
        Assert.Contains("NextPageButton is not interactable", output);
        // Four texts make up two entries, each a name and a score.
        Assert.Equal(4, Entries().Length);
        Assert.True(Play.Find("PreviousPageButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void NextSceneOnTheLastLevelLoadsNothing()
    {
        Play.Boot();
        var output = Play.Run("click NextButton", "frames 1");
        // Level1 is loaded by the button; a new UI_controls then advances to Level2.
        new GameObject("Controls").AddComponent<UI_controls>().NextScene();
        output += Play.Run("frames 1");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        // Level2 is the last level, so a further NextScene leaves it active and logs no load
        // error.
        new GameObject("Controls").AddComponent<UI_controls>().NextScene();
        output += Play.Run("frames 1");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("couldn't be loaded", output);
    }

    /// <summary>
    /// Blocks on the async call; the score is credited to the player signed in at that moment.
    /// </summary>
    static void AddScore(string leaderboard, double score) => LeaderboardsService.Instance.AddPlayerScoreAsync(leaderboard, score).Wait();

    /// <summary>
    /// "p" plus the first 10 hex digits of a GUID gives an 11-character name. The services keep
    /// accounts between tests, so names must not repeat.
    /// </summary>
    static string Unique() => "p" + Guid.NewGuid().ToString("N").Substring(0, 10);

    static string Text(string name) => Play.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>
    /// Collects every text under the list in hierarchy order, which pairs each name with its score.
    /// </summary>
    static string[] Entries() => Play.Find("LeaderboardList").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    /// <summary>A fresh menu on which a new player signs up; the services stay signed in as that player.</summary>
    static void SignUp(string name)
    {
        // Boot clears PlayerPrefs but not the service singletons, so the sign-in persists after
        // this returns.
        Play.Boot();
        Play.Run("set NameInput " + name, "set PasswordInput pw", "click SignUpButton");
    }
}
