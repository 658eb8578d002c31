/*
 * Drives a throwable stick. When it hits the wall layer roughly end-on and fast enough, it is
 * pushed StickDepth into the wall and frozen as kinematic. Hits on the stone layer play a
 * rate-limited sound. If the player has rope, the stick can be joined end to end with another
 * stick. The stick then enters an adjusting mode where mouse and Q/E rotate it around a temporary
 * pivot at the joint until a left click confirms. During adjustment the camera is locked and both
 * sticks sit on IgnoreGrabbable.
 */
using UnityEngine;

public class StickMechanics : MonoBehaviour
{
    public string wallLayerName = "Wall";
    public string stoneLayerName = "Kamen";
    public string stickTag = "Stick";

    private Rigidbody rb;

    public int connectedPieces = 0;
    /// <summary>
    /// Start also sets this when the body is already kinematic, so a stick placed frozen in the
    /// scene counts as attached to the wall.
    /// </summary>
    public bool connectedToWall = false;

    private ObjectGrabber objectGrabber;

    public float wallStickTreshold = 10f;
    public float stickStickTreshold = 5f;

    public Transform startPoint;   
    public Transform endPoint;        

    public GameObject snowEffectPrefab;
    public float StickDepth = 3f;

    public bool isEmbeddedInWall = false;
    public bool isAdjusting = false;
    private Transform currentRotationPivot;

    [Header("Visual rope prefab")]
    public GameObject ropeVisualPrefab;

    public bool isAttacher = false;
    public bool isAttached = false;
    private StickMechanics attachedStick;
    private GameObject ropeVisual;

    [Header("Audio")]
    public string stickImpactSoundName = "StickImpact";
    public string stoneImpactSoundName = "StoneImpact";

    private AudioManager audioManager;
    private float stoneImpactCooldown = 0.1f;
    private float lastStoneImpactTime = -999f;

    /// <summary>
    /// Saved in Start so layers can be restored after a join moves them to IgnoreGrabbable.
    /// </summary>
    private int originalLayer;
    private Vector3 lastStickNormal;
    private float stickCooldown = 0f;
    public const float StickCooldownDuration = 0.2f;
    /// <summary>
    /// Written every physics step. When OnCollisionEnter runs, the contact has already changed
    /// rb.linearVelocity, so the impact checks read this pre-impact value instead.
    /// </summary>
    private Vector3 lastVelocity;
    private Collision stoneCol;

    void Start()
    {
        if (audioManager == null)
        {
            audioManager = FindFirstObjectByType<AudioManager>();
        }
        originalLayer = gameObject.layer;
        rb = GetComponent<Rigidbody>();
        if (rb.isKinematic)
        {
            connectedToWall = true;
        }

        // Needs an object tagged Player with an ObjectGrabber. TryConnectStick fetches this
        // reference again.
        objectGrabber = GameObject.FindGameObjectWithTag("Player").GetComponent<ObjectGrabber>();
    }

