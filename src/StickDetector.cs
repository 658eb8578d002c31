/*
 * Every frame looks around castOrigin for colliders tagged "Stick" whose object position is within
 * castDistance and whose Rigidbody is kinematic. It raises OnStickFound and notifies the tutorial
 * for the first such hit.
 */
using UnityEngine;
using UnityEngine.Events;

public class StickDetector : TutorialTriggerBase
{
    [Header("Detection Settings")]
    public Transform castOrigin;               // Assign in inspector
    public float castRadius = 0.5f;
    public float castDistance = 3f;

    [Header("Events")]
    public UnityEvent OnStickFound;

    void Update()
    {
        DetectSticks();
    }

    void DetectSticks()
    {
        if (castOrigin == null)
            return;

        Collider[] hits = Physics.OverlapSphere(castOrigin.position, castRadius);

        foreach (Collider hit in hits)
        {
            if (!hit.CompareTag("Stick"))
                continue;

            float distance = Vector3.Distance(castOrigin.position, hit.transform.position);
            // The sphere test uses castRadius against collider surfaces, while this check measures
            // to the hit object's transform position.
            if (distance > castDistance)
                continue;

            Rigidbody rb = hit.GetComponent<Rigidbody>();
            if (rb != null && rb.isKinematic)
            {
                // This repeats on every frame for as long as such a stick stays in range.
                OnStickFound?.Invoke();
                NotifyTutorialManager();
                break; // Stop after first found
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (castOrigin != null)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(castOrigin.position, castRadius);
        }
    }
}
