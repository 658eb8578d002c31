/*
 * Shows one page at a time of a Unity Leaderboards board chosen from a dropdown. Start begins
 * service sign-in, wires the dropdown and page buttons, then fills the dropdown from the
 * LevelSorting asset and fetches the first board. Each fetch reads the shared offset and selected
 * id, requests scoresPerPage entries, rebuilds the result rows and sets the page buttons from the
 * returned total. isFetchingScores keeps one request in flight at a time.
 */
using System;
using System.Collections.Generic;
using Unity.Services.Core;
using Unity.Services.Authentication;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Unity.Services.Leaderboards;
using Unity.Services.Leaderboards.Models;

public class LeaderboardManager : MonoBehaviour
{
    [Header("UI References")]
    public TMP_Dropdown leaderboardDropdown; // Dropdown to select leaderboard
    public Button previousPageButton, nextPageButton; // Pagination buttons
    public Transform leaderboardContainer; // Parent for result items
    public GameObject itemNameTimePrefab; // Prefab for leaderboard results

    [Header("Settings")]
    public int scoresPerPage = 2; // Number of results per page
    private int offset = 0; // Track the current page
    private string selectedLeaderboardId; // Currently selected leaderboard ID
    private bool isFetchingScores = false; // Prevent overlapping requests

    void Start()
    {
        InitializeUnityServices();

        // Attach listeners
        leaderboardDropdown.onValueChanged.AddListener(OnLeaderboardSelected);
        previousPageButton.onClick.AddListener(GoToPreviousPage);
        nextPageButton.onClick.AddListener(GoToNextPage);

        // Populate dropdown with available leaderboards
        PopulateDropdownWithLeaderboards();
    }

    /// <summary>
    /// Runs as async void, so Start continues without waiting for it; failures in initialization or
    /// anonymous sign-in are only logged.
    /// </summary>
    private async void InitializeUnityServices()
    {
        try
        {
            await UnityServices.InitializeAsync();
            // Sign-in is skipped when a session already exists, so the player ID is logged only
            // after a fresh anonymous sign-in.
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
                Debug.Log("Signed in as: " + AuthenticationService.Instance.PlayerId);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to initialize Unity Services: " + ex.Message);
        }
    }

    private void PopulateDropdownWithLeaderboards()
    {
        leaderboardDropdown.ClearOptions();

        int levelCount = LevelSorting.Instance.GetLevelCount();
        List<string> allDisplayNames = new List<string>();

        for (int i = 0; i < levelCount; i++)
        {
            // Each option is the display name of the level at position i, so dropdown index i
            // matches level i in the LevelSorting list.
            allDisplayNames.Add(LevelSorting.Instance.GetDisplayName(LevelSorting.Instance.GetLevelNameAt(i)));
        }

        leaderboardDropdown.AddOptions(allDisplayNames);

        if (Authentication.leaderboardsIds.Length > 0)
        {
            OnLeaderboardSelected(0); // Fetch the first leaderboard
        }
    }

    private void OnLeaderboardSelected(int index)
    {
        // Dropdown index i picks the id at position i of Authentication.leaderboardsIds, so that
        // array is read in the same order as the dropdown options.
        selectedLeaderboardId = Authentication.leaderboardsIds[index];
        offset = 0; // Reset to first page
        FetchAndDisplayScores();
    }

    private void GoToPreviousPage()
    {
        // Checking isFetchingScores before changing offset keeps offset in step with the page
        // shown, because FetchAndDisplayScores would otherwise return early and leave offset moved
        // with no new page loaded.
        if (offset > 0 && !isFetchingScores)
        {
            offset -= scoresPerPage;
            FetchAndDisplayScores();
        }
    }

    private void GoToNextPage()
    {
        if (!isFetchingScores)
        {
            // Moving forward is limited by nextPageButton, which a fetch makes non-interactable
            // once offset plus page size reaches the total.
            offset += scoresPerPage;
            FetchAndDisplayScores();
        }
    }

    private async void FetchAndDisplayScores()
    {
        // Returns without a request while no board is selected or another fetch is still running.
        if (string.IsNullOrEmpty(selectedLeaderboardId) || isFetchingScores) return;
        isFetchingScores = true;

        try
        {
            Debug.Log($"Fetching scores for {selectedLeaderboardId}, Offset: {offset}, Limit: {scoresPerPage}");

            var options = new GetScoresOptions { Offset = offset, Limit = scoresPerPage };
            var response = await LeaderboardsService.Instance.GetScoresAsync(selectedLeaderboardId, options);

            List<LeaderboardEntry> scores = response.Results;
            DisplayScores(scores);

            // Enable/disable pagination buttons
            previousPageButton.interactable = offset > 0;
            // Example with scoresPerPage 2 and Total 5: offset 2 gives 4 < 5, so Next stays on;
            // offset 4 gives 6 < 5, false, so Next is disabled.
            nextPageButton.interactable = (offset + scoresPerPage) < response.Total;
        }
        catch (Exception ex)
        {
            Debug.LogError("Error fetching leaderboard scores: " + ex.Message);
        }

        // Cleared after the try/catch so a failed request still lets later fetches run.
        isFetchingScores = false;
    }

    private void DisplayScores(List<LeaderboardEntry> scores)
    {
        // Old rows are destroyed before new ones are added; Unity removes destroyed objects at the
        // end of the frame.
        foreach (Transform child in leaderboardContainer)
        {
            Destroy(child.gameObject);
        }

        foreach (var entry in scores)
        {

            var itemPrefab = Instantiate(itemNameTimePrefab, leaderboardContainer);
            TMP_Text[] texts = itemPrefab.GetComponentsInChildren<TMP_Text>();
            
            // Rows whose prefab has fewer than two TMP_Text components keep the prefab's own text.
            if (texts.Length >= 2)
            {
                // RemoveSuffix returns null only for a null name, which then shows as Anonymous.
                texts[0].text = RemoveSuffix(entry.PlayerName) ?? "Anonymous"; // Player name
                texts[1].text = entry.Score.ToString(); // Score
            }
        }
    }

    private string FormatTimeFromMilliseconds(long milliseconds)
    {
        // Example: 125430 ms gives 2 minutes, 5 seconds and 430 ms, formatted as 02:05:430.
        int totalMilliseconds = (int)milliseconds;

        int minutes = totalMilliseconds / 60000;  // 1 minute = 60,000 ms
        int seconds = (totalMilliseconds % 60000) / 1000;  // Get remaining seconds
        int ms = totalMilliseconds % 1000;  // Get remaining milliseconds

        return $"{minutes:00}:{seconds:00}:{ms:000}";  // Format: MM:SS:MS
    }

    string RemoveSuffix(string playerName)
    {
        if (playerName == null)
        {
            return null;
        }
        int hashIndex = playerName.IndexOf('#');
        // Needs at least one character before the '#': Ace#1234 becomes Ace, while a name starting
        // with '#' is returned whole.
        if (hashIndex > 0)
        {
            return playerName.Substring(0, hashIndex);
        }
        return playerName; // Return the original name if no '#' is found
    }



}
