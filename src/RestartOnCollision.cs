/*
 * Handles collisions with this object. A player carrying the suitcase, or any object tagged Kufer,
 * reloads the active scene, while a player without the suitcase is moved to the respawn point and
 * stopped. Objects on the Grabbable layer that touch it are destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartOnCollision : MonoBehaviour
{
    [Tooltip("Name of the respawn point object in the scene")]
    public GameObject respawnPointName;

    private string sceneName;

    private void Start()
    {
        // Cached once, so a reload restarts whichever scene was active when this object started.
        sceneName = SceneManager.GetActiveScene().name;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // Expects the Player object to carry an ObjectGrabber; holdingSuitcase chooses between
            // a full scene reload and a respawn.
            if (collision.gameObject.GetComponent<ObjectGrabber>().holdingSuitcase)
            {
                SceneManager.LoadScene(sceneName);
            }
            else
            {
                Transform respawn = respawnPointName != null ? respawnPointName.transform : null;
                if (respawn != null)
                {
                    // Teleport player
                    collision.gameObject.transform.position = respawn.position;
                    collision.gameObject.transform.rotation = respawn.rotation;
                    GameManager.Instance.RegisterRestart();

                    // Zero out movement
                    Rigidbody playerRb = collision.gameObject.GetComponent<Rigidbody>();
                    // Clearing both velocities stops the player from keeping the momentum it had
                    // before the teleport.
                    if (playerRb != null)
                    {
                        playerRb.linearVelocity = Vector3.zero;
                        playerRb.angularVelocity = Vector3.zero;
                    }
                }
                else
                {
                    Debug.LogWarning($"Respawn point '{respawnPointName}' not found in the scene.");
                }
            }
        }
        // The three checks are independent, so a single collision can match more than one branch.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Grabbable"))
        {
            Destroy(collision.gameObject);
        }
        if (collision.gameObject.CompareTag("Kufer")){
                GameManager.Instance.RegisterRestart();
            SceneManager.LoadScene(sceneName);
        }
    }
}
