/*
 * Lets the player carry a suitcase in front of the camera. While it is held, Update computes a
 * target pose from the camera, using a sphere cast to pull the target back in front of obstacles.
 * FixedUpdate then moves the rigidbody toward that pose with SmoothDamp and RotateTowards through
 * MovePosition and MoveRotation. PickUp and Drop toggle the held state, collider and gravity,
 * inform the player controller and ObjectGrabber, and halve or restore sprint speed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SuitcasePickup : MonoBehaviour
{
    [Header("Settings")]
    public float sphereCastRadius = 0.3f;
    /// <summary>
    /// Both values are in camera space: the offset goes through TransformPoint and the rotation is
    /// multiplied onto the camera's rotation.
    /// </summary>
    public Vector3 suitcaseOffset = new Vector3(1.18f, -0.23f, 0.78f);
    public Vector3 suitcaseRotation = new Vector3(15.11f, -13.50f, 16.16f);
    public float pickupForce = 5f;

    [Header("Smoothing")]
    public float positionSmoothTime = 0.05f;
    public float rotationSmoothTime = 0.05f;
    /// <summary>
    /// Caps in units per second and degrees per second; they limit how fast the suitcase catches up
    /// when the player turns quickly.
    /// </summary>
    public float maxMoveSpeed = 5f;
    public float maxRotationSpeed = 90f;

    private bool isHeld;
    private Transform player;
    private FirstPersonController playerController;
    private ObjectGrabber objectGrabber;
    private Camera playerCamera;
    private Collider suitcaseCollider;
    private Rigidbody suitcaseRigidbody;

    private Vector3 velocity = Vector3.zero;
    private Vector3 angularVelocity = Vector3.zero;
    /// <summary>
    /// Despite the names, these hold the target pose computed in Update, which FixedUpdate moves
    /// toward.
    /// </summary>
    private Vector3 previousPosition;
    private Quaternion previousRotation;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerController = player.GetComponent<FirstPersonController>();
        objectGrabber = player.GetComponent<ObjectGrabber>();
        playerCamera = Camera.main;
        suitcaseCollider = GetComponent<Collider>();
        suitcaseRigidbody = GetComponent<Rigidbody>();

        // Set up the Rigidbody for smooth interpolation and continuous collision detection
        suitcaseRigidbody.interpolation = RigidbodyInterpolation.Interpolate; // Set interpolation to Interpolate
        suitcaseRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
    }

    void Update()
    {
        if (isHeld)
        {
            UpdateSuitcasePosition();
        }
    }

    void FixedUpdate()
    {
        if (isHeld)
        {
            ApplySmoothedMovement();
        }
    }

    private void UpdateSuitcasePosition()
    {
        Vector3 desiredPosition = playerCamera.transform.TransformPoint(suitcaseOffset);
        Quaternion desiredRotation = playerCamera.transform.rotation * Quaternion.Euler(suitcaseRotation);

        Vector3 direction = desiredPosition - playerCamera.transform.position;
        float distance = direction.magnitude;

        // Example: with radius 0.3, a contact 1.0 unit along the ray places the target 1.0 − 0.35
        // = 0.65 units from the camera, keeping the suitcase out of the obstacle.
        if (Physics.SphereCast(playerCamera.transform.position, sphereCastRadius, direction.normalized, out RaycastHit hit, distance))
        {
            desiredPosition = hit.point - direction.normalized * (sphereCastRadius + 0.05f);
        }

        previousPosition = desiredPosition;
        previousRotation = desiredRotation;
    }

    private void ApplySmoothedMovement()
    {
        // Smoothly move towards the target position
        Vector3 newPosition = Vector3.SmoothDamp(transform.position, previousPosition, ref velocity, positionSmoothTime, maxMoveSpeed);
        // Rotation advances at most maxRotationSpeed × fixedDeltaTime per step, e.g. 90 × 0.02 =
        // 1.8 degrees at a 50 Hz physics rate.
        Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, previousRotation, maxRotationSpeed * Time.fixedDeltaTime);

        // Apply position and rotation through MovePosition and MoveRotation only in FixedUpdate
        suitcaseRigidbody.MovePosition(newPosition);  // Update position smoothly
        suitcaseRigidbody.MoveRotation(newRotation);  // Update rotation smoothly
    }

    public void PickUp()
    {
        if (isHeld) return;

        isHeld = true;

        // Disable collider to avoid physics conflicts while holding
        suitcaseCollider.enabled = false;

        // The body stays dynamic but without gravity, and with its collider off it is moved only
        // by MovePosition and MoveRotation.
        suitcaseRigidbody.isKinematic = false;
        suitcaseRigidbody.useGravity = false;    // Disable gravity while holding

        // Reset velocity to avoid inertia issues when picked up
        suitcaseRigidbody.linearVelocity = Vector3.zero;
        suitcaseRigidbody.angularVelocity = Vector3.zero;

        // Sets the target immediately so the first FixedUpdate after pickup does not move toward a
        // stale pose.
        UpdateSuitcasePosition();

        playerController.SetHoldingSuitcase(true);
        objectGrabber.SetHoldingSuitcase(true);

        playerController.enableSprint = false;
        // Halving here and doubling in Drop restore the original value, e.g. 8 → 4 → 8. The isHeld
        // guards stop either from running twice in a row.
        playerController.sprintSpeed /= 2;

        AudioManager.Instance.PlayRandom("DarcekPickup");

        // Hide the hint for picking up the suitcase
        HintManager.Instance.HideHint(HintManager.HintType.GrabThing);
        HintManager.Instance.HideHint(HintManager.HintType.PickupKufer);

        Rigidbody playerRb = playerController.GetComponent<Rigidbody>();
        // Pushes the player down with an impulse of pickupForce (default 5).
        playerRb.AddForce(Vector3.down * pickupForce, ForceMode.Impulse);
    }

    public void Drop()
    {
        if (!isHeld) return;

        isHeld = false;

        // Enable collider on drop
        suitcaseCollider.enabled = true;

        // Set Rigidbody back to non-kinematic, enable gravity and physics
        suitcaseRigidbody.isKinematic = false;  // Kinematic OFF
        suitcaseRigidbody.useGravity = true;    // Enable gravity

        playerController.SetHoldingSuitcase(false);
        objectGrabber.SetHoldingSuitcase(false);

        playerController.enableSprint = true;
        playerController.sprintSpeed *= 2;

        AudioManager.Instance.PlayRandom("DarcekDrop");
    }
}
