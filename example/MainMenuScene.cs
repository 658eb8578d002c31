// The MainMenu scene, built in code as the engine would load it.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

public static class MainMenuScene
{
    /// <summary>
    /// Builds the main menu's objects and wires their buttons in a single pass.
    /// </summary>
    public static void Build()
    {
        Obj("Main Camera").Add<Camera>().tag = "MainCamera";
        var canvas = Ui("Canvas", null);
        canvas.Add<Canvas>();
        // This one UI_controls on the canvas serves Play, Next, Restart and Quit.
        var controls = canvas.Add<UI_controls>();
        var menu = Ui("Menu", canvas);

        var login = Ui("LogInMenu", menu);
        // Login fields and buttons step down by 50 from y 400 to y 200.
        var nameField = Input("NameInput", login, 400);
        var passwordField = Input("PasswordInput", login, 350);
        passwordField.contentType = TMP_InputField.ContentType.Password;
        var signUp = Button("SignUpButton", login, 300, label: "Sign up");
        var signIn = Button("SignInButton", login, 250, label: "Sign in");
        var error = Text("ErrorText", login, "", 200);
        // Parented to the menu, not the login panel, and hidden until used.
        var success = Text("SuccessMessage", menu, "", 450);
        success.gameObject.SetActive(false);

        var namePanel = Ui("PlayerNamePanel", menu);
        // The input field is created inside the setup so that it becomes the component's
        // nameInputField.
        var playerName = namePanel.Add<PlayerNameInput>(p => { p.nameInputField = Input("PlayerNameField", namePanel, 150); p.nameInputPanel = namePanel; });
        Button("SaveNameButton", namePanel, 100, playerName.SavePlayerName, "Save name");

        // Play loads Level1 by name, while Next and Restart go through controls.
        Button("PlayButton", menu, 50, () => controls.GoToScene("Level1"), "Play");
        Button("NextButton", menu, 0, controls.NextScene, "Next level");
        Button("RestartButton", menu, -50, controls.RestartScene, "Restart");
        var leaderboardButton = Button("LeaderboardButton", menu, -100, null, "Leaderboards");
        leaderboardButton.gameObject.Add<IfOnlineDisableUI>(i => i.LeaderboardsButton = leaderboardButton);
        var textButton = Ui("TextButton", menu, -150).Add<Button>();
        var hover = textButton.gameObject.Add<TextHoverColor>(t =>
        {
            t.targetText = Text("TextButtonLabel", textButton.gameObject, "Leaderboards");
            t.disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        });
        var settingsButton = Button("SettingsButton", menu, -200, null, "Settings");
        var forget = Button("ForgetNameButton", menu, -250, null, "Forget name");
        forget.onClick.AddListener(forget.gameObject.Add<RemoveNameFromPlayerPrefs>().RemoveNameFromPrefs);
        Button("QuitButton", menu, -300, controls.QuitApp, "Quit");

        var item = Ui("LeaderboardItem", null);
        Text("Name", item);
        Text("Score", item);
        var board = Ui("LeaderboardPanel", canvas);
        var dropdown = Dropdown("LeaderboardDropdown", board, 300);
        board.Add<LeaderboardManager>(m =>
        {
            m.leaderboardDropdown = dropdown;
            m.leaderboardContainer = Ui("LeaderboardList", board, 200).transform;
            m.previousPageButton = Button("PreviousPageButton", board, -200, null, "Previous");
            m.nextPageButton = Button("NextPageButton", board, -250, null, "Next");
            m.itemNameTimePrefab = Host.MakePrefab(item);
            // Two scores per page, paged by the previous and next buttons.
            m.scoresPerPage = 2;
        });
        // Opens the board and selects its dropdown. The returned UI_controls is reused by the text
        // button.
        var toLeaderboard = Switch(leaderboardButton, menu, board, dropdown.gameObject);
        textButton.onClick.AddListener(toLeaderboard.SwitchCanvas);
        // Back returns to the menu and selects the leaderboard button.
        Switch(Button("LeaderboardBackButton", board, -300, null, "Back"), board, menu, leaderboardButton.gameObject);

        var settings = Ui("SettingsPanel", canvas);
        var sfx = Slider("SfxSlider", settings, 300);
        settings.Add<AudioSettingsUI>(a => { a.sfxSlider = sfx; a.musicSlider = Slider("MusicSlider", settings, 250); a.ambienceSlider = Slider("AmbienceSlider", settings, 200); });
        settings.Add<GraphicsSettings>(g =>
        {
            g.resolutionDropdown = Dropdown("ResolutionDropdown", settings, 150);
            g.qualityDropdown = Dropdown("QualityDropdown", settings, 100);
            g.fullscreenToggle = Toggle("FullscreenToggle", settings, 50);
        });
        // Sensitivity ranges from 0.1 to 10.
        settings.Add<SensitivitySliderUI>(s => { s.slider = Slider("SensitivitySlider", settings, 0, 0.1f, 10f); s.valueText = Text("SensitivityText", settings); });
        var keys = settings.Add<KeybindSetter>(k =>
        {
            k.stickKeyText = Text("StickKeyText", settings, "", -50);
            k.plankKeyText = Text("PlankKeyText", settings, "", -100);
            k.promptText = Text("KeyPromptText", settings, "", -200);
        });
        // The change buttons share y -50 and -100 with the key texts they update.
        Button("ChangeStickKeyButton", settings, -50, keys.StartStickKeyChange, "Change");
        Button("ChangePlankKeyButton", settings, -100, keys.StartPlankKeyChange, "Change");
        Button("ResetKeysButton", settings, -150, keys.ResetToDefault, "Reset");
        Switch(settingsButton, menu, settings, sfx.gameObject);
        Switch(Button("BackButton", settings, -250, null, "Back"), settings, menu, settingsButton.gameObject);
        // Both panels are hidden only after all wiring, leaving only the menu visible.
        board.SetActive(false);
        settings.SetActive(false);

        // The name field is selected first, and NextWithTab sits on the same object.
        Obj("EventSystem").Add<EventSystem>(e => e.firstSelectedGameObject = nameField.gameObject).gameObject.Add<NextWithTab>();
        // MenuMusic matches the music argument, so it gets the 120 s clip. No randomized sounds
        // are created.
        Audio(null, new[] { "Ambient", "MenuMusic", "HighWind" }, new string[0], "MenuMusic").gameObject.Add<PlaySoundOnStart>();
        var auth = Obj("Authentication").Add<Authentication>(a =>
        {
            a.LogInMenu = login; a.errorText = error; a.successMessage = success;
            a.nameInputField = nameField; a.passwordInputField = passwordField;
            a.ifNotOnline = leaderboardButton; a.textHoverColor = hover;
        });
        signUp.onClick.AddListener(auth.SignUp);
        signIn.onClick.AddListener(auth.SignIn);
    }

    /// <summary>
    /// Adds a UI_controls to the button's own object that swaps from one panel to another and
    /// selects a given object. It is returned so other buttons can share its SwitchCanvas.
    /// </summary>
    static UI_controls Switch(Button button, GameObject from, GameObject to, GameObject select)
    {
        var c = button.gameObject.Add<UI_controls>(u => { u.canvas1 = from; u.canvas2 = to; u.buttonToSelectOnCanvas2 = select; });
        button.onClick.AddListener(c.SwitchCanvas);
        return c;
    }
}
