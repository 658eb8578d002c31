/*
 * Destroys the assigned GhostToDelete object once a collider tagged Sticktag enters this trigger.
 */
using UnityEngine;

public class DeleteGhost : MonoBehaviour
{
    public string Sticktag = "Stick";
    public GameObject GhostToDelete;
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(Sticktag) )
            Destroy(GhostToDelete);

    }
}
