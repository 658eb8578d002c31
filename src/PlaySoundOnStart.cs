/*
 * At Start, asks AudioManager to play each listed sound in order; unknown names only log a
 * warning.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaySoundOnStart : MonoBehaviour
{
    public List<string> soundsToPlay = new List<string> {
        "MenuMusic",
        "HighWind"
    };

    void Start()
    {
        foreach (string sound in soundsToPlay)
        {
            AudioManager.Instance.Play(sound);
        }
    }
}
