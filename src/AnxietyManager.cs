using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class AnxietyManager : MonoBehaviour
{
    [Header("References")]
    public Transform player; // Reference to the player's transform
    public Transform kufer; // Reference to the Kufer's transform
    public Camera mainCamera; // Reference to the main camera

    public AudioSource audioSource; // Reference to an AudioSource for sound effects

    public float maxAnxiety = 100f; // Maximum anxiety level
    [Header("Anxiety Settings")]
    public float anxietyLevel; // Current anxiety level
    public float anxietyDecreaseRate = 10f; // Rate at which anxiety decreases per second when close to Kufer

    [Header("Distance Thresholds")]
    public float closeDistance = 5f; // Distance within which anxiety decreases
    public float mediumDistance = 20f; // Distance within which anxiety increases moderately
    public float farDistance = 50f; // Distance within which anxiety increases faster

    [Header("Anxiety Gain Rates")]
    public float mediumAnxietyRate = 5f; // Anxiety gain rate in medium distance
    public float farAnxietyRate = 10f; // Anxiety gain rate in far distance
    public float veryFarAnxietyRate = 20f; // Anxiety gain rate in very far distance

    [Header("Sound Settings")]
    public AudioClip[] lowAnxietySounds; // Array of low anxiety sounds
    public AudioClip[] mediumAnxietySounds; // Array of medium anxiety sounds
    public AudioClip[] highAnxietySounds; // Array of high anxiety sounds
    public AudioClip anxietyReliefSound; // Sound played when anxiety decreases

    [Header("Camera Shake")]
    public float maxShakeIntensity = 2f; // Maximum intensity of the camera shake
    public float AnxietyStartLevel = 20f; // Level at which sounds start playing
    public float AnxietyLevel1 = 50f;     // Threshold for low anxiety
    public float AnxietyLevel2 = 80f;  
    public float fastestInterval = 1f;    // Fastest interval between sounds (high anxiety)
    public float slowestInterval = 15f;    // Slowest interval between sounds (low anxiety)

    [Header("Game Over Settings")]
    public float maxAnxietyDuration = 300f; // Duration anxiety must stay at max for game over
    public UnityEvent onMaxAnxietyReached; // Event triggered when max anxiety is reached
    public Slider anxietyBarFill; // UI Slider for anxiety bar
    public Color lowAnxietyColor = Color.green; // Color for low anxiety
    public Color mediumAnxietyColor = Color.yellow; // Color for medium anxiety
    public Color highAnxietyColor = Color.red; // Color for high anxiety

    private float nextSoundTime;
    private float distanceToKufer; // Distance between player and Kufer
    private Quaternion originalRotation; // Original camera rotation
    private float maxAnxietyTimer; // Timer for how long anxiety has been at max
    private bool hasPlayedReliefSound; // Flag to track if the relief sound has been played

    private float dynamicSoundInterval; // Dynamic interval for sound frequency

    void Update()
    {
        // Calculate the distance between the player and the Kufer
        distanceToKufer = Vector3.Distance(player.position, kufer.position);

        // Adjust anxiety level based on distance
        float previousAnxietyLevel = anxietyLevel;
        if (distanceToKufer <= closeDistance)
        {
            // Smoothly reduce anxiety as the player gets closer to the Kufer
            anxietyLevel = Mathf.MoveTowards(anxietyLevel, 0f, anxietyDecreaseRate * Time.deltaTime);

            // Play the relief sound if anxiety decreases
            if (previousAnxietyLevel > anxietyLevel && anxietyReliefSound != null && audioSource != null && !hasPlayedReliefSound)
            {
                audioSource.PlayOneShot(anxietyReliefSound);
                hasPlayedReliefSound = true; // Ensure the sound is played only once per decrease event
            }
        }
        else
        {
            // Reset the relief sound flag when anxiety starts increasing
            hasPlayedReliefSound = false;

            if (distanceToKufer <= mediumDistance)
            {
                // Increase anxiety moderately as the player moves away
                anxietyLevel += mediumAnxietyRate * Time.deltaTime;
            }
            else if (distanceToKufer <= farDistance)
            {
                // Increase anxiety faster as the player moves far away
                anxietyLevel += farAnxietyRate * Time.deltaTime;
            }
            else
            {
                // Increase anxiety much faster as the player moves very far away
                anxietyLevel += veryFarAnxietyRate * Time.deltaTime;
            }
        }

        // Clamp the anxiety level between 0 and max
        anxietyLevel = Mathf.Clamp(anxietyLevel, 0f, maxAnxiety);

        // Check if anxiety has been at max for the required duration
        if (anxietyLevel >= maxAnxiety)
        {
            maxAnxietyTimer += Time.deltaTime;
            if (maxAnxietyTimer >= maxAnxietyDuration)
            {
                onMaxAnxietyReached.Invoke(); // Trigger the game over event
                maxAnxietyTimer = 0f;
            }
        }
        else
        {
            maxAnxietyTimer = 0f; // Reset the timer if anxiety drops below max
        }

        // Adjust the sound frequency based on anxiety level
        dynamicSoundInterval = Mathf.Lerp(slowestInterval, fastestInterval, anxietyLevel / maxAnxiety);

        // Play sound if the timer expires and the AudioSource is not playing
        if (Time.time >= nextSoundTime && !audioSource.isPlaying)
        {
            PlayAnxietySound();
            nextSoundTime = Time.time + dynamicSoundInterval;
        }

        if (anxietyBarFill != null)
        {
            anxietyBarFill.value = anxietyLevel; // Update the slider's value
        }
    }

    void LateUpdate()
    {
        // Apply camera shake after the main camera logic has run
        if (anxietyLevel > 50f)
        {
            float shakeIntensity = Mathf.Lerp(0f, maxShakeIntensity, (anxietyLevel - 50f) / 50f);
            originalRotation = mainCamera.transform.localRotation;
            ApplyCameraRotationShake(shakeIntensity, originalRotation);
        }
    }

    void ApplyCameraRotationShake(float intensity, Quaternion originalRotation)
    {
        // Generate a random shake rotation
        float shakeX = UnityEngine.Random.Range(-intensity, intensity);
        float shakeY = UnityEngine.Random.Range(-intensity, intensity);
        float shakeZ = UnityEngine.Random.Range(-intensity, intensity);

        // Apply the shake to the camera's local rotation
        Quaternion shakeRotation = Quaternion.Euler(shakeX, shakeY, shakeZ);
        mainCamera.transform.localRotation = originalRotation * shakeRotation;
    }

    void PlayAnxietySound()
    {
        if (audioSource.isPlaying)
            return; // Exit if already playing a sound

        AudioClip clipToPlay = null;

        // Select a sound based on the anxiety level
        if (anxietyLevel < AnxietyLevel1 && anxietyLevel >= AnxietyStartLevel && lowAnxietySounds.Length > 0)
        {
            clipToPlay = lowAnxietySounds[UnityEngine.Random.Range(0, lowAnxietySounds.Length)];
        }
        else if (anxietyLevel >= AnxietyLevel1 && anxietyLevel < AnxietyLevel2 && mediumAnxietySounds.Length > 0)
        {
            clipToPlay = mediumAnxietySounds[UnityEngine.Random.Range(0, mediumAnxietySounds.Length)];
        }
        else if (anxietyLevel >= AnxietyLevel2 && highAnxietySounds.Length > 0)
        {
            clipToPlay = highAnxietySounds[UnityEngine.Random.Range(0, highAnxietySounds.Length)];
        }

        // Play the selected sound
        if (clipToPlay != null && audioSource != null)
        {
            audioSource.clip = clipToPlay;
            audioSource.Play();
        }
    }
}
