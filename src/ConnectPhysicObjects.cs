using System.Collections.Generic;
using UnityEngine;

public class ConnectPhysicObjects : MonoBehaviour
{
    /* ------------ Settings ------------- */
    [Header("Nailing Settings")]
    public Camera playerCamera;
    public float maxDistance = 5f;

    public GameObject nailPrefab;

    public float nailLength = 0.3f;
    public float nailRadius = 0.05f;

    public KeyCode NailGunKey = KeyCode.E;

    /* ------------ Private Fields (for Debug) ------------- */
    private Vector3 raycastStart, raycastEnd;
    private bool raycastHitSomething;

    private Vector3 sphereCastStart, sphereCastEnd;
    private bool sphereCastHit;
    private Vector3 sphereHitPoint;
    public enum AnchorPlacement { AtSurface, AtMidpoint }

    [Header("Anchor Settings")]
    public AnchorPlacement anchorPlacement = AnchorPlacement.AtSurface;

    [Header("Wiggle Settings")]
    public bool useWigglyJoints = true;

    // This is the 'slack' or allowed deviation. 
    // E.g., 0.2 means the join can wobble within +/- 0.2 units.
    [Tooltip("How much linear slack (meters) the joint can jiggle within.")]
    public float linearSlack = 0.01f;
    public float linearSpring = 150f;
    public float linearDamp = 5f;

    [Tooltip("How much angular slack (degrees) to allow.")]
    public float angularSlackDeg = 3f;
    public float angularSpring = 80f;
    public float angularDamp = 4f;

    [Header("Break Scaling")]
    public float baseBreakForce = 2500f;
    public float baseBreakTorque = 1500f;
    [Range(0.1f, 2f)] public float strengthExponent = 1f;
    public float minBreakForce = 150f;
    public float minBreakTorque = 100f;

    /* ------------ Callbacks for Nailing Events ------------- */
    [HideInInspector] public UnityEngine.Events.UnityEvent OnNailed;
    [HideInInspector] public UnityEngine.Events.UnityEvent OnFailedNail;


    [Header("Debug Settings")]
    public bool showGizmos = true;
    public LayerMask validLayers = ~0; // Default to all layers

    void Update()
    {
        if (Input.GetKeyDown(NailGunKey))
            TryNail();
    }

    void TryNail()
    {
        raycastHitSomething = false;
        sphereCastHit = false;

        // 1) Raycast
        raycastStart = playerCamera.transform.position;
        raycastEnd = raycastStart + playerCamera.transform.forward * maxDistance;

        if (Physics.Raycast(raycastStart, playerCamera.transform.forward, out RaycastHit hit, maxDistance, validLayers))
        {
            raycastHitSomething = true;
            Rigidbody hitRB = hit.rigidbody;
            if (hitRB == null)
            {
                OnFailedNail?.Invoke();
                HintManager.Instance.ShowHintForDuration(HintManager.HintType.CantPlaceNailHere, 2f);
                return;
            }

            if (IsStick(hitRB.transform))
            {
                OnFailedNail?.Invoke();
                HintManager.Instance.ShowHintForDuration(HintManager.HintType.CantPlaceNailHere, 2f);
                return;
            }

            // 2) Nail geometry
            Vector3 hitPoint = hit.point;
            Vector3 hitNormal = hit.normal;
            Vector3 nailEnd = hitPoint;
            Vector3 nailStart = hitPoint + hitNormal * -nailLength;

            sphereCastStart = nailEnd;
            sphereCastEnd = nailStart;

            // 3) Capsule overlap
            Collider[] overlapped = Physics.OverlapCapsule(nailEnd, nailStart, nailRadius, validLayers);

            foreach (var col in overlapped)
            {
                Rigidbody overlapRB = col.attachedRigidbody;
                if (overlapRB == null || overlapRB == hitRB)
                    continue;

                // Ignore parents tagged "Stick"
                if (IsStick(overlapRB.transform))
                    continue;

                // Found a valid target
                sphereCastHit = true;
                sphereHitPoint = col.ClosestPoint(nailStart);

                // Instantiate visual nail
                if (nailPrefab != null)
                {
                    GameObject nailInstance = Instantiate(nailPrefab, hitPoint, Quaternion.LookRotation(hitNormal));
                    HintManager.Instance.HideHint(HintManager.HintType.CantPlaceNailHere);
                    nailInstance.transform.SetParent(hitRB.transform);
                    AudioManager.Instance.PlayRandom("NailHit");
                }

                // 1) Check if a joint already exists in either direction
                if (HasExistingJoint(hitRB, overlapRB))
                    return;

                /* --------------- CREATE A NICE WIGGLY JOINT --------------- */
                Joint newJoint;
                if (useWigglyJoints)
                    newJoint = CreateWigglyJoint(hitRB, overlapRB);
                else
                    newJoint = CreateFixedJointWithCollision(hitRB, overlapRB);

                // Place anchor at the surface
                ConfigureJointAnchor(newJoint, hitRB, overlapRB, hitPoint, sphereHitPoint);

                // 2) Gather the full cluster (hitRB + overlapRB) 
                var cluster = GetClusterUnion(hitRB, overlapRB); // union of both clusters

                // 3) Apply the 'break' strength based on cluster size
                ApplyBreakStrengthToCluster(cluster);

                return; // Stop after nailing the first valid target
            }

            OnFailedNail?.Invoke();
            HintManager.Instance.ShowHintForDuration(HintManager.HintType.CantPlaceNailHere, 2f);
        }
        else
        {
            raycastHitSomething = false;
            HintManager.Instance.ShowHintForDuration(HintManager.HintType.CantPlaceNailHere, 2f);
        }
    }

