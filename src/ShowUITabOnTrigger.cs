using System.Collections;
using UnityEngine;

public class ShowUITabOnTrigger : MonoBehaviour
{
    public GameObject uiTab; // Assign your UI Tab prefab in the Inspector
    public float displayTime = 3f; // Duration to show the UI Tab
    public string playerTag = "Player"; // Tag to detect the player

    void Start()
    {
        if (uiTab != null)
        {
            uiTab.SetActive(false); // Ensure the UI Tab is invisible at the start
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(playerTag))
        {
            uiTab.SetActive(true);
            StartCoroutine(ShowAndDestroyAfterTime(uiTab, displayTime)); // Start the coroutine
        }
    }

    IEnumerator ShowAndDestroyAfterTime(GameObject element, float time)
    {
        yield return new WaitForSeconds(time); // Wait until the time limit is reached
        Destroy(element); // Destroy the UI Tab GameObject
        Destroy(gameObject); // Destroy the script's GameObject
    }

    public IEnumerator ShowAndHideAfterTime(GameObject element, float time)
    {
        yield return new WaitForSeconds(time);
        element.SetActive(false);
    }
}
