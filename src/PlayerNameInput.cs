using TMPro;
using UnityEngine;

public class PlayerNameInput : MonoBehaviour
{
    public TMP_InputField nameInputField; // Reference to the TMP InputField
    public GameObject nameInputPanel; // The UI panel for entering the name

    void Start()
    {
        // If a name is already stored, hide the input panel
        if (PlayerPrefs.HasKey("PlayerName"))
        {
            nameInputPanel.SetActive(false);
            Debug.Log(PlayerPrefs.GetString("PlayerName"));
        }
        else
        {
            nameInputPanel.SetActive(true); // Show if no name is found
        }
    }

    public void SavePlayerName()
    {
        string enteredName = nameInputField.text;

        // Ensure name is not empty before saving
        if (!string.IsNullOrEmpty(enteredName))
        {
            PlayerPrefs.SetString("PlayerName", enteredName);
            PlayerPrefs.Save();

            nameInputPanel.SetActive(false); // Hide panel after saving
        }
        else
        {
            Debug.LogError("Player name cannot be empty!");
        }
    }
}