    /* ------------------ NORMAL FIXED JOINT (Optional) ------------------ */
    Joint CreateFixedJointWithCollision(Rigidbody a, Rigidbody b)
    {
        FixedJoint newJoint = a.gameObject.AddComponent<FixedJoint>();
        newJoint.connectedBody = b;
        newJoint.enableCollision = true;
        newJoint.enablePreprocessing = true;
        // These break params might be overridden by cluster strength
        OnNailed?.Invoke();
        return newJoint;
    }

    /* ------------------ WIGGLY JOINT (Configurable) ------------------ */
    Joint CreateWigglyJoint(Rigidbody a, Rigidbody b)
    {
        // A ConfigurableJoint allows limited "wiggle" along and around certain axes.

        ConfigurableJoint newJoint = a.gameObject.AddComponent<ConfigurableJoint>();
        newJoint.connectedBody = b;

        // Decide how the anchor is placed
        newJoint.autoConfigureConnectedAnchor = true;

        newJoint.enablePreprocessing = false;
        newJoint.projectionMode = JointProjectionMode.None;

        // -------------------- LINEAR MOTION SETTINGS --------------------
        newJoint.xMotion = ConfigurableJointMotion.Limited;
        newJoint.yMotion = ConfigurableJointMotion.Limited;
        newJoint.zMotion = ConfigurableJointMotion.Limited;

        // The 'limit' defines the max distance from the anchor that the 
        // object can drift along each axis.
        SoftJointLimit linearLimit = new SoftJointLimit();
        linearLimit.limit = Mathf.Max(0.0001f, linearSlack);
        // e.g. linearSlack = 0.2f => +/- 0.2f distance

        newJoint.linearLimit = linearLimit;

        // With spring, the object can wobble outside that range, then spring back.
        SoftJointLimitSpring linearSoftness = new SoftJointLimitSpring();
        linearSoftness.spring = linearSpring;
        linearSoftness.damper = linearDamp;
        newJoint.linearLimitSpring = linearSoftness;

        // -------------------- ANGULAR MOTION SETTINGS --------------------
        // Allow limited rotation with slack, plus a spring 
        newJoint.angularXMotion = ConfigurableJointMotion.Limited;
        newJoint.angularYMotion = ConfigurableJointMotion.Limited;
        newJoint.angularZMotion = ConfigurableJointMotion.Limited;

        SoftJointLimit angularLimit = new SoftJointLimit();
        angularLimit.limit = angularSlackDeg;
        newJoint.lowAngularXLimit = new SoftJointLimit { limit = -angularSlackDeg };
        newJoint.highAngularXLimit = new SoftJointLimit { limit = angularSlackDeg };
        newJoint.angularYLimit = angularLimit;
        newJoint.angularZLimit = angularLimit;

        // Angular spring
        SoftJointLimitSpring angularSoftness = new SoftJointLimitSpring();
        angularSoftness.spring = angularSpring;
        angularSoftness.damper = angularDamp;
        newJoint.angularXLimitSpring = angularSoftness;
        newJoint.angularYZLimitSpring = angularSoftness;

        // -------------------- BREAK STRENGTH --------------------
        // We'll assign the final "breakForce" and "breakTorque" after computing cluster size. 
        // We do it in ApplyBreakStrengthToCluster() below.

        // Enable collisions between the two bodies.
        newJoint.enableCollision = true;

        OnNailed?.Invoke();
        return newJoint;
    }

