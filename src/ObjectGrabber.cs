using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

public class ObjectGrabber : MonoBehaviour
{
    [Header("Customizable Keybinds")]
    public KeyCode spawnStickKey = KeyCode.F;
    public KeyCode spawnPlankKey = KeyCode.G;

    public float grabDistance = 3f;
    public float grabForce = 10f;
    public float grabbedThingWeight = 0.01f;
    public float rotationSpeed = 5f;
    public float scrollRotationSpeed = 15f; // New variable for scroll-based rotation speed
    [Header("Grab Distance Limits")]
    public float minGrabDistance = 0.5f; // Minimum allowed grab distance
    public float maxGrabDistance = 5f;   // Maximum allowed grab distance
    public float scrollSpeed = 3f;       // Speed at which the grab point moves with scrolling
    [Header("Maximum force settings - otherwise release object")]
    public float maxPullForce = 50f;  // Tested this with 25, also worked
    public float maxTorqueForce = 30f; // Tested same
    public Rigidbody grabbedObject;
    
    private List<Rigidbody> grabbedGroup = new List<Rigidbody>();
    private Dictionary<Rigidbody, float> originalMasses = new Dictionary<Rigidbody, float>();
    private List<Collider> grabbedGroupColliders = new List<Collider>();
    
    public Transform holdPointDistance;

    public LayerMask grabbableLayer;
    public LayerMask wallLayer;
    public LayerMask kuferLayer;

    public GameObject moreSpaceNeededPrefab;

    private Camera playerCamera;

    private FirstPersonController fpc;

    private SuitcasePickup suitcasePickup;

    private Collider grabbedCollider;

    private float lastMass;

    public PhysicsMaterial slipperyMaterial;
    private PhysicsMaterial PreviousPhysicsMaterial;

    public Collider playerCollider;
    public bool Cheating = true;

    // Plank Sticks Prefabs
    public GameObject defaultStickPositionEmpty;

    public GameObject defaultPlankPositionEmpty;

    public GameObject markerPrefab;       // assign marker prefab in the Inspector

    private GameObject marker1;           // first marker
    private GameObject marker2;           // second marker


    // Assign the pole-specific prefab !!! AND ONLY ADD TO THIS LINE OF CODE IF YOU KNOW WHAT YOU ARE DOING
    public GameObject poleMarkerPrefab;  

    // Marker references
    private GameObject markerPole;
    private GameObject markerPole2;

    private Transform temporaryPivot;
    private Vector3 deltaRotation;
    
    private Inventory inventory;
    public bool isRotating = false;

    public bool holdingSuitcase;

    public bool Count = true;

    public StickMechanics stickMechanics;

    private bool ignoreNextClick;

    [Header("PlacementChecks")]
    public GameObject ghostPrefabPlank;
    public GameObject ghostPrefabStick;
    private GameObject currentGhost;
    private GhostPlacer ghostPlacer;

    private float scrollDelta;

    // Hooks in Events - this tool is so handy and Unity makes it look so fancy and clean (cheese factor : 10/10)

    [Header("Events")]
    [HideInInspector]
    public UnityEvent<Rigidbody> OnObjectGrabbed; // happens on grab

    [HideInInspector]
    public UnityEvent<Rigidbody> OnObjectReleased; // happens on release

    [HideInInspector] public UnityEvent OnStickAttached; // happens when stick is attached
    [HideInInspector] public UnityEvent OnObjectResetRotation;   // happens on reset rotation   
    [HideInInspector] public UnityEvent OnObjectManipulated; // happens on rotate (except: middle click)
    [HideInInspector] public UnityEvent OnObjectScrolled; // happens on scroll
    [HideInInspector] public UnityEvent OnPickedUpKufer; // happens on pickup

    // Inventory stuff
    [HideInInspector] public UnityEvent OnStoredInInventory; // happens when object is stored in inventory - not used
    [HideInInspector] public UnityEvent OnRetrievedFromInventory; // happens when object is retrieved from inventory - not used
    [HideInInspector] public UnityEvent OnLMBPressed; // happens when LMB is pressed
    [HideInInspector] public UnityEvent OnSpacePressed; // happens when space is pressed

    // spawning
    [HideInInspector] public UnityEvent OnStickSpawned; // happens when stick is spawned
    [HideInInspector] public UnityEvent OnPlankSpawned; // happens when plank is spawned

    private UITutorialManager uiTutorialManager;

    public bool hasRope;

