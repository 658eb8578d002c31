using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintManager : MonoBehaviour
{
    private Dictionary<HintType, Coroutine> activeHintCoroutines = new Dictionary<HintType, Coroutine>();

    // Singleton instance
    public static HintManager Instance;

    public bool hintsEnabled = true; // Global flag to enable/disable hints

    // List of hints that can be displayed
    public List<HintUI> hints;

    // Dictionary for quick lookup of hints by name
    private Dictionary<HintType, GameObject> hintDictionary;

    [System.Serializable]
    public class HintUI
    {
        public HintType hintType;  // The name of the hint (e.g., "GrabThing")
        public GameObject hintObject; // The UI GameObject for the hint
    }

    // Define hint names
    public enum HintType
    {
        GrabThing,
        StickToWall,
        PickUpToInventory,
        ManipulateObject,
        PickupKufer,
        CannotSpawnWhileHoldingSuitcase,
        CannotWalkYet,
        CannotJumpWithPackage,
        CantPlaceNailHere,

    }

    // Ensure a single instance of HintManager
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

    void Start()
    {
        // Initialize the dictionary for faster lookup
        hintDictionary = new Dictionary<HintType, GameObject>();
        foreach (var hint in hints)
        {
            hintDictionary[hint.hintType] = hint.hintObject;
        }
    }

    // Method to show a hint by name
    public void ShowHint(HintType hintType)
    {
        if (hintDictionary.ContainsKey(hintType))
        {

            hintDictionary[hintType].SetActive(true);
        }
    }

    // Method to hide a hint by name
    public void HideHint(HintType hintType)
    {
        if (hintDictionary.ContainsKey(hintType))
        {
            hintDictionary[hintType].SetActive(false);
        }
    }

    // Method to show a hint for a set duration
    public void ShowHintForDuration(HintType hintType, float hideAfter)
    {
        ShowHint(hintType); // Show the hint immediately
                            // Stop any existing coroutine for this hint type
        if (activeHintCoroutines.TryGetValue(hintType, out Coroutine existing))
        {
            StopCoroutine(existing);
        }
        // Start a new coroutine to hide the hint after the duration
        Coroutine newCoroutine = StartCoroutine(HideHintAfterDelay(hintType, hideAfter));
        activeHintCoroutines[hintType] = newCoroutine;

    }

    // Coroutine to hide the hint after a specified duration
    IEnumerator<WaitForSeconds> HideHintAfterDelay(HintType hintName, float delay)
    {
        yield return new WaitForSeconds(delay);
        HideHint(hintName);
        activeHintCoroutines.Remove(hintName);

    }

}