    void ConfigureJointAnchor(Joint j, Rigidbody rbA, Rigidbody rbB, Vector3 startPoint, Vector3 worldBPoint)
    {
        // Compute where the anchor is (world space)
        Vector3 finalWorldAnchor = (anchorPlacement == AnchorPlacement.AtSurface)
            ? startPoint
            : Vector3.Lerp(startPoint, worldBPoint, 0.5f);

        // Convert that world position to each rigidbody’s local space
        Vector3 localA = rbA.transform.InverseTransformPoint(finalWorldAnchor);
        Vector3 localB = rbB.transform.InverseTransformPoint(finalWorldAnchor);

        // Now we manually assign to rbA's joint
        if (j is FixedJoint fixedJointA)
        {
            // We want to manually define anchor and connectedAnchor
            fixedJointA.autoConfigureConnectedAnchor = false; 
            fixedJointA.anchor = localA; 
            fixedJointA.connectedAnchor = localB;
        }
        else if (j is ConfigurableJoint confJointA)
        {
            // Same approach: anchor in local-A space, connectedAnchor in local-B space
            confJointA.autoConfigureConnectedAnchor = false;
            confJointA.anchor = localA; 
            confJointA.connectedAnchor = localB;
        }
    }

    /* ------------------ CHECK FOR EXISTING JOINT (both directions) ------------------ */
    bool HasExistingJoint(Rigidbody from, Rigidbody to)
    {
        // 1) from->to
        foreach (var j in from.GetComponents<Joint>())
        {
            if (j != null && j.connectedBody == to)
                return true;
        }
        // 2) to->from
        foreach (var j in to.GetComponents<Joint>())
        {
            if (j != null && j.connectedBody == from)
                return true;
        }
        return false;
    }

    /* ------------------ GET CLUSTER (BFS) ------------------ */
    HashSet<Rigidbody> GetCluster(Rigidbody start)
    {
        var cluster = new HashSet<Rigidbody>();
        if (start == null) return cluster;

        Queue<Rigidbody> queue = new Queue<Rigidbody>();
        cluster.Add(start);
        queue.Enqueue(start);

        var allJoints = FindObjectsOfType<Joint>();

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();

            // 1) Joints that 'current' owns
            foreach (var j in current.GetComponents<Joint>())
            {
                if (j && j.connectedBody)
                {
                    if (cluster.Add(j.connectedBody))
                        queue.Enqueue(j.connectedBody);
                }
            }

            // 2) Joints on other RBs that connect to 'current'
            foreach (var j in allJoints)
            {
                if (!j || !j.connectedBody)
                    continue;
                if (j.connectedBody == current)
                {
                    Rigidbody jOwner = j.GetComponent<Rigidbody>();
                    if (jOwner && cluster.Add(jOwner))
                        queue.Enqueue(jOwner);
                }
            }
        }
        return cluster;
    }

    /* ------------------ UNION of two clusters ------------------ */
    HashSet<Rigidbody> GetClusterUnion(Rigidbody a, Rigidbody b)
    {
        var clusterA = GetCluster(a);
        var clusterB = GetCluster(b);
        foreach (var rb in clusterB) clusterA.Add(rb);
        return clusterA;
    }
    /* ------------------ APPLY the same break strength to EVERY joint in the entire cluster ------------------ */
    void ApplyBreakStrengthToCluster(HashSet<Rigidbody> cluster)
    {
        int count = Mathf.Max(1, cluster.Count); // avoid zero dividing

        // Power-law decay: force ~ baseForce / (x^strengthExponent)
        float forceToSet = Mathf.Max(minBreakForce, baseBreakForce / Mathf.Pow(count, strengthExponent));
        float torqueToSet = Mathf.Max(minBreakTorque, baseBreakTorque / Mathf.Pow(count, strengthExponent));

        // Re-brand every Joint (scene-wide) whose attached rigidbody is inside the cluster
        var allJoints = FindObjectsOfType<Joint>();
        foreach (var j in allJoints)
        {
            if (!j || j.connectedBody == null)
                continue;

            Rigidbody owner = j.GetComponent<Rigidbody>();   // the RB that has this Joint
            Rigidbody connectedTo = j.connectedBody;         // the other end

            // If both RBs are in this cluster, it’s definitely part of the same group
            if (owner != null && cluster.Contains(owner) && cluster.Contains(connectedTo))
            {
                j.breakForce = forceToSet;
                j.breakTorque = torqueToSet;
            }
        }
    }

    /* ------------------ CHECK IF A TRANSFORM OR ITS PARENTS ARE TAGGED "Stick" ------------------ */
    bool IsStick(Transform t)
    {
        while (t != null)
        {
            if (t.CompareTag("Stick"))
                return true;
            t = t.parent;
        }
        return false;
    }

    /* ------------------ DRAWING ------------------ */
    void OnDrawGizmos()
    {
        if (!showGizmos) return;

        // Raycast
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(raycastStart, raycastEnd);
        if (raycastHitSomething)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(raycastEnd, 0.02f);
        }

        // Capsule / sphere
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(sphereCastStart, sphereCastEnd);
        Gizmos.DrawWireSphere(sphereCastStart, nailRadius);
        Gizmos.DrawWireSphere(sphereCastEnd, nailRadius);

        if (sphereCastHit)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(sphereHitPoint, 0.025f);
        }
    }
}