    private Material originalMaterial;
    public Material highlightMaterial;
    private Rigidbody rbThis;

    void Start()
    {
        AudioManager.Instance.Play("Ambient");

        playerCamera = Camera.main;

        fpc = GetComponent<FirstPersonController>();

        inventory = GetComponent<Inventory>();

        uiTutorialManager = GetComponent<UITutorialManager>();

        rbThis = GetComponent<Rigidbody>();

        if (poleMarkerPrefab != null)
        {
            markerPole = Instantiate(poleMarkerPrefab);
            markerPole.SetActive(false);

            markerPole2 = Instantiate(poleMarkerPrefab);
            markerPole2.SetActive(false);

            SetTransparent(markerPole);
            SetTransparent(markerPole2);
        }

        // Load saved keybindings
        LoadKeybinds(); // New method! Makes keybind stuff easier and also saves it for when game works!1
    }

    void Update()
    {
        scrollDelta = Input.GetAxis("Mouse ScrollWheel");

        if (Cheating && !fpc.flyMode)
        {
            ShowPlacementHints();
            if (grabbedObject == null || grabbedObject.tag != "Stick")
            {
                HidePlacementMarkers();
            }
            
            if (Input.GetKeyDown(spawnStickKey))
            {
                if (holdingSuitcase)
                {
                    HintManager.Instance.ShowHint(HintManager.HintType.CannotSpawnWhileHoldingSuitcase);
                    Invoke("HideSuitcaseHint", 2f);
                    return;
                }

                //check if the player has enough money to spawn the stick
                if (GameManager.Instance.currentGameMode == GameMode.BudgetMode || GameManager.Instance.currentGameMode == GameMode.Medium) 
                {
                    if (!GameManager.Instance.CanAfford(GameManager.Instance.stickCost))
                    {
                        Debug.Log("Cannot spawn stick, not enough money!");
                        AudioManager.Instance.Play("ErrorSound");
                        return;
                    }
                }
                
                if (fpc.heldObject != null && fpc.heldObject.CompareTag("Stick"))
                {
                    return; // Prevent creating multiple ghosts
                }

                HidePlacementMarkers();

                if (currentGhost != null)
                {
                    Destroy(currentGhost);
                    currentGhost = null;
                }

                if (fpc.heldObject != null && fpc.heldObject.CompareTag("Plank"))
                {
                    Destroy(fpc.heldObject);
                    fpc.heldObject = null;
                    GameManager.Instance.Refund(GameManager.Instance.plankCost);
                }

                // Spawn Zylinder rot Stick | Position -> defaultStickPositionEmpty
                currentGhost = Instantiate(ghostPrefabStick, defaultStickPositionEmpty.transform.position, defaultStickPositionEmpty.transform.rotation);
                currentGhost.transform.SetParent(defaultStickPositionEmpty.transform);
                ghostPlacer = currentGhost.GetComponent<GhostPlacer>();
                
            }
            else if (Input.GetKeyUp(spawnStickKey) && currentGhost != null)
            {
                if (ghostPlacer.isValidPlacement)
                {
                    // Only then will a valid variable spawn, when the player has enough money
                    if (GameManager.Instance.currentGameMode == GameMode.BudgetMode || GameManager.Instance.currentGameMode == GameMode.Medium) 
                    {
                        if (GameManager.Instance.TrySpendMoney(GameManager.Instance.stickCost)){
                            Rigidbody spawned = inventory.SpawnObject(inventory.GetPrefab(0)); // key 0 = stick
                            spawned.WakeUp();
                            spawned.linearVelocity = Vector3.down * 0.1f; // slight downward nudge
                            OnStickSpawned?.Invoke(); // stick spawned, yay!
                            GrabObject(spawned); // Grab the object immediately like in the original, yes
                            AudioManager.Instance.Play("SpawnPlank");

                        }else 
                        {
                            Debug.Log("Cannot spawn stick, budget exceeded!");
                            AudioManager.Instance.Play("ErrorSound");
                        }
                    }
                    else
                    {
                        Rigidbody spawned = inventory.SpawnObject(inventory.GetPrefab(0)); // key 0 = stick
                        spawned.WakeUp();
                        spawned.linearVelocity = Vector3.down * 0.1f; // slight downward nudge
                        OnStickSpawned?.Invoke(); // stick spawned, yay!
                        GrabObject(spawned); // Grab the object immediately like in the original, yes
                        AudioManager.Instance.Play("SpawnPlank");
                    }

                }
                Destroy(currentGhost);
                currentGhost = null;
            }

            if (Input.GetKeyDown(spawnPlankKey))
            {
                if (holdingSuitcase)
                {
                    HintManager.Instance.ShowHint(HintManager.HintType.CannotSpawnWhileHoldingSuitcase);
                    Invoke("HideSuitcaseHint", 2f);
                    return;
                }
                
                // check if the player has enough money to spawn the plank
                if (GameManager.Instance.currentGameMode == GameMode.BudgetMode || GameManager.Instance.currentGameMode == GameMode.Medium) 
                {
                    if (!GameManager.Instance.CanAfford(GameManager.Instance.plankCost))
                    {
                        Debug.Log("Cannot spawn plank, not enough money!");
                        AudioManager.Instance.Play("ErrorSound");
                        return;
                    }
                }

                if (fpc.heldObject != null && fpc.heldObject.CompareTag("Plank"))
                {
                    return; // Prevent creating multiple ghosts
                }

                HidePlacementMarkers();

                if (currentGhost != null)
                {
                    Destroy(currentGhost);
                    currentGhost = null;
                }

                if (fpc.heldObject != null && fpc.heldObject.CompareTag("Stick"))
                {
                    Destroy(fpc.heldObject);
                    fpc.heldObject = null;
                    GameManager.Instance.Refund(GameManager.Instance.stickCost);
                }
                
                // Spawn Planke rot | Position -> defaultPlankPositionEmpty
                currentGhost = Instantiate(ghostPrefabPlank, defaultPlankPositionEmpty.transform.position, defaultPlankPositionEmpty.transform.rotation);
                currentGhost.transform.SetParent(defaultPlankPositionEmpty.transform);
                ghostPlacer = currentGhost.GetComponent<GhostPlacer>();
                
            }
            else if (Input.GetKeyUp(spawnPlankKey) && currentGhost != null)
            {
                if (ghostPlacer.isValidPlacement)
                {
                    // Only then will a valid variable spawn, when the player has enough money
                    if (GameManager.Instance.currentGameMode == GameMode.BudgetMode || GameManager.Instance.currentGameMode == GameMode.Medium) 
                    {
                        if (GameManager.Instance.TrySpendMoney(GameManager.Instance.plankCost)){
                            Rigidbody spawned = inventory.SpawnObject(inventory.GetPrefab(1)); // key 1 = plank
                            OnPlankSpawned?.Invoke(); // plank spawned, yay!
                            GrabObject(spawned); // Grab the object immediately like in the original, yes
                            AudioManager.Instance.Play("SpawnStick");

                        }else 
                        {
                            Debug.Log("Cannot spawn plank, budget exceeded!");
                            AudioManager.Instance.Play("ErrorSound");
                        }
                    }
                    else
                    {
                        Rigidbody spawned = inventory.SpawnObject(inventory.GetPrefab(1)); // key 1 = plank
                        OnPlankSpawned?.Invoke(); // plank spawned, yay!
                        GrabObject(spawned); // Grab the object immediately like in the original, yes
                        AudioManager.Instance.Play("SpawnStick");
                    }
                }
                Destroy(currentGhost);
                currentGhost = null;
            }
            

            // Cancel flag reset, for cool-off
            if (ignoreNextClick && !Input.GetMouseButton(0))
            {
                ignoreNextClick = false;
            }
        }

        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && !fpc.flyMode && !ignoreNextClick)
        {
            OnLMBPressed?.Invoke(); // yes, left mouse click was pressed
            
            if (holdingSuitcase)
            {
                suitcasePickup.Drop();
            }
            else if (grabbedObject != null)
            {
                ReleaseObject();
            }
            else if (!holdingSuitcase)
            {
                TryGrabObject();
            }
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryConnectToStick();
        }

