/*
 * Casts a ray from the main camera every frame and, the first time it hits this object's own
 * collider within lookRange, notifies the tutorial manager.
 */
using UnityEngine;

public class LookAtTrigger : TutorialTriggerBase
{
    public float lookRange = 10f;
    private Camera playerCamera;
    private bool triggered = false;

    void Start()
    {
        playerCamera = Camera.main;
    }

    void Update()
    {
        if (triggered) return;

        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
        if (Physics.Raycast(ray, out RaycastHit hit, lookRange))
        {
            if (hit.collider.gameObject == gameObject)
            {
                // Latched before notifying, so the manager hears about this object only once.
                triggered = true;
                NotifyTutorialManager();
            }
        }
    }
}
