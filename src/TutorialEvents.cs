/*
 * Runs an ordered list of tutorial steps driven by events from an ObjectGrabber, a
 * ConnectPhysicObjects found in the scene, and trigger components that call OnExternalTrigger. An
 * active step waits for its trigger, invokes onStepCompleted and advances. A passive step invokes
 * onStepCompleted as soon as it starts and advances after its delayAfterCompletion through a
 * coroutine. If an event matches the next active step while passive steps are still pending, it
 * jumps straight to that step. currentStepIndex is the single shared cursor, and every path moves
 * on through StartNextStepProperly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class TutorialEvents : MonoBehaviour
{
    [Header("Event Sources")]
    public ObjectGrabber objectGrabber; // Reference to your object grabber script
    public ConnectPhysicObjects connectPhysicObjects; // Reference to the connect script

    public List<TutorialStep> steps = new List<TutorialStep>();
    private int currentStepIndex = 0;
    private Coroutine passiveStepCoroutine;

    void Start()
    {
        // The scene lookup always replaces any ConnectPhysicObjects assigned in the inspector.
        connectPhysicObjects = FindObjectOfType<ConnectPhysicObjects>();
        if (connectPhysicObjects == null)
        {
            Debug.LogError("ConnectPhysicObjects component not found in the scene!");
            // Returning here skips RegisterEvents and the first step, though OnExternalTrigger
            // still reaches HandleEvent.
            enabled = false;
            return;
        }

        if (objectGrabber == null)
        {
            Debug.LogError("ObjectGrabber is not assigned!");
            enabled = false;  // Disable this script if required reference is missing
            return;
        }

        RegisterEvents();
        StartNextStepProperly();
    }

    void RegisterEvents()
    {
        // The handlers ignore the event arguments; each event only maps to a UnityEventTrigger
        // value.
        objectGrabber.OnObjectGrabbed.AddListener((Rigidbody rb) => HandleEvent(UnityEventTrigger.ObjectGrabbed));
        objectGrabber.OnObjectReleased.AddListener((Rigidbody rb) => HandleEvent(UnityEventTrigger.ObjectReleased));
        objectGrabber.OnStickAttached.AddListener(() => HandleEvent(UnityEventTrigger.StickAttached));
        objectGrabber.OnObjectResetRotation.AddListener(() => HandleEvent(UnityEventTrigger.ObjectResetRotation));
        objectGrabber.OnObjectManipulated.AddListener(() => HandleEvent(UnityEventTrigger.ObjectManipulated));
        objectGrabber.OnObjectScrolled.AddListener(() => HandleEvent(UnityEventTrigger.ObjectScrolled));
        objectGrabber.OnPickedUpKufer.AddListener(() => HandleEvent(UnityEventTrigger.PickedUpKufer));
        objectGrabber.OnStoredInInventory.AddListener(() => HandleEvent(UnityEventTrigger.StoredInInventory));
        objectGrabber.OnRetrievedFromInventory.AddListener(() => HandleEvent(UnityEventTrigger.RetrievedFromInventory));
        objectGrabber.OnLMBPressed.AddListener(() => HandleEvent(UnityEventTrigger.OnLMBPressed));
        objectGrabber.OnSpacePressed.AddListener(() => HandleEvent(UnityEventTrigger.OnSpacePressed));
        objectGrabber.OnStickSpawned.AddListener(() => HandleEvent(UnityEventTrigger.OnStickSpawned));
        objectGrabber.OnPlankSpawned.AddListener(() => HandleEvent(UnityEventTrigger.OnPlankSpawned));

        connectPhysicObjects.OnNailed.AddListener(() => HandleEvent(UnityEventTrigger.OnNailed));
        connectPhysicObjects.OnFailedNail.AddListener(() => HandleEvent(UnityEventTrigger.OnFailedNail));
    }

    void HandleEvent(UnityEventTrigger trigger)
    {
        // Once the cursor is past the last step, every event is ignored.
        if (currentStepIndex >= steps.Count) return;

        TutorialStep step = steps[currentStepIndex];

        if (!step.isPassive && step.trigger == trigger)
        {
            Debug.Log($"Tutorial Step Triggered On Time: {step.stepName}");
            step.onStepCompleted?.Invoke();
            currentStepIndex++;
            StartNextStepProperly();
        }
        else
        {
            // This branch runs when the current step is passive or its trigger differs. If the
            // current step is active, the scan stops on it at once and its trigger has already
            // failed to match, so only pending passive steps can be skipped. For example, with
            // steps [passive A, passive B, active C on OnNailed] and the cursor at 0, OnNailed
            // lands on index 2, invokes C's callback and moves to 3, and B's callback is never
            // invoked.
            int futureActiveIndex = currentStepIndex;
            while (futureActiveIndex < steps.Count && steps[futureActiveIndex].isPassive)
                futureActiveIndex++;

            if (futureActiveIndex < steps.Count && steps[futureActiveIndex].trigger == trigger)
            {
                Debug.Log($"[TutorialEvents] Skipping to future active step: {steps[futureActiveIndex].stepName}");

                // Cancel passive delay if active
                if (passiveStepCoroutine != null)
                {
                    // Otherwise the running delay would advance the cursor again after the jump.
                    StopCoroutine(passiveStepCoroutine);
                    passiveStepCoroutine = null;
                }

                currentStepIndex = futureActiveIndex;
                steps[currentStepIndex].onStepCompleted?.Invoke();
                currentStepIndex++;

                StartNextStepProperly();
            }
        }
    }

    void StartNextStepProperly()
    {
        if (currentStepIndex >= steps.Count) return;

        TutorialStep step = steps[currentStepIndex];

        if (step.isPassive)
        {
            Debug.Log($"Passive Step Started: {step.stepName}");
            // Passive steps fire their callback when they start, not after the wait.
            step.onStepCompleted?.Invoke();

            // Stopping any earlier delay keeps a single coroutine advancing the cursor.
            if (passiveStepCoroutine != null)
            {
                StopCoroutine(passiveStepCoroutine);
            }

            passiveStepCoroutine = StartCoroutine(PassiveStepDelay(step.delayAfterCompletion));
        }
        else
        {
            StartCurrentStep();
        }
    }

    private void StartCurrentStep()
    {
        if (currentStepIndex < steps.Count)
        {
            Debug.Log($"Tutorial Step Started: {steps[currentStepIndex].stepName}");
        }
    }

    /// <summary>
    /// Each passive delay ends by starting the next step, so a run of passive steps plays in order,
    /// each with its own delay.
    /// </summary>
    private IEnumerator PassiveStepDelay(float delay)
    {
        Debug.Log($"[TutorialEvents] Waiting {delay} seconds for passive step...");
        yield return new WaitForSeconds(delay);
        currentStepIndex++;
        StartNextStepProperly();
    }

    /// <summary>
    /// Entry point for TutorialTriggerBase subclasses, following the same matching rules as the
    /// grabber events.
    /// </summary>
    public void OnExternalTrigger(UnityEventTrigger trigger)
    {
        HandleEvent(trigger);
    }

    void OnDestroy()
    {
        // RemoveAllListeners clears every runtime listener on these events, including ones other
        // components added; inspector-assigned listeners stay.
        if (objectGrabber == null || connectPhysicObjects == null) return;
        objectGrabber.OnObjectGrabbed.RemoveAllListeners();
        objectGrabber.OnObjectReleased.RemoveAllListeners();
        objectGrabber.OnStickAttached.RemoveAllListeners();
        objectGrabber.OnObjectResetRotation.RemoveAllListeners();
        objectGrabber.OnObjectManipulated.RemoveAllListeners();
        objectGrabber.OnObjectScrolled.RemoveAllListeners();
        objectGrabber.OnPickedUpKufer.RemoveAllListeners();
        objectGrabber.OnStoredInInventory.RemoveAllListeners();
        objectGrabber.OnRetrievedFromInventory.RemoveAllListeners();
        objectGrabber.OnLMBPressed.RemoveAllListeners();
        objectGrabber.OnSpacePressed.RemoveAllListeners();
        objectGrabber.OnStickSpawned.RemoveAllListeners();
        objectGrabber.OnPlankSpawned.RemoveAllListeners();


        connectPhysicObjects.OnNailed.RemoveAllListeners();
        connectPhysicObjects.OnFailedNail.RemoveAllListeners();

    }
}

/// <summary>
/// One tutorial entry. delayAfterCompletion is read only for passive steps, and trigger only for
/// active ones.
/// </summary>
[System.Serializable]
public class TutorialStep
{
    public string stepName;
    public UnityEventTrigger trigger;
    public UnityEvent onStepCompleted;

    [Tooltip("Time to wait after this step completes (in seconds)")]
    public float delayAfterCompletion = 0f;

    [Tooltip("If true, this step is just for visuals or instructions and doesn't wait for user input")]
    public bool isPassive = false;
}
