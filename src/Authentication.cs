/*
 * Handles player sign-up and sign-in against Unity Authentication and syncs leaderboard times into
 * PlayerPrefs. Awake first builds the leaderboard ID list and applies the remembered online state
 * to the UI. It then initializes Unity Services and subscribes logging handlers. UI buttons call
 * SignUp or SignIn, which run only after initialization succeeded. A successful login sets the
 * static LoggedIn and PlayerID, greys or enables the online-only controls through
 * ApplyOnlineState, and hides the login menu. Sign-in also pushes the username as the player name
 * and copies each level's best leaderboard time into PlayerPrefs.
 */
using UnityEngine;
using TMPro;
using Unity.Services.Authentication;
using UnityEngine.UI;
using Unity.Services.Core;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Unity.Services.Leaderboards;
using System.Threading.Tasks;

public class Authentication : MonoBehaviour
{

    [SerializeField] public GameObject LogInMenu;
    [SerializeField] public TextMeshProUGUI errorText;
    [SerializeField] public TextMeshProUGUI successMessage;
    [SerializeField] public TMP_InputField nameInputField;
    [SerializeField] public TMP_InputField passwordInputField;
    [SerializeField] public Button ifNotOnline;
    /// <summary>
    /// Static so other scripts and later scene loads share the same list. Each entry is a scene
    /// name with "_leaderboard" appended, in the order LevelSorting returns.
    /// </summary>
    public static string[] leaderboardsIds;
    /// <summary>
    /// Static so the login state survives reloading this scene. Awake re-applies it to the UI
    /// before services finish initializing.
    /// </summary>
    public static bool LoggedIn;

    [Header("Text-only 'button' handler")]
    public TextHoverColor textHoverColor;


    /// <summary>
    /// Set only after InitializeAsync completes without throwing. SignUp and SignIn refuse to call
    /// the service while it is false.
    /// </summary>
    private bool Initialized;
    /// <summary>
    /// Copied from the service after a successful sign-up or sign-in. It stays null until then.
    /// </summary>
    public static string PlayerID;


    private async void Awake()
    {
        // Build leaderboard IDs from LevelSorting so they stay in the correct order
        // and match how scenes are named. This avoids scene-ordering interference.
        if (LevelSorting.Instance != null)
        {
            // For example, a scene named "Level1" gives the ID "Level1_leaderboard".
            // SynchronizePlayerPrefsWithCurrentPlayerScores strips the suffix again to get the
            // PlayerPrefs key.
            leaderboardsIds = LevelSorting.Instance.GetAllSceneNames()
                .ConvertAll(x => x + "_leaderboard").ToArray();
        }
        else
        {
            // An empty array rather than null, so the sync step finds no boards and returns early.
            leaderboardsIds = new string[0];
            Debug.LogWarning("LevelSorting.Instance is null in Authentication.Awake(). Make sure the ScriptableObject exists in Resources/LevelSorting.asset");
        }

        // Apply current connection state
        ApplyOnlineState(LoggedIn);

        // If initialization throws, the error is only logged. Initialized stays false and events
        // are not subscribed, so later login attempts show the "not initialized" message.
        try
        {
            Debug.Log("Initializing Unity Services...");
            await UnityServices.InitializeAsync();
            Initialized = true;
            // Runs only after InitializeAsync, because AuthenticationService.Instance needs
            // initialized services.
            SetupEvents();
            Debug.Log("Unity Services Initialized.");
        }
        catch (Exception e)
        {
            Debug.LogError($"Failed to initialize Unity Services: {e.Message}");
        }
    }
    /// <summary>
    /// The handlers only log. UI changes happen in the sign-up and sign-in methods, not here.
    /// </summary>
    private void SetupEvents()
    {
        AuthenticationService.Instance.SignedIn += () => {
            Debug.Log($"PlayerID: {AuthenticationService.Instance.PlayerId}");
        };

        AuthenticationService.Instance.SignInFailed += (err) => {
            Debug.LogError($"SignIn Failed: {err}");
        };

        AuthenticationService.Instance.SignedOut += () => {
            Debug.Log("Player signed out.");
        };

        AuthenticationService.Instance.Expired += () => {
            Debug.Log("Player session could not be refreshed and expired.");
        };
    }
    /// <summary>
    /// Intended as a UI button callback, hence async void. It reads the current text of both input
    /// fields at click time.
    /// </summary>
    public async void SignUp()
    {


        if (Initialized)
        {
            await SignUpWithUsernamePasswordAsync(nameInputField.text, passwordInputField.text);
        }
        else
        {
            ShowErrorMessage("Unity Services are not initialized.");
        }
    }

