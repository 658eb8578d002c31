/*
 * Loads three volume sliders from PlayerPrefs, defaulting to 1, then forwards each later change to
 * the matching AudioManager volume setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSettingsUI : MonoBehaviour
{
    public Slider sfxSlider;
    public Slider musicSlider;
    public Slider ambienceSlider;

    void Start()
    {
        // Values are assigned before the listeners are attached, so loading does not call the
        // setters.
        sfxSlider.value = PlayerPrefs.GetFloat("SFXVolume", 1f);
        musicSlider.value = PlayerPrefs.GetFloat("MusicVolume", 1f);
        ambienceSlider.value = PlayerPrefs.GetFloat("AmbienceVolume", 1f);

        sfxSlider.onValueChanged.AddListener(value => AudioManager.Instance.SetSFXVolume(value));
        musicSlider.onValueChanged.AddListener(value => AudioManager.Instance.SetMusicVolume(value));
        ambienceSlider.onValueChanged.AddListener(value => AudioManager.Instance.SetAmbienceVolume(value));
    }
}
