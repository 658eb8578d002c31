/*
 * Each frame decides whether the airborne player is pressed against a wall and, if so, cuts the
 * FirstPersonController's movementReduction to zero; otherwise it eases that value back toward 1.
 * A capsule check on grabbableMask runs first, and any collider there other than the held object
 * counts as a nearby grabbable and skips the wall check. The wall check uses a shorter capsule
 * while crouched. Gizmos show the end spheres of both capsules when their flags are set.
 */
using UnityEngine;

public class WallSlidingScript : MonoBehaviour
{
    [Header("References")]
    public Rigidbody rb;

    [Header("Layer Exclusions")]
    public LayerMask grabbableMask;
    public LayerMask collisionMask;
    /// <summary>
    /// Set in Start, and Update uses it with no null check, so the controller must be on this
    /// GameObject.
    /// </summary>
    private FirstPersonController fpc;

    [Header("Push Settings")]
    public float pushForce = 10f;
    public float downwardSpeedCap = 10f;
    public float grabbableGraceTime = 2f;
    public float pushCooldown = 0.5f;

    [Header("Overlap Settings")]
    public float checkRadius = 0.1f;
    public float Zpos1 = 0.5f, Zpos2 = -0.5f;
    public float isCrouchedZpos1 = 0.2f, isCrouchedZpos2 = -0.2f;
    
    public float ZposGrabbableCheck = 0.5f, ZposGrabbableCheck2 = -0.5f;
    public float RadiusGrabbableCheck = 0.1f;

    [Header("Movement Settings")]
    public float movementRestoreSpeed = 2f;

    public bool showWallCheck;
    public bool showGrabbableCheck;
    public bool GrabbablesNearby = false;

    private bool touchingWall = false;
    

    void Start()
    {
        fpc = GetComponent<FirstPersonController>();
    }

    void Update()
    {
        Collider[] grabbableCheck = Physics.OverlapCapsule(
            transform.position + transform.up * ZposGrabbableCheck, 
            transform.position + transform.up * ZposGrabbableCheck2, 
            RadiusGrabbableCheck, 
            grabbableMask);

        GrabbablesNearby = false;

        foreach (Collider col in grabbableCheck)
        {
            // When nothing is held, every overlap counts; otherwise only the held object is
            // ignored, so holding an object does not by itself count as a nearby grabbable.
            if (fpc.heldObject == null || col.gameObject != fpc.heldObject)
            {
                GrabbablesNearby = true;
                break;
            }
        }

        // Wall contact only matters in the air; on the ground or next to a grabbable, the else
        // branch restores movement.
        if (GrabbablesNearby == false && fpc.isGrounded == false)
        {
            Collider[] hitColliders = null;
            
            if (fpc.isCrouched == false)
            {
                hitColliders = Physics.OverlapCapsule(
                    transform.position + transform.up * Zpos1, 
                    transform.position + transform.up * Zpos2, 
                    checkRadius, 
                    collisionMask);
            }
            else
            {
                hitColliders = Physics.OverlapCapsule(
                    transform.position + transform.up * isCrouchedZpos1, 
                    transform.position + transform.up * isCrouchedZpos2, 
                    checkRadius, 
                    collisionMask);
            }

            if (hitColliders.Length > 0)
            {
                touchingWall = true;
                // The reduction drops to zero at once on contact, while recovery below is gradual.
                fpc.movementReduction = 0f;
            }
            else
            {
                touchingWall = false;
                // Lerp closes a fraction deltaTime times speed of the remaining gap, clamped to 1:
                // at 60 fps and speed 2 that is about 3.3% per frame, so from 0 it reaches 0.5
                // after about 21 frames.
                fpc.movementReduction = Mathf.Lerp(fpc.movementReduction, 1f, Time.deltaTime * movementRestoreSpeed);
                
                // Snapping above 0.99 ends Lerp's otherwise endless approach toward 1.
                if (fpc.movementReduction > 0.99f)
                {
                    fpc.movementReduction = 1f;
                }
            }
        
        }
        else
        {
            touchingWall = false;
            fpc.movementReduction = Mathf.Lerp(fpc.movementReduction, 1f, Time.deltaTime * movementRestoreSpeed);
            
            if (fpc.movementReduction > 0.99f)
            {
                fpc.movementReduction = 1f;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if (showWallCheck)
        {
            // Gizmos can draw before Start has run, so fpc is fetched here; without a controller,
            // the crouched spheres are drawn.
            fpc = GetComponent<FirstPersonController>();
            if (fpc != null && fpc.isCrouched == false)
            {
        
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(transform.position + transform.up * Zpos1, checkRadius);
                Gizmos.DrawWireSphere(transform.position + transform.up * Zpos2, checkRadius);
            }
            else
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(transform.position + transform.up * isCrouchedZpos1, checkRadius);
                Gizmos.DrawWireSphere(transform.position + transform.up * isCrouchedZpos2, checkRadius);
            }
        }

        if (showGrabbableCheck)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(
                transform.position + transform.up * ZposGrabbableCheck, 
                RadiusGrabbableCheck);
                Gizmos.DrawWireSphere(
                    transform.position + transform.up * ZposGrabbableCheck2, 
                    RadiusGrabbableCheck);
        }
        
    }
}
