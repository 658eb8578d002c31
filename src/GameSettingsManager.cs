using UnityEngine;

public class GameSettingsManager : MonoBehaviour
{
    // Singleton instance
    public static GameSettingsManager Instance;

    public bool enableHints = true; // Hints are shown only while this is on

    // Ensure a single instance of GameSettingsManager
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
