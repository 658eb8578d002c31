/*
 * Fills the resolution, fullscreen and quality controls from the current screen and quality
 * settings. It then applies user changes as they happen. Listeners are attached only after the
 * initial values are set, so filling the controls does not trigger a change. Resolution changes
 * are applied by a coroutine two end-of-frame waits later, reading the most recently chosen index.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;

public class GraphicsSettings : MonoBehaviour
{
    public TMP_Dropdown resolutionDropdown;
    public Toggle fullscreenToggle;
    public TMP_Dropdown qualityDropdown;

    /// <summary>
    /// Captured once in Start. Dropdown indices map straight onto this array.
    /// </summary>
    Resolution[] resolutions;
    int selectedResIndex = 0;

    void Start()
    {
        // Populate resolution dropdown
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();

        int currentResolutionIndex = 0;
        // Resolutions that differ only by refresh rate share a label. The last one matching the
        // current width and height is chosen.
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + "x" + resolutions[i].height;
            resolutionDropdown.options.Add(new TMP_Dropdown.OptionData(option));

            if (resolutions[i].width == Screen.currentResolution.width &&
                resolutions[i].height == Screen.currentResolution.height)
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();

        // Set Fullscreen toggle
        fullscreenToggle.isOn = Screen.fullScreen;

        // Populate quality dropdown
        qualityDropdown.ClearOptions();
        foreach (string name in QualitySettings.names)
        {
            qualityDropdown.options.Add(new TMP_Dropdown.OptionData(name));
        }

        // Quality option indices match QualitySettings levels because the options are added in
        // QualitySettings.names order.
        qualityDropdown.value = QualitySettings.GetQualityLevel();
        qualityDropdown.RefreshShownValue();

        // Add event listeners
        resolutionDropdown.onValueChanged.AddListener(OnResolutionChanged);
        fullscreenToggle.onValueChanged.AddListener(SetFullscreen);
        qualityDropdown.onValueChanged.AddListener(SetQuality);
    }

    void OnResolutionChanged(int index)
    {
        selectedResIndex = index;
        // Each change starts its own coroutine. Since they all read selectedResIndex when they
        // resume, the latest selection wins.
        StartCoroutine(DelayedResolutionApply());
    }

    IEnumerator DelayedResolutionApply()
    {
        // Wait a couple of frames before applying — lets UI system reset properly
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame(); // Extra frame for UI transition stability

        Resolution res = resolutions[selectedResIndex];
        // Keeps the current fullscreen mode and changes only width and height.
        Screen.SetResolution(res.width, res.height, Screen.fullScreen);
    }

    void ApplyResolution()
    {
        Resolution res = resolutions[selectedResIndex];
        Screen.SetResolution(res.width, res.height, Screen.fullScreen);
    }

    void SetFullscreen(bool isFullscreen)
    {
        // Applied immediately, without the frame delay used for resolution.
        Screen.fullScreen = isFullscreen;
    }

    void SetQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }
}
