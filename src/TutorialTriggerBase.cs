/*
 * Base for tutorial trigger components: it finds a TutorialEvents in the scene when none is
 * assigned and forwards triggerType to it when a subclass calls NotifyTutorialManager.
 */
using UnityEngine;


public abstract class TutorialTriggerBase : MonoBehaviour
{
    public TutorialEvents tutorialEvents;                    // Reference to the tutorial manager
    public UnityEventTrigger triggerType;                    // The type of tutorial event to trigger

    /// <summary>
    /// Subclasses that override Awake must call this base method to keep the scene lookup.
    /// </summary>
    protected virtual void Awake()
    {
        if (tutorialEvents == null)
        {
            tutorialEvents = FindFirstObjectByType<TutorialEvents>();
        }
    }

    protected void NotifyTutorialManager()
    {
        if (tutorialEvents != null)
        {
            tutorialEvents.OnExternalTrigger(triggerType);
        }
        else
        {
            Debug.LogWarning("No TutorialManager found for " + gameObject.name);
        }
    }
}
