using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BalloonAnimatorOffset : MonoBehaviour
{
    private Animator animator;

    [SerializeField] private string animationStateName = "BalloonFloat";

    private void Awake()
    {
        animator = GetComponent<Animator>();

        // Random start at any point in the animation
        float normalizedTime = Random.Range(0f, 1f);

        // Play the animation starting at the random time
        animator.Play(animationStateName, 0, normalizedTime);

        // Randomize playback speed slightly
        animator.speed = Random.Range(0.95f, 1.05f);
    }
}