        if (Input.GetKeyDown(KeyCode.R) && grabbedObject != null)
        {
            ResetObjectRotation();
        }

        HandleHints();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnSpacePressed?.Invoke();
        }

        // update right mouse button state
        if (fpc != null)
            fpc.isRightButtonPressed = Input.GetMouseButton(1);

        // if holding an object, rotate the pivot (instead of physically rotating the object)
        if (grabbedObject != null)
        {
            if (Input.GetMouseButton(1)) // right mouse button for rotation
            {
                if (Input.GetMouseButton(2)) // middle mouse button -> rotate around X for vertical obstacles
                {
                    float rotateInput = Input.GetAxis("Mouse X") * rotationSpeed;
                    temporaryPivot.Rotate(playerCamera.transform.forward, rotateInput, Space.World);
                }
                else
                {
                    float rotateX = Input.GetAxis("Mouse X") * rotationSpeed;
                    float rotateY = Input.GetAxis("Mouse Y") * rotationSpeed;

                    temporaryPivot.Rotate(transform.up, -rotateX, Space.World);
                    temporaryPivot.Rotate(playerCamera.transform.right, rotateY, Space.World);
                    OnObjectManipulated?.Invoke(); // object rotated, yay!
                }
            }
        

            // if stick -> hint for height position passing thru each other??
            if (grabbedObject.tag == "Stick")
            {
                ShowPlacementHints();
            }
        }

        // pressing space
        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnSpacePressed?.Invoke(); // space has been pressed, yay!
        }

        UpdatePivotScroll(scrollDelta);
    }

    void FixedUpdate()
    {
        MoveObject();
    }

    IEnumerator DelayedGrab(Rigidbody objToGrab)
    {
        // try increasing this minorly
        yield return new WaitForSeconds(0.005f);
        objToGrab.gameObject.SetActive(true);


        // The new setupstuff for currently grabbed object
        SetThingsUpForGrabbedObject(objToGrab, objToGrab.position);  


        // Call the same grab logic
        GrabObject(grabbedObject);
    }

    void HideSuitcaseHint() 
    {
        HintManager.Instance.HideHint(HintManager.HintType.CannotSpawnWhileHoldingSuitcase);
    }

    // calling ignoring the next click
    public void IgnoreNextClick()
    {
        ignoreNextClick = true;
    }

    // converting material to transparent, for marker prefab
    void SetTransparent(GameObject marker)
    {
        Renderer rend = marker.GetComponent<Renderer>();
        if (rend != null)
        {
            Color color = rend.material.color;
            color.a = 0.5f; // 50% transparency for the marker??
            rend.material.color = color;
        }
    }

    public void GrabObject(Rigidbody rb)
    {

        if (rb == null || grabbedObject != null)
        {
            return;
        }

        SetThingsUpForGrabbedObject(rb);

        if (HintManager.Instance.hintsEnabled) // don't show if hints are disabled
        {
            HintManager.Instance.ShowHint(HintManager.HintType.ManipulateObject); // yes, hint doesn't work when selecting obj through shop spawn
        }

        if (grabbedObject.CompareTag("Stick"))
        {
            stickMechanics = grabbedObject.GetComponent<StickMechanics>();

            if (stickMechanics != null)
            {
                stickMechanics.connectedToWall = false;
            }
        }

        // ignoring collisions between player & held object
        if (playerCollider != null && grabbedCollider != null)
        {
            Physics.IgnoreCollision(playerCollider, grabbedCollider, true);
        }
    }

    public void ReleaseObject()
    {
        if (grabbedObject == null)
        {
            return;
        }

        Rigidbody released = grabbedObject;
        ResetThingsAfterNoGrabbedObject(grabbedObject, temporaryPivot != null ? temporaryPivot.gameObject : null);

        HintManager.Instance.HideHint(HintManager.HintType.ManipulateObject);

        OnObjectReleased?.Invoke(released); // object has been released... kind of obvious :ooo
    }

    void LoadKeybinds()
{
    // for loading keybinds, as well as re-assigning new ones so that they stay upon closure
    // all stored in player preferences due to easier accessibility
    spawnStickKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("SpawnStickKey", "F"));
    spawnPlankKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("SpawnPlankKey", "G"));
}

