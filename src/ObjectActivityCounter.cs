/*
 * Each frame counts how many tracked objects are inactive, or active, in the hierarchy and shows
 * that count over the number of non-null entries. When every entry matches, it fires OnAllMatch
 * and the tutorial notification. The display and the event use separate flags, so the text may
 * count inactive objects while the event waits for all of them to be active.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class ObjectActivityCounter : TutorialTriggerBase
{
    [Header("UI")]
    public TextMeshProUGUI statusText;

    [Header("Tracked Objects")]
    public List<GameObject> trackedObjects = new List<GameObject>();

    [Header("Display Settings")]
    public bool showInactiveCount = true;

    [Header("Event Settings")]
    public bool triggerWhenAllInactive = true;

    public UnityEvent OnAllMatch;
    private bool eventTriggered = false;

    void Update()
    {
        UpdateCountDisplay();
        CheckForCompletionEvent();
    }

    void UpdateCountDisplay()
    {
        if (trackedObjects == null || statusText == null)
            return;

        // Null entries are dropped from the total; for example, three entries with two inactive
        // and one missing show "2/2" when counting inactive objects.
        int totalObjects = trackedObjects.Count;
        int matchingCount = 0;

        foreach (GameObject obj in trackedObjects)
        {
            if (obj == null)
            {
                totalObjects--;
                continue;
            }

            bool isActive = obj.activeInHierarchy;

            if (showInactiveCount && !isActive)
            {
                matchingCount++;
            }
            else if (!showInactiveCount && isActive)
            {
                matchingCount++;
            }
        }

        statusText.text = $"{matchingCount}/{totalObjects}";
    }

    void CheckForCompletionEvent()
    {
        if (trackedObjects == null || trackedObjects.Count == 0)
            return;

        int totalObjects = trackedObjects.Count;
        int matchingCount = 0;

        foreach (GameObject obj in trackedObjects)
        {
            if (obj == null)
            {
                totalObjects--;
                continue;
            }

            bool isActive = obj.activeInHierarchy;

            if (triggerWhenAllInactive && !isActive)
            {
                matchingCount++;
            }
            else if (!triggerWhenAllInactive && isActive)
            {
                matchingCount++;
            }
        }

        // If every entry is null, both counts are zero and this matches. Firing happens once per
        // transition into the all-match state, and any mismatch re-arms it.
        if (matchingCount == totalObjects)
        {
            if (!eventTriggered)
            {
                eventTriggered = true;
                OnAllMatch?.Invoke();
                NotifyTutorialManager();
            }
        }
        else
        {
            eventTriggered = false;
        }
    }
}
