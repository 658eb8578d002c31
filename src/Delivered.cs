/*
 * When a collider carrying the configured tag hits this object, plays a victory sound, fires the
 * inspector event and uploads the score to a leaderboard named after the active scene.
 * ScoreManager is looked up once in Start, so without one in the scene every delivery skips the
 * upload with a warning.
 */
using UnityEngine;
using UnityEngine.Events;

public class Delivered : MonoBehaviour
{
    public string Tag = "Kufer"; 
    [Header("Event to Call on Collision Enter")]
    public UnityEvent onCollisionEnterEvent;

    private ScoreManager scoreManager;

    private void Start()
    {
        scoreManager = FindFirstObjectByType<ScoreManager>();
        if (scoreManager == null)
        {
            Debug.LogError("ScoreManager not found in the scene.");
        }
    }
    
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag(Tag) && !collision.collider.CompareTag("Player")) 
        {
            if (Tag == "Kufer")
            {
                AudioManager.Instance.Play("Victory");
            }
            onCollisionEnterEvent?.Invoke();
            Debug.Log("Kufer delivered! Event invoked.");

            // For example, a scene named Level1 gives the id Level1_leaderboard.
            string leaderboardId = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "_leaderboard";
            Debug.Log("Trying to upload to leaderboard: " + leaderboardId);
            
            if (scoreManager != null)
            {
                scoreManager.UploadScore(leaderboardId);
            }
            else
            {
                Debug.LogWarning("ScoreManager not available, score not uploaded.");
            }
        }
    }

    public void LoadScene(string name)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
    }
}