    void Update()
    {
        if (stickCooldown > 0f)
            stickCooldown -= Time.deltaTime;
        if (isAdjusting && currentRotationPivot != null)
        {
            // Mouse X spins the stick around world up and Mouse Y around world right, each step
            // clamped to ±5 degrees. Example: at 60 fps a mouse delta of 1 gives 1 × -300 × 0.0167
            // ≈ -5, right at the limit.
            float speed = Mathf.Clamp(Input.GetAxis("Mouse X") * -300f * Time.deltaTime, -5f, 5f);
            float speedY = Mathf.Clamp(-Input.GetAxis("Mouse Y") * -300f * Time.deltaTime, -5f, 5f);
            float speedZ = 0f; 
            if (Input.GetKey(KeyCode.Q))
            {
                speedZ = 100f * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.E))
            {
                speedZ = -100f * Time.deltaTime;
            }
            // Every rotation is about a world axis through the pivot at the joint, so the joined
            // end stays put while the free end swings.
            transform.RotateAround(currentRotationPivot.position, Vector3.up, speed);
            transform.RotateAround(currentRotationPivot.position, Vector3.right, speedY);
            transform.RotateAround(currentRotationPivot.position, Vector3.forward, speedZ);

            // Confirming keeps whatever pose the stick has at this moment; nothing resets the
            // rotation.
            if (Input.GetMouseButtonDown(0)) 
            {
                ConfirmAttachment();
            }
        }
    }
    void FixedUpdate()
    {
        lastVelocity = rb.linearVelocity;
    }

    void OnCollisionEnter(Collision collision)
    {
        // While the cooldown set by UnstickFromWall runs, every collision is ignored, stone sounds
        // included.
        if (stickCooldown > 0f) return;
        int otherLayer = collision.gameObject.layer;

        // NameToLayer returns -1 for an unknown name, and no object has layer -1, so a misspelled
        // layer name silently disables that branch.
        if (otherLayer == LayerMask.NameToLayer(wallLayerName))
        {
            HandleWallImpact(collision, stickImpactSoundName);
        }
        else if (otherLayer == LayerMask.NameToLayer(stoneLayerName))
        {
            PlayStoneImpactSound();
        }
    }

    void PlayStoneImpactSound()
    {
        // At most one stone sound plays per 0.1 s. The timestamp only advances when a sound
        // actually plays, for example when audioManager exists.
        if (Time.time - lastStoneImpactTime < stoneImpactCooldown)
            return;

        if (audioManager != null)
        {
            audioManager.PlayRandomAtPosition(stoneImpactSoundName, transform.position, rb.linearVelocity.magnitude);
            lastStoneImpactTime = Time.time;
        }
    }
    void HandleWallImpact(Collision collision, string impactSound)
    {
        foreach (var contact in collision.contacts)
        {
            Vector3 collisionNormal = contact.normal;
            lastStickNormal = collisionNormal;

            Vector3 stickDirection = transform.up.normalized;

            // The two dot products are negatives of each other, so orientationDot is the absolute
            // cosine between the stick axis and the normal. A value above 0.6 means within about
            // 53 degrees of head-on, from either end.
            float dotRelativeToCollision = Vector3.Dot(-collisionNormal, stickDirection);
            float dotAgainstCollision = Vector3.Dot(-collisionNormal, -stickDirection);

            float orientationDot = Mathf.Max(dotRelativeToCollision, dotAgainstCollision);
            // Example: a stick moving 12 units/s along its axis passes the default threshold of
            // 10. A fast sideways throw with little axial speed does not stick.
            float velocityAlongStick = Mathf.Abs(Vector3.Dot(lastVelocity, transform.up));
            

            if (orientationDot > 0.6f && velocityAlongStick> wallStickTreshold)
            {
                Debug.DrawRay(contact.point, collisionNormal, Color.green, 2f);
                HandleImpact(contact.point, collisionNormal, impactSound);
                break;
            }
        }
    }

    void HandleImpact(Vector3 worldPosition, Vector3 normal, string soundName)
    {
        Vector3 stickAxis = transform.up;
        // Picks whichever end points into the surface, then moves the stick StickDepth units
        // (default 3) along its axis into the wall.
        Vector3 towardCollision = Vector3.Dot(stickAxis, -normal) > Vector3.Dot(-stickAxis, -normal)
            ? stickAxis
            : -stickAxis;
        transform.position += towardCollision * StickDepth;

        // The stick leaves the player's hold before it is frozen, and then OnStickAttached is
        // raised.
        objectGrabber.ReleaseObject();
        objectGrabber.OnStickAttached.Invoke();
        rb.isKinematic = true;
        rb.useGravity = false;
        connectedToWall = true;
        isEmbeddedInWall = true;

        AudioManager.Instance.PlayRandomAtPosition(soundName, worldPosition, 1f);
        
        if (snowEffectPrefab != null)
        {
            // LookRotation(normal) faces the effect out of the wall. World simulation space keeps
            // the particles where they spawned while the effect object itself is destroyed after 2
            // seconds.
            Quaternion rotation = Quaternion.LookRotation(normal);
            GameObject snow = Instantiate(snowEffectPrefab, worldPosition, rotation);
            ParticleSystem ps = snow.GetComponent<ParticleSystem>();
            if (ps != null)
            { 
                ParticleSystem.MainModule main = ps.main;
                main.simulationSpace = ParticleSystemSimulationSpace.World;
                main.startRotation = 0f; // Particula jui po su
            }
            Destroy(snow, 2f);
        }
        if (objectGrabber != null)
        {
            objectGrabber.HideMarkers();
        }
    }

    public void UnstickFromWall()
    {
        if (!isEmbeddedInWall)
            return;

        // Blocks OnCollisionEnter for 0.2 s so the stick does not re-embed in the wall it was just
        // pulled from.
        stickCooldown = StickCooldownDuration;
        rb.isKinematic = false;
        rb.useGravity = true;
        connectedToWall = false;
        isEmbeddedInWall = false;

        Debug.Log("Unstuck from wall.");
    }
    public void TryConnectStick(StickMechanics targetStick, Transform targetPoint)
    {
        // Ignored while a previous join is still being adjusted.
        if (isAdjusting)
            return;

        objectGrabber = GameObject.FindGameObjectWithTag("Player").GetComponent<ObjectGrabber>();
        if (objectGrabber == null || !objectGrabber.hasRope)
            return;

        attachedStick = targetStick;

        // selfPoint is the target stick's end nearest targetPoint, and otherPoint is this stick's
        // end nearest that. The two ends must be within 1.5 units of each other for the join to
        // proceed.
        Transform selfPoint = targetStick.GetClosestPoint(targetPoint.position); // ten rotaci
        Transform otherPoint = GetClosestPoint(selfPoint.position);

        if (selfPoint == null || otherPoint == null)
        {
            Debug.LogError("GetClosestPoint() vratil null! Nelze pripojit tyc.");
            return;
        }

        if (Vector3.Distance(otherPoint.position, selfPoint.position) > 1.5f)
            return;

        // ridici tit misto s druhejma
        Vector3 offset = transform.position - otherPoint.position;
        // Translates this stick, without rotating it, so its nearest end lands on the target
        // stick's end.
        transform.position = selfPoint.position + offset;

        // rotacni pivot je otherpoint!
        GameObject pivotObj = new GameObject("RotationPivot");
        // An empty GameObject at the joint acts as the pivot that Update rotates around;
        // ConfirmAttachment destroys it.
        pivotObj.transform.position = otherPoint.position;
        pivotObj.transform.rotation = transform.rotation;
        currentRotationPivot = pivotObj.transform;


        isAdjusting = true;
        rb.isKinematic = true;

        objectGrabber.ReleaseObject();

        // The LineRenderer is drawn once here and is not refreshed while the stick is being
        // rotated.
        DrawConnection(otherPoint.position, selfPoint.position);

        StartRotationAdjust();

        // Visual rope orientace podle originalniho bodu
        if (ropeVisualPrefab != null)
        {
            Vector3 start = otherPoint.position;
            Vector3 end = selfPoint.position;
            Vector3 position = (start + end) / 2f;
            Vector3 direction = end - start;
            ropeVisual = Instantiate(ropeVisualPrefab, position, Quaternion.LookRotation(direction));
        }

        targetStick.gameObject.layer = LayerMask.NameToLayer("IgnoreGrabbable");
    }

    void StartRotationAdjust()
    {
        isAdjusting = true;
        rb.isKinematic = true;

        // With the collider off, rotating through the target stick or the player produces no
        // collisions. ReturnRotatedStickToGrabbable turns it back on.
        Collider col = GetComponent<Collider>();
        if (col != null)
            col.enabled = false;

        // Camera look is locked so mouse movement drives the stick rotation instead.
        FirstPersonController playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonController>();
        if (playerController != null)
            playerController.LockCameraMovement();

        // moje
        gameObject.layer = LayerMask.NameToLayer("IgnoreGrabbable");
        if (attachedStick != null)
            attachedStick.gameObject.layer = LayerMask.NameToLayer("IgnoreGrabbable");

    }

    void ConfirmAttachment()
    {
        isAdjusting = false;

        if (currentRotationPivot != null)
        {
            Destroy(currentRotationPivot.gameObject);
            currentRotationPivot = null;
        }

        isAttached = true;
        if (attachedStick != null)
        {
            attachedStick.isAttacher = true;
        }

        // This stick's layer and collider come back only after StickCooldownDuration (0.2 s).
        StartCoroutine(ReturnRotatedStickToGrabbable());

        FirstPersonController playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<FirstPersonController>();
        if (playerController != null)
            playerController.UnlockCameraMovement();
    }

    // aby tyc neletela pres celou mapu
    System.Collections.IEnumerator ReturnRotatedStickToGrabbable()
    {
        yield return new WaitForSeconds(StickCooldownDuration);
        gameObject.layer = originalLayer; // moje layer
        Collider col = GetComponent<Collider>();
        if (col != null)
            col.enabled = true;
    }

    System.Collections.IEnumerator ReturnToGrabbableAfterDelay(StickMechanics stick, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (stick != null)
        {
            stick.gameObject.layer = stick.originalLayer;
        }
    }

    public Transform GetClosestPoint(Vector3 worldPoint)
    {
        float distStart = Vector3.Distance(worldPoint, startPoint.position);
        float distEnd = Vector3.Distance(worldPoint, endPoint.position);
        return (distStart < distEnd) ? startPoint : endPoint;
    }

    /// <summary>
    /// Undoes a join from this stick's side. It restores both layers, clears the partner's
    /// isAttacher, removes the LineRenderer and rope visual, and makes this stick dynamic with
    /// gravity again. The partner's physics are left as they were.
    /// </summary>
    public void DetachStick()
    {
        // Obnovim layer mateina
        gameObject.layer = originalLayer;

        // Obnovim layer pripojeného tycu
        if (attachedStick != null)
        {
            attachedStick.gameObject.layer = attachedStick.originalLayer;
            attachedStick.isAttacher = false;
            attachedStick = null;
        }

        // Zmizim co spojuje tyce
        LineRenderer line = GetComponent<LineRenderer>();
        if (line != null)
        {
            Destroy(line);
        }
        if (ropeVisual != null)
        {
            Destroy(ropeVisual);
        }

        // Zmena stavu
        isAttached = false;
        isAttacher = false;

        // Vraceni fyziky
        if (rb != null)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
        }
    }
    void DrawConnection(Vector3 start, Vector3 end)
    {
        LineRenderer line = gameObject.GetComponent<LineRenderer>();
        if (line == null)
            line = gameObject.AddComponent<LineRenderer>();

        line.startWidth = 0.05f;
        line.endWidth = 0.05f;
        line.positionCount = 2;
        line.SetPosition(0, start);
        line.SetPosition(1, end);

        if (line.material == null)
        {
            line.material = new Material(Shader.Find("Sprites/Default"));
        }
        line.startColor = Color.black;
        line.endColor = Color.black;
    }
}
