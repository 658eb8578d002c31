/*
 * Drives a rigidbody player from two loops. Update handles mouse look, sprint stamina and field of
 * view, the jump, crouch and fly-mode keys, and then samples the ground. FixedUpdate turns
 * movement input into velocity-change forces and switches friction, footsteps and rigidbody sleep
 * on the isWalking flag. State crosses between them: CheckGround, called from Update, sets
 * isGrounded and currentSurface for FixedUpdate. FixedUpdate sets isSprinting and isWalking, which
 * Update reads to drain stamina. Other scripts steer the player through the public methods for
 * movement, camera lock, suitcase holding and mouse sensitivity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FirstPersonController : MonoBehaviour
{
    public Rigidbody rb;

    [Header("Footstep Surface Detection")]
    public LayerMask wallLayer;
    public LayerMask grabbableLayer;
    public float FrictionWhenStanding = 0.5f; // normální tření, když stojíme
    public float FrictionWhenWalking = 0.1f;  // snížené tření při chůzi, aby byl efekt hlazenosti při chůzi
    /// <summary>
    /// Length of the input vector above which FixedUpdate counts the player as walking; input is
    /// capped at length 1 first, so 0.5 means about half of full input.
    /// </summary>
    public float isWalkingTreshold = 0.5f;
    public bool isWalking;
    /// <summary>
    /// Previous-call values kept by CheckGround, so a landing is detected as the change from not
    /// grounded to grounded.
    /// </summary>
    private bool wasFalling = false;
    private bool wasGrounded = true;
    /// <summary>
    /// Vertical speed at or below which a landing plays the landing sound; it is negative because
    /// downward velocity is negative.
    /// </summary>
    public float fallVelocityThreshold = -2.5f;
    /// <summary>
    /// Set by CheckGround to "Wall", "Grabbable", "Default" or "None" and used by FixedUpdate to
    /// pick the footstep sound category.
    /// </summary>
    private string currentSurface = "Default";
    /// Options
    public float fov = 60f;
    public Camera playerCamera;

    public bool invertCamera = false;

    /// <summary>
    /// When true while an object is held, Update skips mouse look entirely; LockCameraMovement and
    /// UnlockCameraMovement set it together with cameraCanMove.
    /// </summary>
    public bool isRightButtonPressed;

    public bool cameraCanMove = true;
    public float mouseSensitivity = 2f;
    public float maxLookAngle = 50f;
    public bool lockCursor = true;

    public bool crosshair = true;
    public Sprite crosshairImage;
    public Color crosshairColor = Color.white;
    public GameObject heldObject = null;

    // Internal Variables
    private float yaw;
    /// <summary>
    /// Camera tilt accumulated across frames and clamped to plus or minus maxLookAngle; yaw, by
    /// contrast, is rebuilt each frame from the body's current rotation.
    /// </summary>
    private float pitch;
    /// <summary>
    /// Filled in Awake with the first Image found among the children and used as the crosshair.
    /// </summary>
    private Image crosshairObject;

    // Zoom

    public bool enableZoom = true;
    public KeyCode zoomKey = KeyCode.Mouse1;
    public bool holdToZoom = false;
    public float zoomFOV = 30f;
    public float zoomStepTime = 5f;

    // Movement
    public bool playerCanMove = true;
    /// <summary>
    /// Copied from walkSpeed in Start so ToggleCrouch can restore the normal speed after crouching.
    /// </summary>
    public float initialWalkSpeed;
    public float walkSpeed = 5f;
    public float crouchWalkSpeed = 2.5f;
    /// <summary>
    /// Per-axis cap on the horizontal velocity change applied in one physics step; it limits how
    /// hard the player accelerates or brakes.
    /// </summary>
    public float maxVelocityChange = 10f;
    /// <summary>
    /// Upward speed at which jump strength falls to zero; see Jump for the scaling.
    /// </summary>
    public float maxUpwardVelocity = 10f;
    /// <summary>
    /// Speed below which the idle player counts as still and the rigidbody may be put to sleep.
    /// </summary>
    public float SleepTreshold = .3f;

    // Movement reduction
    public float movementReduction = 1f;

    // Internal Variables
    // Ground Check
    public bool isGrounded = false;
    public LayerMask GroundMask;
    public float GroundCheckRadius = .4f;
    /// <summary>
    /// Distance the ground-check sphere is raised while crouched.
    /// </summary>
    public float GroundCheckHeight = .5f;

    // Sprint
    public bool enableSprint = true;
    public bool unlimitedSprint = false;
    public KeyCode sprintKey = KeyCode.LeftShift;
    /// <summary>
    /// Copied in Start so sprint speed comes back after fly mode overrides it with 12.
    /// </summary>
    public float initialSprintSpeed;
    public float sprintSpeed = 7f;
    /// <summary>
    /// Stamina in seconds; sprinting drains one unit per second and resting refills one per second.
    /// </summary>
    public float sprintDuration = 5f;
    /// <summary>
    /// Lockout time after stamina runs out; counted down during cooldown and refilled from
    /// sprintCooldownReset otherwise.
    /// </summary>
    public float sprintCooldown = .5f;
    public float sprintFOV = 80f;
    public float sprintFOVStepTime = 10f;

    // Sprint Bar
    public bool useSprintBar = true;
    public bool hideBarWhenFull = true;
    public Image sprintBarBG;
    public Image sprintBar;
    /// <summary>
    /// Bar size as fractions of the screen size, applied once in Start.
    /// </summary>
    public float sprintBarWidthPercent = .3f;
    public float sprintBarHeightPercent = .015f;

    // Internal Variables
    CanvasGroup sprintBarCG;
    private bool isSprinting = false;
    private float sprintRemaining;
    private float sprintBarWidth;
    private float sprintBarHeight;
    private bool isSprintCooldown = false;
    private float sprintCooldownReset;

    // Crouch
    public bool isCrouched = false;
    public bool enableCrouch = true;
    public bool holdToCrouch = true;
    public KeyCode crouchKey = KeyCode.LeftControl;
    public float crouchHeight = .75f;
    public float speedReduction = .5f;
    private Vector3 originalScale;

    // Jumping
    public bool enableJump = true;
    public KeyCode jumpKey = KeyCode.Space;
    public float jumpPower = 5f;
    private PhysicsMaterial physicsmaterial;

    public CapsuleCollider capsuleCollider;
    private Vector3 jointOriginalPos;

    private WallSlidingScript wallSlidingScript;

    public bool isholdingSuitcase = false;
    public ObjectGrabber og;

    public bool alowFlyMode = true;
    public KeyCode flyModeKey = KeyCode.L;
    public bool flyMode = false;
    public float flyModeUpDownSpeed = 0.3f;
    public float flyModeDamping = 0.6f;
    /// <summary>
    /// Pose saved when fly mode is entered and restored when it is left.
    /// </summary>
    private Vector3 flyModeStartPosition;
    private Quaternion flyModeStartRotation;
    public GameObject flyModeUItoDisable;

    [Header("ZVUKY")]
    public AudioSource footstepSource;      // Přiřaď v Inspectoru samostatný AudioSource pro footsteps
    public AudioClip footstepClip;          // Zvuk kroku
    /// <summary>
    /// Footsteps are timed in physics steps, so this is the least time between two step sounds
    /// while walking on ground.
    /// </summary>
    public float footstepInterval = 0.1f;   // mezera mezi kroky v sekundách
    private float footstepTimer = 0f;

    /// <summary>
    /// Caches the components this script works on; the Collider's material is kept so FixedUpdate
    /// can rewrite its friction every step.
    /// </summary>
    void Awake()
    {
        physicsmaterial = GetComponent<Collider>().material;
        capsuleCollider = GetComponent<CapsuleCollider>();
        rb = GetComponent<Rigidbody>();
        wallSlidingScript = GetComponent<WallSlidingScript>();
        crosshairObject = GetComponentInChildren<Image>();
        playerCamera.fieldOfView = fov;
        originalScale = transform.localScale;
        heldObject = null;

        // With unlimited sprint the stamina and cooldown values are never initialised, because the
        // stamina code never drains them.
        if (!unlimitedSprint)
        {
            sprintRemaining = sprintDuration;
            sprintCooldownReset = sprintCooldown;
        }
    }

    void Start()
    {
        // Taken after the Inspector values are applied, so crouching and fly mode can restore
        // them.
        initialWalkSpeed = walkSpeed;
        initialSprintSpeed = sprintSpeed;
        og = GetComponent<ObjectGrabber>();
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        if (crosshair)
        {
            crosshairObject.sprite = crosshairImage;
            crosshairObject.color = crosshairColor;
        }
        else
        {
            crosshairObject.gameObject.SetActive(false);
        }

        // A sensitivity saved by SetMouseSensitivity overrides the Inspector value.
        if (PlayerPrefs.HasKey("MouseSensitivity"))
        {
            mouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity");
        }


        if (PlayerPrefs.HasKey("MouseSensitivity"))
        {
            mouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity");

            // DEBUG LOG
            Debug.Log("Načtená citlivost: " + mouseSensitivity);
        }
        else
        {
            Debug.Log("PlayerPrefs neobsahuje MouseSensitivity.");
        }


        // Sprint bar 
        sprintBarCG = GetComponentInChildren<CanvasGroup>();

        if (useSprintBar)
        {
            sprintBarBG.gameObject.SetActive(true);
            sprintBar.gameObject.SetActive(true);

            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            // Worked example: on a 1920 by 1080 screen with 0.3 and 0.015 the background is 576 by
            // 16.2 pixels, and the inner bar is 2 pixels smaller in each direction.
            sprintBarWidth = screenWidth * sprintBarWidthPercent;
            sprintBarHeight = screenHeight * sprintBarHeightPercent;

            sprintBarBG.rectTransform.sizeDelta = new Vector3(sprintBarWidth, sprintBarHeight, 0f);
            sprintBar.rectTransform.sizeDelta = new Vector3(sprintBarWidth - 2, sprintBarHeight - 2, 0f);

            if (hideBarWhenFull)
            {
                // While hidden, FixedUpdate raises the alpha by 5 per second during a sprint and
                // lowers it by 3 per second once stamina is full again.
                sprintBarCG.alpha = 0;
            }
        }
        else
        {
            sprintBarBG.gameObject.SetActive(false);
            sprintBar.gameObject.SetActive(false);
        }
        Debug.Log(isCrouched);
    }

    void Update()
    {
        // Casts a 2-unit ray straight up from just above the body's pivot against every layer; any
        // hit means there is no room, so standing up is refused.
        bool CanStandUp()
{
        float rayLength = 2f;
    Vector3 origin = transform.position + Vector3.up * 0.1f; // začínáme od ::kousek nad hráčem, aby se nedotkl země
   
    Debug.DrawRay(origin, Vector3.up * rayLength, Color.red, 0.1f); // Vykreslí paprsek v editoru s červenou barvou na 0.1 sekundy
    if (Physics.Raycast(origin, Vector3.up, rayLength))
    {
        return false;
    }
    return true;
}


        // Camera look
        if (heldObject == null || !isRightButtonPressed)
        {
            if (cameraCanMove)
            {
                // Yaw adds the mouse delta to the body's current rotation, so rotations applied to
                // the body from elsewhere carry over.
                yaw = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * mouseSensitivity;

                if (!invertCamera)
                {
                    pitch -= mouseSensitivity * Input.GetAxis("Mouse Y");
                }
                else
                {
                    // Inverted Y
                    pitch += mouseSensitivity * Input.GetAxis("Mouse Y");
                }

                // Clamp pitch between lookAngle
                pitch = Mathf.Clamp(pitch, -maxLookAngle, maxLookAngle);

                // Only the body turns about Y; the pitch goes to the camera alone, so the capsule
                // stays upright.
                transform.localEulerAngles = new Vector3(0, yaw, 0);
                playerCamera.transform.localEulerAngles = new Vector3(pitch, 0, 0);
            }
        }


        // Sprint
        if (enableSprint && !isCrouched)
        {
            if (isSprinting)
            {
                // Each frame closes a fraction of the gap equal to sprintFOVStepTime times the
                // frame time; at 10 and 60 fps that is about a sixth of the remaining difference.
                playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, sprintFOV, sprintFOVStepTime * Time.deltaTime);
                // Drain sprint remaining while sprinting
                if (!unlimitedSprint)
                {
                    // Stamina falls by one unit per second, so a sprintDuration of 5 allows 5
                    // seconds of sprinting.
                    sprintRemaining -= 1 * Time.deltaTime;
                    if (sprintRemaining <= 0)
                    {
                        isSprinting = false;
                        // Cooldown blocks the sprint branch in FixedUpdate until the timer below
                        // reaches zero.
                        isSprintCooldown = true;
                    }
                }
            }
            else
            {
                // Regain sprint while not sprinting
                playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, fov, sprintFOVStepTime * Time.deltaTime);
                sprintRemaining = Mathf.Clamp(sprintRemaining += 1 * Time.deltaTime, 0, sprintDuration);
            }

            // Handles sprint cooldown 
            // When sprint remaining == 0 stops sprint ability until hitting cooldown
            if (isSprintCooldown)
            {
                // Example: with sprintCooldown 0.5, sprinting is unavailable for half a second
                // after stamina runs out.
                sprintCooldown -= 1 * Time.deltaTime;
                if (sprintCooldown <= 0)
                {
                    isSprintCooldown = false;
                }
            }
            else
            {
                // Outside cooldown the timer is kept at its full value, ready for the next
                // lockout.
                sprintCooldown = sprintCooldownReset;
            }

            // Handles sprintBar 
            if (useSprintBar && !unlimitedSprint)
            {
                // Example: 2.5 of 5 seconds left gives a horizontal scale of 0.5, so the bar
                // shrinks toward its pivot.
                float sprintRemainingPercent = sprintRemaining / sprintDuration;
                sprintBar.transform.localScale = new Vector3(sprintRemainingPercent, 1f, 1f);
            }
        }


        // Jump
        if (enableJump && Input.GetKeyDown(jumpKey) && isGrounded && playerCanMove && !flyMode)
        {
            // While carrying the suitcase only a hop at one fifth of normal power is allowed,
            // along with a hint and a sound.
            if(isholdingSuitcase)
            {
                MiniJump();
                HintManager.Instance.ShowHintForDuration(HintManager.HintType.CannotJumpWithPackage, hideAfter:1f);
                AudioManager.Instance.Play("CannotJumpWithPackage");
            }
            else
            {
                Jump();
            }    
        }

        // Crouch
        if (enableCrouch && !flyMode && playerCanMove)
        {
            // Toggle mode: a press crouches at once, but standing back up requires headroom from
            // CanStandUp.
            if(Input.GetKeyDown(crouchKey) && !holdToCrouch)
            {
                if (isCrouched)
                {
                    // Only stand if there is enough space
                    if (CanStandUp())
                        ToggleCrouch();
                }
                else
                {
                    // Always allow crouch if not crouched
                    ToggleCrouch();
                }
            }

           // Hold mode: a press crouches and a release stands only if there is headroom; otherwise
           // the player stays crouched.
           if(Input.GetKeyDown(crouchKey) && holdToCrouch && !isCrouched)
            {
                ToggleCrouch();
            }
            else if(Input.GetKeyUp(crouchKey) && holdToCrouch)
            {
                if (CanStandUp())
                    ToggleCrouch();
            }
        }

        // Fly mode can't be toggled while the suitcase is held.
        if (Input.GetKeyDown(flyModeKey) && !isholdingSuitcase && alowFlyMode)
        {
            flyMode = !flyMode;
            if(flyMode)
            {
                flyModeStartPosition = transform.position;  // uložení aktuální pozice
                flyModeStartRotation = transform.rotation;
            }
            else
            {
                // Leaving fly mode returns the player to the pose where flying began and clears
                // velocity.
                transform.SetPositionAndRotation(flyModeStartPosition, flyModeStartRotation);
                rb.linearVelocity = Vector3.zero;
            }
        }

        // Fly mode
        if (flyMode)
        {
            // These settings are reapplied every frame while flying, so the crouch is undone, any
            // grabbed object is released and the UI stays hidden.
            if (isCrouched)
            {
                ToggleCrouch();
            }
            rb.useGravity = false;
            rb.linearDamping = flyModeDamping; // zastaví pohyb
            sprintSpeed = 12f;

            og.ReleaseObject();

            flyModeUItoDisable.SetActive(false);

            if (Input.GetKey(KeyCode.Space))
            {
                // Each frame with a key held adds flyModeUpDownSpeed of vertical velocity; linear
                // damping brings the player to a stop once the key is let go.
                rb.AddForce(Vector3.up * flyModeUpDownSpeed, ForceMode.VelocityChange); // vzlet
            }
            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.C))
            {
                rb.AddForce(Vector3.down * flyModeUpDownSpeed, ForceMode.VelocityChange); // klesání
            }
        }
        else
        {
            // Gravity, damping, sprint speed and UI are restored every frame outside fly mode.
            rb.useGravity = true;
            rb.linearDamping = 0f;
            sprintSpeed = initialSprintSpeed;
            flyModeUItoDisable.SetActive(true);
        }

        // Runs last, so the next FixedUpdate sees a fresh isGrounded and surface.
        CheckGround();
    }

    /// <summary>
    /// Draws in the scene view the same sphere that CheckGround tests.
    /// </summary>
    void OnDrawGizmos()
    {
        // Pozice sféry, kterou používáš pro detekci země
        Vector3 origin = new Vector3(transform.position.x, transform.position.y - transform.localScale.y * 0.9f, transform.position.z);

        // Upravit, pokud chceš kontrolu vzduchu při dřepu
        if (isCrouched)
        {
            origin += Vector3.up * GroundCheckHeight;
        }

        float radius = GroundCheckRadius;

        // Nastavit barvu sféry (třeba červená)
        Gizmos.color = Color.red;

        // Vykreslít drátěnou sféru na scéně
        Gizmos.DrawWireSphere(origin, radius);
    }


    /// <summary>
    /// Converts input into a target velocity and applies only the horizontal difference as a
    /// velocity change; it then sets friction, footsteps and sleep from isWalking.
    /// </summary>
    void FixedUpdate()
    {
        if (playerCanMove)
        {
            // Calculate how fast we should be moving
            Vector3 targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            // Diagonal input such as (1, 0, 1) has length 1.41 and is scaled to (0.71, 0, 0.71),
            // so diagonal movement is no faster.
            if (targetVelocity.magnitude > 1f)
            {
                targetVelocity.Normalize();
            }

            // The player also counts as walking while still moving faster than SleepTreshold or
            // while holding jump; the flag clears only on the ground, so a player in the air stays
            // awake.
            if (targetVelocity.magnitude > isWalkingTreshold || (rb.linearVelocity.magnitude > SleepTreshold || Input.GetKey(jumpKey)))
            {
                isWalking = true;
            }
            else
            {
                if (isGrounded) isWalking = false;
            }

            // Sprinting needs the key, stamina left, no cooldown and no crouch; otherwise the walk
            // branch runs.
            if (enableSprint && Input.GetKey(sprintKey) && sprintRemaining > 0f && !isSprintCooldown && !isCrouched)
            {
                // Calculate how to get there
                Vector3 targetVelocitySprint = transform.TransformDirection(targetVelocity) * sprintSpeed;

                // Apply a force that attempts to reach our target velocity
                Vector3 velocity = rb.linearVelocity;
                // Example: a target of 7 forward against a current 2 gives a change of 5, within
                // the cap of 10; with movementReduction 0.5 only 2.5 is applied.
                Vector3 velocityChange = (targetVelocitySprint - velocity);

                // Limit force
                velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange) * movementReduction;
                velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange) * movementReduction;
                // Vertical change is zeroed so gravity, jumps and falls are left to physics.
                velocityChange.y = 0;

                // Player is only moving when valocity change != 0
                // Makes sure fov change only happens during movement
                if (velocityChange.x != 0 || velocityChange.z != 0)
                {
                    isSprinting = true;

                    if (hideBarWhenFull && !unlimitedSprint)
                    {
                        sprintBarCG.alpha += 5 * Time.deltaTime;
                    }
                }

                rb.AddForce(velocityChange, ForceMode.VelocityChange);
            }
            else
            {
                isSprinting = false;

                // Fading out waits until stamina is exactly full, which the refill clamp to
                // sprintDuration makes reachable.
                if (hideBarWhenFull && sprintRemaining == sprintDuration)
                {
                    sprintBarCG.alpha -= 3 * Time.deltaTime;
                }

                // Movement calculations while not sprinting
                Vector3 targetVelocityWalk = transform.TransformDirection(targetVelocity) * walkSpeed;

                // Apply a force that attempts to reach our target velocity
                Vector3 velocity = rb.linearVelocity;
                Vector3 velocityChange = (targetVelocityWalk - velocity);

                // Limit force
                velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange) * movementReduction;
                velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange) * movementReduction;
                velocityChange.y = 0;
                rb.AddForce(velocityChange, ForceMode.VelocityChange);
            }
        }

        else
        {
            // Magic part to allow block of player movement but not mouse movement
            Vector3 targetVelocity = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            // With movement blocked, any move, jump or crouch key shows a hint instead of moving.
            if (targetVelocity.magnitude > 0f || Input.GetKey(jumpKey) || Input.GetKey(crouchKey))
            {
                HintManager.Instance.ShowHintForDuration(HintManager.HintType.CannotWalkYet, hideAfter: 1f);

            }
        }

            if (isWalking)
        {
            // Walking lowers friction so the capsule glides, and WakeUp keeps the rigidbody
            // simulated.
            physicsmaterial.dynamicFriction = FrictionWhenWalking;
            physicsmaterial.staticFriction = FrictionWhenWalking;
            rb.WakeUp();

            // Example: with an interval of 0.1, a grounded walker hears a step sound for the
            // current surface every 0.1 seconds.
            footstepTimer -= Time.fixedDeltaTime;

            if (footstepTimer <= 0f && isGrounded)
            {
                // volej metodu PlayRandom s odpovídající kategorií
                switch (currentSurface)
                {
                    case "Wall":
                        AudioManager.Instance.PlayRandom("Footstep_Wall");
                        break;
                    case "Grabbable":
                        AudioManager.Instance.PlayRandom("Footstep_Grabbable");
                        break;
                    default:
                        AudioManager.Instance.PlayRandom("Footstep_Default");
                        break;
                }

                footstepTimer = footstepInterval;
            }
            
        }
        else
        {
            // Standing uses higher friction so the player does not slide.
            physicsmaterial.dynamicFriction = FrictionWhenStanding;
            physicsmaterial.staticFriction = FrictionWhenStanding;
            // Uspí Rigidbody pouze pokud není hráč ve vzduchu
            if (isGrounded && !Input.anyKey)
            {
                // The rigidbody is put to sleep only when grounded, with no key held and below
                // SleepTreshold, so a player in the air keeps responding to gravity.
                if (rb.linearVelocity.magnitude < SleepTreshold)
                    rb.Sleep();
            }
        }
        // pokud hráč není na zemi, Rigidbody bude aktivní – reaguje na gravitaci
    }

    public void SetHoldingSuitcase(bool value)
    {
        isholdingSuitcase = value;
    }

    /// <summary>
    /// Flips the flag, so two calls restore the previous state.
    /// </summary>
    public void toggleMovement()
    {
        playerCanMove = !playerCanMove;
    }

    /// <summary>
    /// Sets both flags, so Update skips mouse look whether or not an object is held.
    /// </summary>
    public void LockCameraMovement()
    {
        cameraCanMove = false;
        isRightButtonPressed = true;
    }

    public void UnlockCameraMovement()
    {
        cameraCanMove = true;
        isRightButtonPressed = false;
    }

    // Sets isGrounded based on an overlap sphere below the player object
    private void CheckGround()
    {
        // Pozice zdroje paprsku (upravíme podle crouch)
        Vector3 origin = new Vector3(transform.position.x, transform.position.y - transform.localScale.y * 0.9f, transform.position.z);

        // Pokud je hráč v dřepu, posuneme origin o něco výše, abychom kontrolovali spíš vzduch nad sebou
        if (isCrouched)
        {
            // Crouching raises the sphere by GroundCheckHeight.
            origin += Vector3.up * GroundCheckHeight;
        }

        float radius = GroundCheckRadius;
        // Only colliders on GroundMask count, and the held object is skipped below, so standing on
        // a carried item does not ground the player.
        Collider[] hitColliders = Physics.OverlapSphere(origin, radius, GroundMask);

        bool groundedFound = false;

        foreach (var col in hitColliders)
        {
            if (col.gameObject != heldObject)
            {
                groundedFound = true;
                break;
            }
        }

        isGrounded = groundedFound;


        // A landing is the change from not grounded to grounded; the sound plays only if the
        // player was already falling and is still moving down at 2.5 or more at the default
        // threshold.
        if (!wasGrounded && isGrounded)
        {
            // Player právě dopadl
            //Pokud před dopadem padal rychle (byla v pádu a down velocita další než threshold):           
            if (wasFalling && rb.linearVelocity.y <= fallVelocityThreshold)
            {
                // Přehraj zvuk DOPADU

                AudioManager.Instance.PlayRandom("Landing");
            }

        }

        // A small dead zone of -0.1 keeps resting jitter from counting as falling.
        wasFalling = rb.linearVelocity.y < -0.1f;
        wasGrounded = isGrounded;

        // The surface comes from the first collider that is not the held object; the wall mask is
        // checked before the grabbable mask, so a layer in both counts as Wall.
        if (groundedFound)
        {
            foreach (var col in hitColliders)
            {
                if (col.gameObject != heldObject)
                {
                    var layer = col.gameObject.layer;

                    if ((wallLayer.value & (1 << layer)) != 0)
                    {
                        currentSurface = "Wall";
                        return;
                    }
                    else if ((grabbableLayer.value & (1 << layer)) != 0)
                    {
                        currentSurface = "Grabbable";
                        return;
                    }
                    else
                    {
                        currentSurface = "Default";
                        return;
                    }
                }
            }
        }
        else
        {
            currentSurface = "None";
        }


    }

    /// <summary>
    /// Saves the value at once, so Start loads it on the next run.
    /// </summary>
    public void SetMouseSensitivity(float value)
    {
        mouseSensitivity = value;
        PlayerPrefs.SetFloat("MouseSensitivity", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Scales the impulse down as upward speed rises: at 0 the factor is 1, at 5 of 10 it is 0.5,
    /// and at 10 or more it is 0. Falling speeds give more than 1, which is clamped back to 1.
    /// </summary>
    private void Jump()
    {
        if (isGrounded)
        {
            rb.WakeUp();
            float currentUpwardVelocity = rb.linearVelocity.y;
            float jumpFactor = Mathf.Clamp01(1f - currentUpwardVelocity/maxUpwardVelocity); //Ikaří skok zeslabuje s velocitou

            float adjustedJumpPower = jumpPower * jumpFactor;

            AudioManager.Instance.PlayRandom("Jump");

            rb.AddForce(Vector3.up * adjustedJumpPower, ForceMode.Impulse);
            // Marked as airborne right away, so a second jump press before the next ground check
            // is refused.
            isGrounded = false;
        }

        // In toggle mode a jump also stands the player up, without a headroom check.
        if (isCrouched && !holdToCrouch)
            ToggleCrouch();
    }

    /// <summary>
    /// Switches between capsule heights of 2 and 1 and between the normal and crouch walk speeds;
    /// isCrouched flips only after the branch has read it.
    /// </summary>
    private void ToggleCrouch()
    {
     if (rb != null)
    rb.WakeUp();
        // Toggle crouch
        if (isCrouched)
        {
            capsuleCollider.height = 2f;
            walkSpeed = initialWalkSpeed;
        }
        else
        {
            capsuleCollider.height = 1f;
            walkSpeed = crouchWalkSpeed;
        }

        isCrouched = !isCrouched;
    }

    /// <summary>
    /// Same scaling as Jump at one fifth of the power, and without the jump sound.
    /// </summary>
    private void MiniJump()
    {
        if (isGrounded)
        {
            rb.WakeUp();
            float currentUpwardVelocity = rb.linearVelocity.y;
            float jumpFactor = Mathf.Clamp01(1f - currentUpwardVelocity / maxUpwardVelocity); //Ikaří skok zeslabuje s velocitou

            float adjustedJumpPower = jumpPower/5 * jumpFactor;

            rb.AddForce(Vector3.up * adjustedJumpPower, ForceMode.Impulse);
            isGrounded = false;
        }

        if (isCrouched && !holdToCrouch)
            ToggleCrouch();
    }
}
