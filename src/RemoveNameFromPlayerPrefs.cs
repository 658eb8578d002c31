using UnityEngine;

public class RemoveNameFromPlayerPrefs : MonoBehaviour
{
    /// <summary>
    /// Removes the "PlayerName" key from PlayerPrefs.
    /// </summary>
    public void RemoveNameFromPrefs()
    {
        if (PlayerPrefs.HasKey("PlayerName"))
        {
            PlayerPrefs.DeleteKey("PlayerName");
            PlayerPrefs.Save(); // Ensure the change is saved immediately
            Debug.Log("Player name removed from PlayerPrefs.");
        }
        else
        {
            Debug.LogWarning("No player name found in PlayerPrefs to remove.");
        }
    }
}
