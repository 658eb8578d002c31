/*
 * Lets the player rebind the stick and plank spawn keys and persists them in PlayerPrefs. Start
 * loads the saved keys, defaulting to F and G. A Start…KeyChange button sets a waiting flag, and
 * OnGUI then captures the next key event. Keys already bound, or in the reserved movement list,
 * are refused.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class KeybindSetter : MonoBehaviour
{
    public TMP_Text stickKeyText;
    public TMP_Text plankKeyText;
    public TMP_Text promptText;

    private bool waitingForStickKey = false;
    private bool waitingForPlankKey = false;

    /// <summary>
    /// Keyed by "Stick" and "Plank". Used both for duplicate checks and as the source of truth
    /// while the menu is open.
    /// </summary>
    private Dictionary<string, KeyCode> keyBindings = new Dictionary<string, KeyCode>();
    /// <summary>
    /// These keys can never be bound to either action.
    /// </summary>
    private List<KeyCode> reservedKeys = new List<KeyCode> { KeyCode.A, KeyCode.W, KeyCode.S, KeyCode.D, KeyCode.R,};

    void Start()
    {
        // The stored string must be a KeyCode name. "F" and "G" are used when nothing is saved.
        KeyCode stickKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("SpawnStickKey", "F"));
        KeyCode plankKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("SpawnPlankKey", "G"));

        keyBindings.Add("Stick", stickKey);
        keyBindings.Add("Plank", plankKey);

        stickKeyText.text = stickKey.ToString();
        plankKeyText.text = plankKey.ToString();
        promptText.text = "";
    }

    public void StartStickKeyChange()
    {
        waitingForStickKey = true;
        promptText.text = "Stisknìte novou klávesu pro Stick";
    }

    public void StartPlankKeyChange()
    {
        waitingForPlankKey = true;
        promptText.text = "Stisknìte novou klávesu pro Plank";
    }

    private void OnGUI()
    {
        // If both flags were set, the stick binding is filled first and the plank flag stays set
        // for the next key.
        if (waitingForStickKey || waitingForPlankKey)
        {
            Event e = Event.current;
            if (e.isKey)
            {
                // A rejected key keeps the waiting flag set, so the player can immediately try
                // another key.
                if (IsKeyAlreadyUsed(e.keyCode))
                {
                    promptText.text = "Tato klávesa je již pøiøazená, zvolte jinou.";
                    return;
                }

                if (waitingForStickKey)
                {
                    keyBindings["Stick"] = e.keyCode;
                    PlayerPrefs.SetString("SpawnStickKey", e.keyCode.ToString());
                    stickKeyText.text = e.keyCode.ToString();
                    waitingForStickKey = false;
                }
                else if (waitingForPlankKey)
                {
                    keyBindings["Plank"] = e.keyCode;
                    PlayerPrefs.SetString("SpawnPlankKey", e.keyCode.ToString());
                    plankKeyText.text = e.keyCode.ToString();
                    waitingForPlankKey = false;
                }

                PlayerPrefs.Save();
                promptText.text = "Klávesa pøiøazena.";
            }
        }
    }

    /// <summary>
    /// Checks every current binding, so pressing the key already assigned to the same action is
    /// also refused.
    /// </summary>
    private bool IsKeyAlreadyUsed(KeyCode key)
    {
        if (keyBindings.ContainsValue(key))
        {
            return true;
        }
        if (reservedKeys.Contains(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Writes the defaults to both the dictionary and PlayerPrefs and updates the labels. It leaves
    /// any waiting flag untouched.
    /// </summary>
    public void ResetToDefault()
    {
        keyBindings["Stick"] = KeyCode.F;
        keyBindings["Plank"] = KeyCode.G;

        PlayerPrefs.SetString("SpawnStickKey", KeyCode.F.ToString());
        PlayerPrefs.SetString("SpawnPlankKey", KeyCode.G.ToString());
        PlayerPrefs.Save();

        stickKeyText.text = KeyCode.F.ToString();
        plankKeyText.text = KeyCode.G.ToString();

        promptText.text = "Nastavení resetováno.";
    }
}
