/*
 * Counts the nails, planks and sticks used by listening to UnityEvents on ConnectPhysicObjects and
 * ObjectGrabber. It turns those counts, plus time since level load, into a score and submits the
 * score to a Unity Gaming Services leaderboard. Start subscribes the handlers and OnDestroy
 * removes them. If either dependency is missing in Start, the component disables itself without
 * subscribing. UploadScore needs Unity Services initialized and the player signed in before it
 * computes or sends anything.
 */
using UnityEngine;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.Leaderboards;

/// <summary>
/// Manages score tracking and leaderboard submission.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    [Header("Multipliers (easy to tweak)")]
    public int nailsMultiplier = 10;
    public int planksMultiplier = 5;
    public int sticksMultiplier = 2;
    public float timeMultiplier = 0.1f;

    [Header("Counts")]
    public int NailsUsed;
    public int PlanksUsed;
    public int SticksUsed;

    [Header("Dependencies")]
    public ObjectGrabber objectGrabber;
    public ConnectPhysicObjects connectPhysicObjects;

    // Derived total scores (public for other scripts)
    public int NailsTotalScore => NailsUsed * nailsMultiplier;
    public int PlanksTotalScore => PlanksUsed * planksMultiplier;
    public int SticksTotalScore => SticksUsed * sticksMultiplier;

    void Start()
    {
        if (objectGrabber == null || connectPhysicObjects == null)
        {
            Debug.LogError("ObjectGrabber or ConnectPhysicObjects not assigned in ScoreManager!");
            // Returning here skips RegisterEvents, so the counters stay at their inspector values.
            enabled = false;
            return;
        }

        RegisterEvents();
    }

    private void RegisterEvents()
    {
        connectPhysicObjects.OnNailed.AddListener(OnNailed);
        objectGrabber.OnPlankSpawned.AddListener(OnPlankSpawned);
        objectGrabber.OnStickSpawned.AddListener(OnStickSpawned);
    }

    private void OnNailed()
    {
        NailsUsed++;
        Debug.Log($"Nailed! Total nails: {NailsUsed}");
        Debug.Log($"Nails Score: {NailsTotalScore}");
    }

    private void OnPlankSpawned()
    {
        PlanksUsed++;
        Debug.Log($"Plank spawned! Total planks: {PlanksUsed}");
    }

    private void OnStickSpawned()
    {
        SticksUsed++;
        Debug.Log($"Stick spawned! Total sticks: {SticksUsed}");
    }

    public float CalculateScore()
    {
        // The multipliers turn counts into points. Example with the defaults: 3 nails, 2 planks
        // and 4 sticks after 60 seconds give 30 + 10 + 8 + 60 × 0.1 = 54.
        float finalScore =
            (NailsUsed * nailsMultiplier) +
            (PlanksUsed * planksMultiplier) +
            (SticksUsed * sticksMultiplier);
        finalScore += Time.timeSinceLevelLoad * timeMultiplier;

        Debug.Log($"Final Score: {finalScore}");
        return finalScore;
    }

    // ✅ Call this when the level is complete
    public async void UploadScore(string leaderboardId)
    {
        if (!UnityServices.State.Equals(ServicesInitializationState.Initialized))
        {
            Debug.LogWarning("Unity Services not initialized yet.");
            return;
        }

        if (!AuthenticationService.Instance.IsSignedIn)
        {
            Debug.LogWarning("Player is not signed in, cannot upload score.");
            return;
        }

        float finalScore = CalculateScore();

        try
        {
            // The score is truncated to long, so 54.9 is sent as 54. Any exception from the
            // service is caught and only logged.
            await LeaderboardsService.Instance.AddPlayerScoreAsync(leaderboardId, (long)finalScore);
            Debug.Log($"Uploaded score {finalScore} to leaderboard {leaderboardId}");
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to upload score: " + e.Message);
        }
    }

    private void OnDestroy()
    {
        // The null checks let OnDestroy run safely when Start disabled the component over a
        // missing dependency. Removing a listener that was never added does nothing.
        if (connectPhysicObjects != null)
        {
            connectPhysicObjects.OnNailed.RemoveListener(OnNailed);
        }
        if (objectGrabber != null)
        {
            objectGrabber.OnPlankSpawned.RemoveListener(OnPlankSpawned);
            objectGrabber.OnStickSpawned.RemoveListener(OnStickSpawned);
        }
    }
}