    public async void SignIn()
    {
        if (Initialized)
        {
            await SignInWithUsernamePasswordAsync(nameInputField.text, passwordInputField.text);
        }
        else
        {
            ShowErrorMessage("Unity Services are not initialized.");
        }




    }


    /// <summary>
    /// A successful sign-up also leaves the player signed in, so it applies the same logged-in UI
    /// state as sign-in. It does not sync leaderboard times.
    /// </summary>
    async Task SignUpWithUsernamePasswordAsync(string username, string password)
    {
        try
        {
            await AuthenticationService.Instance.SignUpWithUsernamePasswordAsync(username, password);
            Debug.Log("Sign-up successful for username: " + username);

            if (successMessage != null)
            {
                successMessage.gameObject.SetActive(true);
                successMessage.text = $"Signed in as {username}";
            }

            // Runs before the later awaited call. If GetPlayerNameAsync throws, the player is
            // still marked logged in while the error text is shown.
            LoggedIn = true;
            ApplyOnlineState(true);
            LogInMenu?.SetActive(false);
            PlayerID = AuthenticationService.Instance.PlayerId;

            string newName = await AuthenticationService.Instance.GetPlayerNameAsync();
            Debug.Log("Submitted Username: " + newName);
        }
        catch (RequestFailedException ex)
        {
            // A 409 code is reported as a duplicate username. Any other request failure shows the
            // raw exception message.
            if (ex.ErrorCode == 409) // Conflict error for duplicate username
            {
                ShowErrorMessage("Username already exists. Please choose a different username.");
                Debug.LogWarning("Sign-up failed: " + ex.Message);
            }
            else
            {
                ShowErrorMessage("Sign-up error: " + ex.Message);
                Debug.LogException(ex);
            }
        }
        catch (Exception ex)
        {
            ShowErrorMessage("Unexpected error: " + ex.Message);
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Order after the service call: show success text, mark logged in, update the UI, store
    /// PlayerID, set the player name, then sync scores. Any exception in the later awaits is caught
    /// below, after the logged-in state is already set.
    /// </summary>
    async Task SignInWithUsernamePasswordAsync(string username, string password)
    {
        try
        {
            await AuthenticationService.Instance.SignInWithUsernamePasswordAsync(username, password);
            Debug.Log("Sign-in successful for username: " + username);

            // Show success message
            if (successMessage != null)
            {
                successMessage.gameObject.SetActive(true);
                successMessage.text = $"Signed in as {username}";
            }

            LoggedIn = true;
            ApplyOnlineState(true);
            LogInMenu?.SetActive(false);
            PlayerID = AuthenticationService.Instance.PlayerId;

            // Makes the leaderboard display name match the typed username.
            await AuthenticationService.Instance.UpdatePlayerNameAsync(username);

            // Runs last so leaderboard reads happen under the signed-in player.
            await SynchronizePlayerPrefsWithCurrentPlayerScores();
        }
        catch (RequestFailedException ex)
        {
            ShowErrorMessage("Sign-in failed: " + ex.Message);
            Debug.LogWarning("Sign-in error: " + ex.Message);
        }
        catch (Exception ex)
        {
            ShowErrorMessage("Unexpected error: " + ex.Message);
            Debug.LogException(ex);
        }
    }





    /// <summary>
    /// Writes to the on-screen label only when it is assigned. The message goes to the console
    /// warning log in that case too.
    /// </summary>
    public void ShowErrorMessage(string message)
    {
        if (errorText != null)
        {
            errorText.text = message;
            Debug.LogWarning(message);
        }
        else
        {
            Debug.LogWarning("Error TextMeshProUGUI is not assigned in the Inspector.");
        }
    }

    /// <summary>
    /// Processes boards one at a time, awaiting each call. A failure on one board does not stop the
    /// rest.
    /// </summary>
    private async Task SynchronizePlayerPrefsWithCurrentPlayerScores()
    {
        // No boards means nothing to sync. This covers the case where Awake found no LevelSorting.
        if (leaderboardsIds == null || leaderboardsIds.Length == 0)
        {

            return;
        }

        foreach (string leaderboardId in leaderboardsIds)
        {
            // Recovers the scene name used as the PlayerPrefs key. For example,
            // "Level1_leaderboard" becomes "Level1".
            string levelName = leaderboardId.Replace("_leaderboard", string.Empty);

            try
            {
                var playerEntry = await LeaderboardsService.Instance.GetPlayerScoreAsync(leaderboardId);
                if (playerEntry != null)
                {
                    // The score is treated as a time in milliseconds and truncated to a whole
                    // number.
                    long totalMilliseconds = (long)playerEntry.Score;
                    string formattedTime = FormatTimeFromMilliseconds(totalMilliseconds);
                    PlayerPrefs.SetString(levelName, formattedTime);
                    PlayerPrefs.Save();
                    Debug.Log($"Updated PlayerPrefs for {levelName} with the current player's leaderboard time: {formattedTime}");
                }
                else
                {
                    // When the entry is null, a local time is removed so PlayerPrefs mirrors the
                    // leaderboard.
                    if (PlayerPrefs.HasKey(levelName))
                    {
                        PlayerPrefs.DeleteKey(levelName);
                        PlayerPrefs.Save();
                        Debug.Log($"Removed PlayerPrefs entry for {levelName} because no score was found.");
                    }
                }
            }
            catch (Exception apiError)
            {
                Debug.LogWarning($"Failed to process leaderboard {leaderboardId}: {apiError.Message}");
                // After any failure for this board, the local time for the level is dropped and
                // the loop continues.
                PlayerPrefs.DeleteKey(levelName);
            }
        }
    }



    /// <summary>
    /// The result uses the same text format as the times stored in PlayerPrefs. Example: 125430 ms
    /// gives 2 min, 5430 % 60000 / 1000 = 5 s and 430 ms, so "02:05:430". Minutes above 99 print
    /// with more digits.
    /// </summary>
    private string FormatTimeFromMilliseconds(long milliseconds)
    {
        int minutes = (int)(milliseconds / 60000);
        int seconds = (int)((milliseconds % 60000) / 1000);
        int millis = (int)(milliseconds % 1000);
        return string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, millis);
    }

    /// <summary>
    /// Called with false or true depending on login state. It greys the online-only button and the
    /// text-only button handler together.
    /// </summary>
    private void ApplyOnlineState(bool online)
    {
        // Keep the interactable flag for non-visual behavior.
        if (ifNotOnline != null)
        {
            ifNotOnline.interactable = online;

            // Apply ColorBlock explicitly so the Button UI is unmistakably greyed/enabled.
            ColorBlock cb = ifNotOnline.colors;
            // The image tint is set directly from the button's own ColorBlock. The visual matches
            // interactable even if no transition redraws it.
            if (ifNotOnline.image != null)
            {
                ifNotOnline.image.color = online ? cb.normalColor : cb.disabledColor;
            }
        }

        // Force canvas update to ensure visual feedback is immediate
        Canvas.ForceUpdateCanvases();

        // Forward to the TextHoverColor handler
        if (textHoverColor != null)
        {
            textHoverColor.SetInteractable(online);
        }
        else
        {
            Debug.LogWarning("TextHoverColor reference not assigned in Inspector on Authentication.");
        }
    }


}
