/*
 * Decides each physics step whether a ghost piece fits where it is. It tests a capsule along the
 * piece's axis against placementLayerMask, and the result is exposed through isValidPlacement. The
 * capsule shape depends on the object's tag: Plank uses the right axis, Stick uses the up axis.
 * The renderer is shown only while placement is blocked.
 */
using UnityEngine;


public class GhostPlacer : MonoBehaviour
{
    /// <summary>
    /// True when no collider on placementLayerMask overlaps the capsule, as of the last
    /// FixedUpdate.
    /// </summary>
    public bool isValidPlacement { get; private set; }

    [Header("Materials")]
    public Material invalidMat;
    public MeshRenderer ghostRenderer;

    [Header("Placement Settings")]
    public float checkRadiusPlank = 0.4f;
    public float checkRadiusStick = 0.6f;
    /// <summary>
    /// Set from the plank or stick radius by CalculateCapsulePoints. For other tags it keeps its
    /// previous value, starting at zero.
    /// </summary>
    private float checkRadius;

    public LayerMask placementLayerMask;

    [Header("Stick Settings")]
    public float Capsule1StickOffset = 0.4f;
    public float Capsule2StickOffset = 0.6f;

    [Header("Plank Settings")]
    public float Capsule1PlankOffset = 0.4f;
    public float Capsule2PlankOffset = 0.6f;

    /// <summary>
    /// Capsule end points in world space, recomputed before every check and gizmo draw.
    /// </summary>
    private Vector3 start;
    private Vector3 end;

    [Header("Debug")]
    public bool alwaysDrawGizmos = true;

    private void FixedUpdate()
    {
        CalculateCapsulePoints();
        // Any overlap on the masked layers makes placement invalid.
        isValidPlacement = !Physics.CheckCapsule(start, end, checkRadius, placementLayerMask);

        if (ghostRenderer != null)
        {
            // The ghost renderer is visible only when the spot is blocked.
            ghostRenderer.enabled = !isValidPlacement;

        }
    }

    private void CalculateCapsulePoints()
    {
        if (CompareTag("Plank"))

        {
            // With the default offsets, the capsule runs from 0.4 to 0.6 units along the object's
            // local right axis, radius 0.4.
            start = transform.position + transform.right * Capsule1PlankOffset;
            end = transform.position + transform.right * Capsule2PlankOffset;
            checkRadius = checkRadiusPlank;

        }
        else if (CompareTag("Stick"))
        {
            start = transform.position + transform.up * Capsule1StickOffset;
            end = transform.position + transform.up * Capsule2StickOffset;
            checkRadius = checkRadiusStick;

        }
        else
        {
            // Untagged objects collapse the capsule to a sphere at the pivot.
            start = transform.position;
            end = transform.position;


        }
    }

    private void OnDrawGizmosSelected()
    {
        if(!alwaysDrawGizmos) return; // Only draw gizmos if enabled
        CalculateCapsulePoints();
        // The colour reflects the result of the last physics check, not a new one.
        Gizmos.color = isValidPlacement ? Color.green : Color.red;

        Gizmos.DrawWireSphere(start, checkRadius);
        Gizmos.DrawWireSphere(end, checkRadius);
        Gizmos.DrawLine(start, end);
    }
}
