/*
 * Plays a wood impact sound at the first contact point when two objects carrying this component
 * collide, choosing hard, medium or soft by relative speed against three thresholds. Collisions
 * with anything that lacks the component are ignored, and the slower of the pair returns early so
 * one impact is not heard twice.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class WoodObjectCollision : MonoBehaviour
{
    public bool nailed = false;
    
    [Header("Collision Sound Settings")]
    public float softCollisionThreshold = 1f;
    public float mediumCollisionThreshold = 3f;
    public float hardCollisionThreshold = 6f;

    private AudioManager audioManager;
    private Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        audioManager = FindFirstObjectByType<AudioManager>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<WoodObjectCollision>() == null)
        {
            return;
        }

        // Ties are not broken: with equal speeds, both objects play a sound.
        if (rb.linearVelocity.sqrMagnitude < collision.gameObject.GetComponent<WoodObjectCollision>().rb.linearVelocity.sqrMagnitude)
        {
            return;
        }

        float impactSpeed = collision.relativeVelocity.magnitude;

        // Thresholds are checked from hardest down; with the defaults 1, 3 and 6, a speed of 4
        // gives medium and a speed below 1 plays nothing.
        if (impactSpeed >= hardCollisionThreshold)
        {
            audioManager.PlayRandomAtPosition("WoodImpactHard", collision.GetContact(0).point, 1f);
        }
        else if (impactSpeed >= mediumCollisionThreshold)
        {
            audioManager.PlayRandomAtPosition("WoodImpactMedium", collision.GetContact(0).point, 1f);
        }
        else if (impactSpeed >= softCollisionThreshold)
        {
            audioManager.PlayRandomAtPosition("WoodImpactSoft", collision.GetContact(0).point, 1f);
        }
    }
}