public void SetSpawnStickKey(KeyCode newKey)
{
    spawnStickKey = newKey;
    PlayerPrefs.SetString("SpawnStickKey", newKey.ToString());
    PlayerPrefs.Save();
}

public void SetSpawnPlankKey(KeyCode newKey)
{
    spawnPlankKey = newKey;
    PlayerPrefs.SetString("SpawnPlankKey", newKey.ToString());
    PlayerPrefs.Save();
}


    IEnumerable<Rigidbody> GetJointedGroup(Rigidbody start)
    {
        HashSet<Rigidbody> result = new HashSet<Rigidbody>();
        Queue<Rigidbody> queue = new Queue<Rigidbody>();
        result.Add(start);
        queue.Enqueue(start);

        // cache all joints once
        Joint[] allJoints = FindObjectsOfType<Joint>();
        while (queue.Count > 0)
        {
            Rigidbody current = queue.Dequeue();

            // A) current object's own joints
            foreach (Joint j in current.GetComponents<Joint>())
            {
                if (j.connectedBody != null && result.Add(j.connectedBody))
                    queue.Enqueue(j.connectedBody);
            }

            // B) any other object that has a joint connected TO this one
            foreach (Joint j in allJoints)
            {
                if (j == null) continue;
                if (j.connectedBody == current)
                {
                    Rigidbody declaringRb = j.GetComponent<Rigidbody>();
                    if (declaringRb != null && result.Add(declaringRb))
                        queue.Enqueue(declaringRb);
                }
            }
        }

        return result;
    }

    public void TryConnectToStick(){
        if (grabbedObject == null || !grabbedObject.CompareTag("Stick")) return;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out RaycastHit hit, 3f)){
            StickMechanics otherStick = hit.collider.GetComponent<StickMechanics>();
            if (otherStick != null && otherStick.isEmbeddedInWall){
                // we're holding a stick and looking at an embedded stick -> connect them

                // bring in this script to check if "myselved stick is embedded" (or something like thatlol)
                StickMechanics myStick = grabbedObject.GetComponent<StickMechanics>();
                if (myStick == null)
                {
                    return;
                }

                Transform otherPoint = otherStick.GetClosestPoint(hit.point);
                Transform myClosestPoint = myStick.GetClosestPoint(otherPoint.position);

                if (otherPoint != null && myClosestPoint != null){
                    myStick.TryConnectStick(otherStick, otherPoint); // coooolllll
                }
            }
        }
    }


    void MoveObject()
    {
        // This is just a safety check - it should never trigger now with fixed execution order
        if (grabbedObject == null) return;

        // Still physically use the holdPoint, but now it represents the distance between the camera and the pivot
        Vector3 directionToPivot = (holdPointDistance.position - grabbedObject.position) * grabForce;

        if (directionToPivot.magnitude > maxPullForce)
        {
            ReleaseObject();
            return;
        }

        // apply movement velocity
        grabbedObject.linearVelocity = directionToPivot;

        AlignRotation(grabbedObject, temporaryPivot);
    }

    void UpdatePivotScroll(float scrollInput)
    {
        if (temporaryPivot == null || scrollInput == 0) return;

        // move the pivot closer/further based on scroll input
        Vector3 newPivotPosition = temporaryPivot.position + playerCamera.transform.forward * (scrollInput * scrollSpeed);
        float distanceFromPlayer = Vector3.Distance(playerCamera.transform.position, newPivotPosition);

        // Apply the new pivot position only if it's within the allowed range
        if (distanceFromPlayer >= minGrabDistance && distanceFromPlayer <= maxGrabDistance)
        {
            temporaryPivot.position = newPivotPosition;
            OnObjectScrolled?.Invoke(); // yes, object distance has been changed!
        }
    }

    // object rotation alignment
    void AlignRotation(Rigidbody rb, Transform target)
    {
        // new, smoother rotation: calculate the torque needed for smooth alignment with the camera pivot
        Vector3 torqueX = Vector3.Cross(rb.transform.right, target.right) * grabForce * 4;  // align X-axis
        Vector3 torqueY = Vector3.Cross(rb.transform.up, target.up) * grabForce * 4;        // align Y-axis
        Vector3 torqueZ = Vector3.Cross(rb.transform.forward, target.forward) * grabForce * 4;  // align Z-axis

        Vector3 totalTorque = torqueX + torqueY + torqueZ;

        // if the torque is too high, release the object before pulling it too fast and causing FPS issues
        if (totalTorque.magnitude > maxTorqueForce)
        {
            ReleaseObject();
            return;
        }

        rb.AddTorque(torqueX, ForceMode.Acceleration);
        rb.AddTorque(torqueY, ForceMode.Acceleration);
        rb.AddTorque(torqueZ, ForceMode.Acceleration);
    }

    void ResetObjectRotation()
    {
        if (grabbedObject == null)
        {
            return;
        }

        Transform referenceTransform = null;

        if (grabbedObject.CompareTag("Stick"))
        {
            referenceTransform = defaultStickPositionEmpty.transform;
        }
        else if (grabbedObject.CompareTag("Plank"))
        {
            referenceTransform = defaultPlankPositionEmpty.transform;
        }

        if (referenceTransform == null)
        {
            return;
        }

        // Compute all equivalent aligned rotations
        Quaternion currentRotation = grabbedObject.transform.rotation;

        Quaternion aligned = referenceTransform.rotation;
        Quaternion alignedFlipped = aligned * Quaternion.AngleAxis(180, Vector3.up);

        // Also include "tilted up" versions if needed
        Quaternion alignedTiltedUp = aligned * Quaternion.AngleAxis(180, Vector3.right); // flip on X
        Quaternion alignedTiltedUpFlipped = alignedTiltedUp * Quaternion.AngleAxis(180, Vector3.up);

        // Store possible target rotations
        Quaternion[] possibleTargets = new Quaternion[]
        {
            aligned,
            alignedFlipped,
            alignedTiltedUp,
            alignedTiltedUpFlipped
        };

        // Choose rotation closest to current one
        Quaternion bestTarget = possibleTargets[0];
        float smallestAngleDifference = Quaternion.Angle(currentRotation, bestTarget);

        for (int i = 1; i < possibleTargets.Length; i++)
        {
            float candidateAngle = Quaternion.Angle(currentRotation, possibleTargets[i]);
            if (candidateAngle < smallestAngleDifference)
            {
                smallestAngleDifference = candidateAngle;
                bestTarget = possibleTargets[i];
            }
        }

        // Apply best rotation directly without smoothing
        temporaryPivot.rotation = bestTarget;

        OnObjectResetRotation?.Invoke();
    }

    // Calculates the shortest rotation path correctly,
    // which is important in order for the rotation with R to work
    float GetClosestAngle(float currentAngle, float targetAngle)
    {
        float delta = Mathf.DeltaAngle(currentAngle, targetAngle);

        // Check if rotating in the opposite direction is shorter
        float alternativePath1 = Mathf.DeltaAngle(currentAngle, targetAngle + 180);
        float alternativePath2 = Mathf.DeltaAngle(currentAngle, targetAngle - 180);

        // Convert to shortest possible rotation
        if (Mathf.Abs(alternativePath1) < Mathf.Abs(delta))
        {
            delta = alternativePath1;
        }

        if (Mathf.Abs(alternativePath2) < Mathf.Abs(delta))
        {
            delta = alternativePath2;
        }

        return currentAngle + delta; // Apply the adjusted rotation
    }

    void HandleHints()
    {
        if (!GameSettingsManager.Instance.enableHints) {
            return;
        }
        // for the hints :-)
        
        RaycastHit hit;

        if (Physics.Raycast(playerCamera.ScreenPointToRay(Input.mousePosition), out hit, grabDistance, grabbableLayer | kuferLayer) && grabbedObject == null)
        {
            if (hit.rigidbody != null)
            {
                if (hit.rigidbody.tag != "Kufer")
                {
                    HintManager.Instance.ShowHint(HintManager.HintType.GrabThing);
                    HintManager.Instance.HideHint(HintManager.HintType.PickupKufer);
                }
                else // hinting for if player pressed LMB while looking at kufer -> else so that it doesn't overlap and confuse user :-D
                {
                    HintManager.Instance.ShowHint(HintManager.HintType.PickupKufer);
                    HintManager.Instance.HideHint(HintManager.HintType.GrabThing);
                }
            }
        }
        else
        {
            // if player is holding smth, or if theres simply nothing to grab, hide the hint
            HintManager.Instance.HideHint(HintManager.HintType.GrabThing);
            HintManager.Instance.HideHint(HintManager.HintType.PickupKufer);
        }
    }

    void TryGrabObject()
    {
        Ray ray = playerCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // checks if we're pointing at a suitcase
        if (Physics.Raycast(ray, out hit, grabDistance))
        {
            if (hit.rigidbody == null)
            {
                return;
            }

            if (hit.rigidbody.tag == "Kufer")
            {
                suitcasePickup = hit.rigidbody.GetComponent<SuitcasePickup>();

                if (suitcasePickup != null)
                {
                    suitcasePickup.PickUp();
                    OnPickedUpKufer?.Invoke(); // yes
                    return; // return to prevent grabbing instead
                }
            }
        }

        // raycast for grabbing objects
        if (Physics.Raycast(ray, out hit, grabDistance, grabbableLayer, QueryTriggerInteraction.Ignore)) // go through sensors
        {
            AudioManager.Instance.Play("GrabObject");

            if (hit.rigidbody == null)
            {
                return;
            }

            stickMechanics = hit.rigidbody.GetComponent<StickMechanics>();
            if(stickMechanics != null && stickMechanics.isAttached)
            {
                stickMechanics.DetachStick();
            }

            // also new setup stuff for the thing to be grabbed
            SetThingsUpForGrabbedObject(hit.rigidbody, hit.point);

            if (HintManager.Instance.hintsEnabled) // don't show if hints are disabled
            {
                HintManager.Instance.ShowHint(HintManager.HintType.ManipulateObject); // yes, hint doesn't work when selecting obj through shop spawn
            }

            if (stickMechanics != null)
            {
                stickMechanics.UnstickFromWall();
            }

            OnObjectGrabbed?.Invoke(grabbedObject); // object has been grabbed => event
        }
    }

    public void SetThingsUpForGrabbedObject(Rigidbody rb, Vector3? temporaryPivotPosition = null) // Reusable function to prevent code-bloating
    {
        Vector3 pivotPosition = temporaryPivotPosition ?? rb.position;

        grabbedObject = rb; // keep track of grabbed object
        grabbedCollider = rb.GetComponent<Collider>();
        fpc.heldObject = grabbedObject.gameObject;

        // new complex freezing & unfreezing
        grabbedGroup.Clear();
        originalMasses.Clear();

        grabbedGroup.AddRange(GetJointedGroup(rb));

        foreach (Rigidbody groupRb in grabbedGroup)
        {
            if (groupRb == null) continue;

            originalMasses[groupRb] = groupRb.mass;
            groupRb.mass = grabbedThingWeight;
            groupRb.useGravity = false;
            groupRb.isKinematic = false;
            groupRb.angularDamping = 10f;
            groupRb.linearDamping = 10f;

        }


        

        // new stuff to prevent stick from edging out to camera if & when looked directly at
        PreviousPhysicsMaterial = grabbedCollider.material;
        grabbedCollider.material = slipperyMaterial;

        // ignore player collisions with all members
        grabbedGroupColliders.Clear();
        foreach (Rigidbody rbGroup in grabbedGroup)
        {
            if (rbGroup)
                grabbedGroupColliders.AddRange(
                    rbGroup.GetComponentsInChildren<Collider>(true) // new way, equal to original, just much cleaner
                );
        }

        if (playerCollider != null)
        {
            foreach (Collider col in grabbedGroupColliders)
            {
                if (col) Physics.IgnoreCollision(playerCollider, col, true);
            }
        }

        // if pivot doesnt exist, create it
        if (temporaryPivot == null)
        {
            temporaryPivot = new GameObject("TempPivot").transform;
        }

        // attach the pivot to the camera
        temporaryPivot.SetParent(playerCamera.transform);
        
        // set pivot position to where the player clicked
        temporaryPivot.position = pivotPosition;
        
        // match pivot rotation to object's current rotation
        temporaryPivot.rotation = grabbedObject.transform.rotation;
        
        // move holdPoint to the object and attach it to the pivot
        holdPointDistance.position = rb.position;
        holdPointDistance.SetParent(temporaryPivot);

        // disable gravity to make turning it feel smoother
        rb.useGravity = false;
        rb.isKinematic = false;
        lastMass = rb.mass;
        rb.mass = grabbedThingWeight;

        rb.angularDamping = 10f;
        rb.linearDamping = 10f;

        // Ignore collision with player
        if (playerCollider != null && grabbedCollider != null)
        {
            Physics.IgnoreCollision(playerCollider, grabbedCollider, true);
        }

        if (grabbedObject.CompareTag("Stick"))
        {
            stickMechanics = grabbedObject.GetComponent<StickMechanics>();
        }
        
        // New highlight code
        if (grabbedObject.CompareTag("Stick") || grabbedObject.CompareTag("Plank"))
        {
            Renderer rend = grabbedObject.GetComponent<Renderer>();

            if (rend != null)
            {
                originalMaterial = rend.material;
                rend.material = highlightMaterial;
            }
        }
    }

    public void ResetThingsAfterNoGrabbedObject(Rigidbody rb, GameObject tempPivot = null){

        // reset collision ignore for all members
        if (playerCollider != null && grabbedGroupColliders != null)
        {
            foreach (Collider col in grabbedGroupColliders)
            {
                if (col) Physics.IgnoreCollision(playerCollider, col, false);
            }
        }
        grabbedGroupColliders.Clear();

        // restore
        foreach (Rigidbody groupRb in grabbedGroup)
        {
            if (groupRb == null) continue;
            if (originalMasses.TryGetValue(groupRb, out float oldMass))
                groupRb.mass = oldMass;

            groupRb.useGravity = true;
            groupRb.isKinematic = false;
            groupRb.angularDamping = 0.05f;
            groupRb.linearDamping = 0f;
        }

        grabbedGroup.Clear();
        originalMasses.Clear();

        // Restore collision with player
        if (playerCollider != null && grabbedCollider != null)
        {
            Physics.IgnoreCollision(playerCollider, grabbedCollider, false);
        }

        if (grabbedCollider != null)
        {
            grabbedCollider.material = PreviousPhysicsMaterial;
        }
        
        
        grabbedObject = null;
        fpc.heldObject = null;
        grabbedCollider = null;

        // cleanup the temp pivot
        if (temporaryPivot != null)
        {
            Destroy(temporaryPivot.gameObject);
        }

        // reparent holdPoint back to the camera
        holdPointDistance.SetParent(playerCamera.transform);

        // hide marker once released
        if (markerPole != null) markerPole.SetActive(false);
        if (markerPole2 != null) markerPole2.SetActive(false);

        if (rb.CompareTag("Stick") || rb.CompareTag("Plank"))
        {
            Renderer rend = rb.GetComponent<Renderer>();

            if (rend != null && originalMaterial != null)
            {
                rend.material = originalMaterial;
            }
        }
    }

    // Called by Kufer upon pickup
    public void HideMarkers()
    {
        if (markerPole != null) markerPole.SetActive(false);
        if (markerPole2 != null) markerPole2.SetActive(false);
    }

    // Call when suitcaseholding status changes
    public void SetHoldingSuitcase(bool holding)
    {
        holdingSuitcase = holding;
    }

    public void NoSpaceForSpawn()
    {
        RaycastHit hit;

        if (Physics.Raycast(playerCamera.ScreenPointToRay(Input.mousePosition), out hit, 3f))
        {
            Quaternion targetRotation = Quaternion.LookRotation(playerCamera.transform.forward);

            Destroy(Instantiate(moreSpaceNeededPrefab, hit.point + (playerCamera.transform.forward * -0.5f), targetRotation), 0.3f);
        }
    }

    void HidePlacementMarkers()
    {
        if (markerPole != null) markerPole.SetActive(false);
        if (markerPole2 != null) markerPole2.SetActive(false);
    }

    void ShowPlacementHints()
    {
        // only show placement hints if we are actually holding something
        if (grabbedObject == null || grabbedObject.tag != "Stick")
        {
            HidePlacementMarkers();
            return;
        }

        if (markerPole == null || markerPole2 == null)
        {
            return;
        }

        // check if stick ref is present
        if (stickMechanics == null || stickMechanics.startPoint == null || stickMechanics.endPoint == null)
        {
            return;
        }

        // we gotta shoot two rays, one from each end in the direction of the stick
        Vector3 startPos = stickMechanics.startPoint.position;
        Vector3 endPos = stickMechanics.endPoint.position;

        Vector3 dirToEnd = (endPos - startPos).normalized;            // startPoint → endPoint
        Vector3 dirToStart = -dirToEnd;                               // endPoint → startPoint

        RaycastHit hit1, hit2;

        bool hit1Found = Physics.Raycast(startPos, dirToEnd, out hit1, 10f, wallLayer);
        bool hit2Found = Physics.Raycast(endPos, dirToStart, out hit2, 10f, wallLayer);

        // if we hit (!) a wall, show wall marker, else hide
        if (hit1Found && hit2Found)
        {
            // pick the one with the smaller distance
            if (hit1.distance < hit2.distance)
            {
                ShowMarker(markerPole, hit1, -1f);
                // we gotta hide the other marker (lol)
                markerPole2.SetActive(false);
            }
            else
            {
                ShowMarker(markerPole2, hit2, 1f);
                markerPole.SetActive(false);
            }
        }
        else if (hit1Found)
        {
            ShowMarker(markerPole, hit1, -1f);
            markerPole2.SetActive(false);
        }
        else if (hit2Found)
        {
            ShowMarker(markerPole2, hit2, 1f);
            markerPole.SetActive(false);
        }
        else
        {
            HidePlacementMarkers();
            return;
        }
    }

    // new function for marker visibility - works nicely! :D
    void ShowMarker(GameObject marker, RaycastHit hit, float depthOffset)
    {
        if (marker == null) return;

        // compute marker center so it sits exactly on the wall
        Vector3 markerPos = hit.point + grabbedObject.transform.up * depthOffset;

        marker.SetActive(true);
        marker.transform.position = markerPos;
        marker.transform.rotation = grabbedObject.transform.rotation;
    }
}
