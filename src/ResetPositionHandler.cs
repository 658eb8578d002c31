/*
 * Moves this object to resetTarget's position and rotation, either at once or after resetDelay
 * seconds through a coroutine. It can first set the Rigidbody's kinematic state and a
 * StickMechanics threshold.
 */
using UnityEngine;

public class ResetPositionHandler : MonoBehaviour
{
    [Header("Target Location")]
    public Transform resetTarget;

    [Header("Rigidbody Settings")]
    public bool modifyRigidbody = true;
    public bool setKinematic = true;

    [Header("Stick Mechanics")]
    public StickMechanics stickMechanics;

    [Header("Reset Delay")]
    public float resetDelay = 0f;

    private Rigidbody rb;

    void Awake()
    {
        // The Rigidbody is looked up only if modifyRigidbody is on during Awake; turning it on
        // later leaves rb null and skips the kinematic change.
        if (modifyRigidbody)
            rb = GetComponent<Rigidbody>();

        if (stickMechanics == null)
            stickMechanics = GetComponent<StickMechanics>();
    }

    public void ResetPosition()
    {
        if (resetDelay > 0f)
        {
            // Each call starts its own coroutine, so repeated calls during the delay each perform
            // a reset, and a pending reset is dropped if the object is deactivated first.
            StartCoroutine(ResetAfterDelay());
        }
        else
        {
            PerformReset();
        }
    }

    private System.Collections.IEnumerator ResetAfterDelay()
    {
        yield return new WaitForSeconds(resetDelay);
        PerformReset();
    }

    private void PerformReset()
    {
        if (resetTarget == null)
        {
            Debug.LogWarning("ResetPositionHandler: No resetTarget assigned.");
            return;
        }

        if (modifyRigidbody)
        {
            if (rb != null)
                rb.isKinematic = setKinematic;

            if (stickMechanics != null)
                stickMechanics.wallStickTreshold = 0.15f;
        }

        transform.position = resetTarget.position;
        transform.rotation = resetTarget.rotation;

        Debug.Log("ResetPositionHandler: Object position reset to target.");
    }
}
