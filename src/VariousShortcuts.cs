/*
 * Handles keyboard shortcuts for pausing and restarting, along with the pause state they share.
 * Esc and F1 toggle the same pause flag, but each key fires its own pair of UnityEvents. Pausing
 * sets the time scale to zero, frees the cursor and stops camera movement on the
 * FirstPersonController on the same GameObject; resuming reverses each of these. A static Instance
 * keeps a single copy, and LoadScene copies the GameManager's mode into GameModeSettings before
 * switching scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class VariousShortcuts : MonoBehaviour
{
    [Header("Keys")]
    public KeyCode RestartGamekey = KeyCode.Backspace;
    public KeyCode PauseKey_Esc = KeyCode.Escape;
    public KeyCode PauseKey_F1 = KeyCode.F1;

    [Header("Sounds")]
    public string buttonSoundName = "ButtonClick";
    public string startSoundName = "StartClick";

    [Header("Pause Events")]
    public UnityEvent OnPauseByEsc;
    public UnityEvent OnUnpauseByEsc;
    public UnityEvent OnPauseByF1;
    public UnityEvent OnUnpauseByF1;

    [Header("Optional References")]
    private FirstPersonController fpc;
    public AudioManager audioManager;

    private bool isPaused = false;
    public static VariousShortcuts Instance { get; private set; }
    
    private void Awake()
    {
        fpc = GetComponent<FirstPersonController>();

        // A second copy destroys its whole GameObject, not just this component; fpc is fetched
        // before this check.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Update()
    {
        // Pause hotkeys
        if (Input.GetKeyDown(PauseKey_Esc))
        {
            TogglePause(false); // false = F1 not pressed
        }
        else if (Input.GetKeyDown(PauseKey_F1))
        {
            TogglePause(true); // true = F1 pressed
        }

        // Restart game hotkey
        if (Input.GetKeyDown(RestartGamekey))
        {
            Debug.Log("Restarting game...");
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void TogglePause(bool isF1)
    {
        // The key that unpauses decides which event fires, so pausing with F1 and then pressing
        // Esc fires OnPauseByF1 followed by OnUnpauseByEsc.
        if (isPaused)
        {
            ResumeGame(isF1);
        }
        else
        {
            PauseGame(isF1);
        }
    }

    public void PauseGame(bool isF1)
    {
        isPaused = true;
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        // fpc is set in Awake, so pausing requires a FirstPersonController on this GameObject.
        fpc.cameraCanMove = false;
        
        AudioManager.Instance?.Play("PauseGame");
        
        if (isF1)
        {
            OnPauseByF1?.Invoke();
        }
        else
        {
            OnPauseByEsc?.Invoke();
        }
    }

    public void ChangeObjectTag(GameObject obj)
    {

    }

    /// <summary>
    /// Makes the same state change as PauseGame but fires no pause event.
    /// </summary>
    public void JustPauseGame()
    {
        isPaused = true;
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        AudioManager.Instance?.Play("PauseGame");
        fpc.cameraCanMove = false;
    }

    public void ResumeGame(bool isF1)
    {
        isPaused = false;
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        fpc.cameraCanMove = true;
        // SendMessage uses the default RequireReceiver option, so the controller must have a
        // method named IgnoreNextClick.
        fpc.SendMessage("IgnoreNextClick");
        
        AudioManager.Instance?.Play("ResumeGame");

        if (isF1)
        {
            OnUnpauseByF1?.Invoke();
        }
        else
        {
            OnUnpauseByEsc?.Invoke();
        }
    }

    // Force resume (for when button is clicked)
    public void ForceResume()
    {
        if (audioManager != null)
        {
            audioManager.Play(buttonSoundName);
        }

        ResumeGame(false);
        AudioManager.Instance?.Play("ResumeGame");
    }

    // Load different scene
    public void LoadScene(string sceneName)
    {
        // Play button sound
        if (audioManager != null)
        {
            audioManager.Play(buttonSoundName);
        }

        // Reset time scale before loading
        Time.timeScale = 1f;

        // Uložit aktuální herní režim před přechodem
        if (GameManager.Instance != null)
        {
            // A static value outlives the scene change, so the loaded scene can read the mode
            // back.
            GameModeSettings.SelectedGameMode = GameManager.Instance.currentGameMode;
            Debug.Log($"Saving game mode: {GameModeSettings.SelectedGameMode} before loading scene");
        }

        if (GameManager.Instance != null)
        {
            GameManager.Instance.SetupUI();
        }

        SceneManager.LoadScene(sceneName);
    }

    public void ExitGame()
    {
        Debug.Log("Exiting game...");
        Application.Quit();
    }

    private void OnDisable()
    {
        // Restores normal time if this component is disabled or destroyed while paused, for
        // example when the scene unloads.
        Time.timeScale = 1f;
    }
}
