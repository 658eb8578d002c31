/*
 * Shows and saves mouse sensitivity. The slider starts at the PlayerPrefs value, default 4 and
 * floored at 0.1, and every change is floored, written to PlayerPrefs, saved and shown with one
 * decimal.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SensitivitySliderUI : MonoBehaviour
{
    public Slider slider;

    private float defaultSensitivity = 4f;
    private float minimumSensitivity = 0.1f;
    public TMP_Text valueText;
    
    void Start()
    {
        float savedValue = PlayerPrefs.GetFloat("MouseSensitivity", defaultSensitivity);
        savedValue = Mathf.Max(savedValue, minimumSensitivity); // Ensure we don't start below minimum
        slider.value = savedValue;
        valueText.text = savedValue.ToString("F1");


        slider.onValueChanged.AddListener((val) =>
        {
            // Enforce minimum sensitivity
            if (val < minimumSensitivity) val = minimumSensitivity;
            valueText.text = val.ToString("F1");
            PlayerPrefs.SetFloat("MouseSensitivity", val);
            PlayerPrefs.Save();
        });
    }
}
