/*
 * Plays named sounds through AudioSources created once at startup, routes each to an SFX, music or
 * ambience mixer group, and stores mixer volumes in PlayerPrefs. Awake builds one source per
 * inspector entry, so Play, PlayRandom and Stop depend on it having run, while
 * PlayRandomAtPosition creates a throwaway positioned source on each call. The static Instance
 * gives other scripts access, and any later manager destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    public float volume = 1f;
    public float pitch = 1f;
    /// <summary>
    /// Half-width of the pitch range used when randomizePitch is set: pitch 1 with 0.1 gives a
    /// value between 0.9 and 1.1.
    /// </summary>
    public float randomPitchAmount = 0.1f; // Amount of pitch randomization

    public bool loop;
    public bool randomizePitch;

    /// <summary>
    /// Chooses which of the three mixer groups Awake assigns to this entry's source.
    /// </summary>
    public enum SoundType { SFX, Music, Ambience }
    public SoundType soundType;

    [HideInInspector]
    public AudioSource source;
}

[System.Serializable]
public class RandomizedSound
{
    public string name; // Name of the randomized sound group
    public List<AudioClip> clips = new List<AudioClip>(); // List of possible clips

    public float volume = 1f;

    public float pitch = 1f;

    public float randomPitchAmount = 0.1f;

    public bool loop;
    public bool randomizePitch;

    public enum SoundType { SFX, Music, Ambience }
    public SoundType soundType;

    [HideInInspector]
    public AudioSource source;
}

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake; any later one is destroyed in Awake.
    /// </summary>
    public static AudioManager Instance;

    public AudioMixer audioMixer;
    public AudioMixerGroup sfxGroup;
    public AudioMixerGroup musicGroup;

    public AudioMixerGroup ambienceGroup;

    public Sound[] sounds;
    public RandomizedSound[] randomizedSounds;


    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            // This removes the whole GameObject, including any other components on it, and the
            // early return skips building sources for the duplicate.
            Destroy(gameObject);
            return;
        }

        // Each entry gets its own AudioSource on this GameObject, so different entries can play
        // together but one entry cannot overlap itself.
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;

            switch (s.soundType)
            {
                case Sound.SoundType.SFX:
                    s.source.outputAudioMixerGroup = sfxGroup;
                    break;
                case Sound.SoundType.Music:
                    s.source.outputAudioMixerGroup = musicGroup;
                    break;
                case Sound.SoundType.Ambience:
                    s.source.outputAudioMixerGroup = ambienceGroup;
                    break;
            }
        }

        foreach (RandomizedSound rs in randomizedSounds)
        {
            // No clip is set here; PlayRandom assigns one on each call.
            rs.source = gameObject.AddComponent<AudioSource>(); // Create a new AudioSource
            rs.source.volume = rs.volume;
            rs.source.pitch = rs.pitch;
            rs.source.loop = rs.loop;
            rs.source.spatialBlend = 0f; // Ensure the sound is 2D (not spatial)

            switch (rs.soundType)
            {
                case RandomizedSound.SoundType.SFX:
                    rs.source.outputAudioMixerGroup = sfxGroup;
                    break;
                case RandomizedSound.SoundType.Music:
                    rs.source.outputAudioMixerGroup = musicGroup;
                    break;
                case RandomizedSound.SoundType.Ambience:
                    rs.source.outputAudioMixerGroup = ambienceGroup;
                    break;
            }
        }

    }
    void Start()
    {
        // Apply saved volume settings
        Play("Ambient");
        // Missing keys default to 1, which SetMixerVolume turns into 0 dB; each setter also writes
        // the value back and saves.
        SetSFXVolume(PlayerPrefs.GetFloat("SFXVolume", 1f));
        SetMusicVolume(PlayerPrefs.GetFloat("MusicVolume", 1f));
        SetAmbienceVolume(PlayerPrefs.GetFloat("AmbienceVolume", 1f));
    }

    public void Play(string name)
    {
        // Array.Find returns the first entry with a matching name, so with duplicate names the
        // later entries are never played.
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound not found: " + name);
            return;
        }

        // Pitch and volume are reapplied on every call, so a randomized pitch does not carry over
        // to the next play.
        if (s.randomizePitch)
            s.source.pitch = UnityEngine.Random.Range(s.pitch - s.randomPitchAmount, s.pitch + s.randomPitchAmount);
        else
            s.source.pitch = s.pitch;

        s.source.volume = s.volume; // Adjust volume dynamically
        // Calling Play on a source that is already playing restarts its clip from the beginning.
        s.source.Play();
    }

    public void PlayRandom(string name)
    {
        RandomizedSound rs = Array.Find(randomizedSounds, sound => sound.name == name);

        if (rs == null)
        {
            Debug.LogWarning("Randomized sound not found: " + name);
            return;
        }

        if (rs.clips.Count == 0)
        {
            Debug.LogWarning("No clips in randomized sound: " + name);
            return;
        }

        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Count -
        // 1.
        AudioClip chosenClip = rs.clips[UnityEngine.Random.Range(0, rs.clips.Count)];

        // Apply 2D randomized pitch
        rs.source.clip = chosenClip;
        rs.source.pitch = rs.randomizePitch
            ? UnityEngine.Random.Range(rs.pitch - rs.randomPitchAmount, rs.pitch + rs.randomPitchAmount)
            : rs.pitch;

        // The group shares one source, so a new call cuts off the clip still playing from the
        // previous one.
        rs.source.volume = rs.volume;

        // Play the sound as a 2D sound
        rs.source.Play();
    }

    public void PlayRandomAtPosition(string name, Vector3 position, float volume_multiplier = 1.0f)
    {
        RandomizedSound rs = Array.Find(randomizedSounds, sound => sound.name == name);

        if (rs == null)
        {
            Debug.LogWarning("Randomized sound not found: " + name);
            return;
        }

        if (rs.clips.Count == 0)
        {
            Debug.LogWarning("No clips in randomized sound: " + name);
            return;
        }

        AudioClip chosenClip = rs.clips[UnityEngine.Random.Range(0, rs.clips.Count)];

        // Apply pitch variation
        float pitch = rs.randomizePitch
            ? UnityEngine.Random.Range(rs.pitch - rs.randomPitchAmount, rs.pitch + rs.randomPitchAmount)
            : rs.pitch;

        // Create a temporary AudioSource for world-positioned sound
        GameObject tempAudioObject = new GameObject("TempAudio_" + name);
        // Each call gets its own GameObject, so several positioned sounds from the same group can
        // overlap.
        tempAudioObject.transform.position = position;

        AudioSource tempSource = tempAudioObject.AddComponent<AudioSource>();
        tempSource.clip = chosenClip;
        tempSource.volume = rs.volume * volume_multiplier;
        tempSource.pitch = pitch;
        tempSource.loop = false;

        // Set to be a 3D sound at a specific position
        tempSource.spatialBlend = 1f; // 3D is 1
        // With linear rolloff the sound is at full volume within 1 unit of the position and fades
        // to silence at 20 units.
        tempSource.minDistance = 1f;
        tempSource.maxDistance = 20f;
        tempSource.rolloffMode = AudioRolloffMode.Linear;

        // Assign proper output mixer group
        switch (rs.soundType)
        {
            case RandomizedSound.SoundType.SFX:
                tempSource.outputAudioMixerGroup = sfxGroup;
                break;
            case RandomizedSound.SoundType.Music:
                tempSource.outputAudioMixerGroup = musicGroup;
                break;
            case RandomizedSound.SoundType.Ambience:
                tempSource.outputAudioMixerGroup = ambienceGroup;
                break;
        }

        // Play the sound and destroy the GameObject afterward
        tempSource.Play();
        // Lifetime is divided by pitch because a higher pitch plays the clip faster: a 2 second
        // clip at pitch 0.8 lasts 2.5 seconds.
        Destroy(tempAudioObject, chosenClip.length / pitch);
    }

    public void Stop(string name)
    {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s == null)
        {
            // Unknown names are ignored silently here, whereas Play logs a warning.
            return;
        }

        s.source.Stop();
    }

    public void SetSFXVolume(float volume)
    {
        SetMixerVolume("SFXVolume", volume);
        PlayerPrefs.SetFloat("SFXVolume", volume);
    }

    public void SetMusicVolume(float volume)
    {
        SetMixerVolume("MusicVolume", volume);
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }

    public void SetAmbienceVolume(float volume)
    {
        SetMixerVolume("AmbienceVolume", volume);
        PlayerPrefs.SetFloat("AmbienceVolume", volume);
    }

    /// <summary>
    /// The clamp keeps Log10 away from zero: 0 maps to -80 dB, 0.5 to about -6 dB and 1 to 0 dB.
    /// </summary>
    private void SetMixerVolume(string parameterName, float volume)
    {
        // Convert linear volume (0 to 1) into decibels (-80.0 to -0.0138)
        float dB = Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1f)) * 20f;
        // The name must match a parameter exposed on the mixer, otherwise the value is not
        // applied.
        audioMixer.SetFloat(parameterName, dB);
        // This writes to disk on every volume change, including the three calls made from Start.
        PlayerPrefs.Save(); // Ensure saving after the change
    }
}
