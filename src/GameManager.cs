/*
 * Keeps a single game manager alive across scenes. It tracks money spent, per-level budgets,
 * elapsed time and restarts for the mode chosen in GameModeSettings, and shows the matching UI
 * panel. Each full scene load resets the timer, restart count and budget. It then calls RegisterUI
 * on every UIGameManagerConnector and afterwards runs SetupUI to turn the right panel on. Update
 * rewrites the money, budget and timer texts every frame. TrySpendMoney, CanAfford and Refund form
 * the spending interface, and a coroutine started once starts background music after random
 * pauses.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("Game Mode")]
    public GameMode currentGameMode;

    // ----- Currency Mode -----
    public TextMeshProUGUI moneyText;
    public int TotalMoneySpent { get; private set; }

    [Header("Currency System")]
    public int stickCost = 10;
    public int plankCost = 15;

    [Header("UI Panels")]
    public GameObject currencyModeUI;
    public GameObject speedModeUI;
    public GameObject budgetModeUI;

    public int RestartCount => restartCount;

    // ----- Speed Mode -----
    [Header("Speed Mode")]
    public TextMeshProUGUI timerText;
    /// <summary>
    /// Seconds since the last Start or full scene load.
    /// </summary>
    public float ElapsedTime => Time.time - startTime;

    // ----- Budget Mode -----
    [Header("Budget UI")]
    public TextMeshProUGUI budgetText;

    [Header("Level Budgets")]
    public LevelBudget[] levelBudgets;

    [Header("Budget Mode")] public TextMeshProUGUI budgetWarningText;
    public int CurrentBudget => currentBudget;
    /// <summary>
    /// The spending limit in budget mode, filled by SetLevelBudget.
    /// </summary>
    private int currentBudget;

    // ----- Restarty -----
    [Header("Events")]
    public UnityEvent OnGameRestarted;
    private int restartCount = 0;

    private float startTime;

    // A coroutine used to randomly play background music at different time intervals
    private Coroutine musicCoroutine;

    [Header("Music")]
    public string backgroundMusicName = "BackgroundTrack";
    /// <summary>
    /// The range in seconds from which each pause before retrying the music is drawn.
    /// </summary>
    public float minDelay = 20f;
    public float maxDelay = 60f;
    void Awake()
    {
        // A second manager arriving with a new scene destroys itself, so the first instance and
        // its references persist.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnSceneLoaded;

        currentGameMode = GameModeSettings.SelectedGameMode;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void Start()
    {
        Debug.Log($"[GameManager] Game mode při startu scény: {currentGameMode}");
        // Start runs once for the persistent instance, so the music coroutine is started only
        // once; later scenes are handled in OnSceneLoaded.
        startTime = Time.time;

        switch (currentGameMode)
        {
            case GameMode.CurrencyMode:
                TotalMoneySpent = 0;
                break;
            case GameMode.BudgetMode:
                TotalMoneySpent = 0;
                SetLevelBudget();
                break;
        }

        SetupUI();

        WarmUpMusic();

        // Start the coroutine that plays background music at random intervals
        musicCoroutine = StartCoroutine(MusicPlayRoutine());
    }

    void Update()
    {
        if (Instance == null)
        {
            return;
        }

        if (currentGameMode == GameMode.CurrencyMode || currentGameMode == GameMode.BudgetMode)
        {
            if (moneyText != null)
                moneyText.text = $"{TotalMoneySpent}$";
        }

        if (currentGameMode == GameMode.BudgetMode)
        {
            if (budgetText != null)
            {
                // Example: a budget of 100 with 35 spent shows "Budget Left: 65$".
                int remaining = currentBudget - TotalMoneySpent;
                budgetText.text = $"Budget Left: {remaining}$";
            }
        }

        if (currentGameMode == GameMode.SpeedMode)
        {
            if (timerText != null)
                timerText.text = $"Time: {ElapsedTime:F2}s";
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log($"[GameManager] Scene loaded: {scene.name}, mode: {mode}");

        // Only full scene loads reset state; additive loads keep the timer, restarts and budget.
        if (mode == LoadSceneMode.Single)
        {
            restartCount = 0;
            startTime = Time.time;

            // Reset budget pokud je v tomto módu
            if (currentGameMode == GameMode.BudgetMode)
            {
                SetLevelBudget();
            }

            StartCoroutine(DelayedSetupAfterSceneLoad());
        }
    }

    IEnumerator DelayedSetupAfterSceneLoad()
    {
        // Čekáme 3 framy, aby se všechny objekty stihly aktivovat
        for (int i = 0; i < 3; i++)
        {
            yield return null;
        }

        // Aktivuj všechny neaktivní UIGameManagerConnector v nové scéně
        UIGameManagerConnector[] connectors = Object.FindObjectsOfType<UIGameManagerConnector>(true);
        foreach (var conn in connectors)
        {
            conn.RegisterUI();
        }

        // Dej čas aktivním UI připojit se (volitelně menší čekání)
        yield return new WaitForSeconds(0.1f);

        // Teď už zavolej setup UI
        SetupUI();
    }

    // Volá se po registraci UI z UIGameManagerConnector
    public void OnUIReady()
    {
        StartCoroutine(DelayedSetupUI());
    }

    IEnumerator DelayedSetupUI()
    {
        // Dej čas na to, aby všechny UI objekty byly plně připojeny
        yield return new WaitForSeconds(0.2f);

        SetupUI();
    }

    public void SetGameMode(GameMode selectedMode)
    {
        currentGameMode = selectedMode;
    }

    public void RegisterRestart()
    {
        restartCount++;
        OnGameRestarted?.Invoke();
    }

    /// <summary>
    /// In budget mode a purchase is refused if it would go over the limit; with a budget of 100 and
    /// 90 spent, 15 is refused. Other modes always accept.
    /// </summary>
    public bool TrySpendMoney(int amount)
    {
        if (currentGameMode == GameMode.BudgetMode && TotalMoneySpent + amount > currentBudget)
        {
            Debug.Log("Budget limit exceeded! Cannot spend more.");

            if (budgetWarningText != null)
                budgetWarningText.gameObject.SetActive(true);

            return false;
        }

        TotalMoneySpent += amount;

        if (budgetWarningText != null)
            budgetWarningText.gameObject.SetActive(false);

        return true;
    }
    
    public bool CanAfford(int cost)
    {
        // The same test as TrySpendMoney without spending or touching the warning; reaching the
        // budget exactly is allowed.
        return currentGameMode != GameMode.BudgetMode || (TotalMoneySpent + cost <= currentBudget);
    }

    public void Refund(int amount)
    {
        // Spent money never goes below zero: 10 spent minus a refund of 15 leaves 0.
        TotalMoneySpent -= amount;
        if (TotalMoneySpent < 0)
            TotalMoneySpent = 0;

        if (budgetText != null)
        {
            int remaining = CurrentBudget - TotalMoneySpent;
            budgetText.text = $"Budget Left: {remaining}$";
        }
    }

    [System.Serializable]
    public class LevelBudget
    {
        public string levelName;
        public int budget;
    }

    void SetLevelBudget()
    {
        // Budgets are matched to the active scene by exact name; without a match the first entry
        // is used, or 100 if the array is empty.
        string sceneName = SceneManager.GetActiveScene().name;

        bool found = false;
        foreach (var lb in levelBudgets)
        {
            if (lb.levelName == sceneName)
            {
                currentBudget = lb.budget;
                Debug.Log($"Budget for level {sceneName} is {currentBudget}$");
                found = true;
                break;
            }
        }

        if (!found)
        {
            currentBudget = (levelBudgets.Length > 0) ? levelBudgets[0].budget : 100;
            Debug.LogError($"No budget set for level {sceneName}. Using {(levelBudgets.Length > 0 ? "first budget from array" : "default 100")}: {currentBudget}$");
        }

        // Each budget starts from nothing spent.
        TotalMoneySpent = 0;
    }

    /// <summary>
    /// Fills missing panel references by object name, turns every panel off, then turns on the one
    /// for the current mode.
    /// </summary>
    public void SetupUI()
    {
        // Pokud jsou UI reference null, zkus je najít podle názvu v nové scéně
        if (currencyModeUI == null)
        {
            // GameObject.Find only returns active objects, so a panel already inactive when first
            // looked up stays unassigned.
            var obj = GameObject.Find("CurrencyUI");
            if (obj != null) currencyModeUI = obj;
        }

        if (speedModeUI == null)
        {
            var obj = GameObject.Find("SpeedUI");
            if (obj != null) speedModeUI = obj;
        }

        if (budgetModeUI == null)
        {
            var obj = GameObject.Find("BudgetUI");
            if (obj != null) budgetModeUI = obj;
        }


        // Vypni všechny UI
        if (currencyModeUI != null) currencyModeUI.SetActive(false);
        if (speedModeUI != null) speedModeUI.SetActive(false);
        if (budgetModeUI != null) budgetModeUI.SetActive(false);

        switch (currentGameMode)
        {
            case GameMode.CurrencyMode:
                if (currencyModeUI != null) currencyModeUI.SetActive(true);
                break;
            case GameMode.SpeedMode:
                if (speedModeUI != null) speedModeUI.SetActive(true);
                break;
            case GameMode.BudgetMode:
                if (budgetModeUI != null) budgetModeUI.SetActive(true);
                if (budgetText != null) budgetText.gameObject.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// This coroutine is used to play background music at random intervals.
    /// </summary>
    private IEnumerator MusicPlayRoutine()
    {
        while (true)
        {
            // Waits a random time, then starts the track only if it isn't already playing; the
            // loop never ends.
            float delay = Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(delay);

            Sound s = System.Array.Find(AudioManager.Instance.sounds, sound => sound.name == backgroundMusicName);
            if (s != null)
            {
                if (!s.source.isPlaying)
                {
                    AudioManager.Instance.Play(backgroundMusicName);
                }
                else
                {
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Plays and pauses the track at near-zero volume, then rewinds it and restores its configured
    /// volume.
    /// </summary>
    private void WarmUpMusic()
    {
        Sound s = System.Array.Find(AudioManager.Instance.sounds, sound => sound.name == backgroundMusicName);
        if (s != null && s.source != null && s.clip != null)
        {
            // Nastav malé volume (nebo clověka uslyší ticho)
            s.source.volume = 0.001f;

            // Spusť a okamžitě pause
            s.source.Play();
            s.source.Pause();

            // Nastav startovní čas na 0 (aby se po spuštění hudba nepřehrála až po pause pozici)
            s.source.time = 0f;

            // Vrať zpět skutečné volume
            s.source.volume = s.volume;
        }
    }

    /// <summary>
    /// Registered references are used by SetupUI in place of its search by name.
    /// </summary>
    public void RegisterCurrencyUI(GameObject ui) => currencyModeUI = ui;
    public void RegisterSpeedUI(GameObject ui) => speedModeUI = ui;
    public void RegisterBudgetUI(GameObject ui) => budgetModeUI = ui;

    public void RegisterMoneyText(TextMeshProUGUI text) => moneyText = text;
    public void RegisterTimerText(TextMeshProUGUI text) => timerText = text;
    public void RegisterBudgetText(TextMeshProUGUI text) => budgetText = text;
}
