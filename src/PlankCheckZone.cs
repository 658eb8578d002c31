/*
 * Tracks planks tagged plankTag inside this trigger. The zone completes once any one of them stays
 * within positionThreshold of the zone's position and within rotationThreshold degrees of an
 * accepted orientation for half a second in a row. Trigger enter and exit maintain the overlap
 * list, and Update tests it and swaps the zone material. On completion the zone notifies the
 * tutorial, raises OnSatisfied and deactivates itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlankCheckZone : TutorialTriggerBase
{
    [Header("Settings")]
    public float positionThreshold = 0.05f;
    public float rotationThreshold = 5f;
    public string plankTag = "Plank";

    [Header("Visual Feedback")]
    public Renderer zoneRenderer;
    public Material defaultMaterial;
    public Material successMaterial;

    [Header("Events")]
    public UnityEvent OnSatisfied;

    private System.Collections.Generic.List<Transform> overlappingPlanks = new System.Collections.Generic.List<Transform>();
    private float timer = 0f;
    private bool isSatisfied = false;

    void Update()
    {
        if (isSatisfied) return;

        bool conditionMet = false;

        // Planks destroyed while inside stay in the list, compare equal to null and are skipped.
        foreach (var plank in overlappingPlanks)
        {
            if (plank == null) continue;

            if (IsPositionCorrect(plank.position) && IsRotationCorrect(plank.rotation))
            {
                conditionMet = true;
                break;
            }
        }

        if (conditionMet)
        {
            timer += Time.deltaTime;
            zoneRenderer.material = successMaterial;

            // The timer grows only while the condition holds on consecutive frames; any frame
            // without it, or any plank leaving, resets it to zero.
            if (timer >= 0.5f)
            {
                isSatisfied = true;
                NotifyTutorialManager();
                OnSatisfied?.Invoke();
                gameObject.SetActive(false);
            }
        }
        else
        {
            timer = 0f;
            zoneRenderer.material = defaultMaterial;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(plankTag))
        {
            if (!overlappingPlanks.Contains(other.transform))
                overlappingPlanks.Add(other.transform);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(plankTag))
        {
            overlappingPlanks.Remove(other.transform);
            timer = 0f;
            zoneRenderer.material = defaultMaterial;
        }
    }

    private bool IsPositionCorrect(Vector3 plankPosition)
    {
        return Vector3.Distance(plankPosition, transform.position) <= positionThreshold;
    }

    private bool IsRotationCorrect(Quaternion plankRotation)
    {
        Quaternion targetRot = transform.rotation;

        // The accepted orientations are the zone's rotation plus 180-degree flips about its local
        // Y axis, its local X axis, or both. For example, a plank turned 178 degrees about the
        // zone's Y axis is 2 degrees from the second entry and passes the default threshold of 5.
        Quaternion[] validRotations = new Quaternion[]
        {
            targetRot,
            targetRot * Quaternion.Euler(0, 180f, 0),
            targetRot * Quaternion.Euler(180f, 0, 0),
            targetRot * Quaternion.Euler(180f, 180f, 0)
        };

        float minAngle = Quaternion.Angle(plankRotation, validRotations[0]);
        foreach (Quaternion validRot in validRotations)
        {
            float angle = Quaternion.Angle(plankRotation, validRot);
            if (angle < minAngle)
                minAngle = angle;
        }

        return minAngle <= rotationThreshold;
    }
}
