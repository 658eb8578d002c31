// Small helpers the example's scenes are built with: objects, parts, serialized fields, blank
// audio clips and the plain UI controls.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SceneKit
{
    /// <summary>A new object under the parent (or at the root) at a local position.</summary>
    public static GameObject Obj(string name, GameObject parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(this GameObject go, Action<T> setup = null) where T : Component
    {
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        return c;
    }

    /// <summary>Sets a field the inspector would set, private [SerializeField] ones too.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
            .SetValue(target, value);

    /// <summary>A blank placeholder clip: a name and a length.</summary>
    public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>An AudioManager holding a blank clip for each named sound and randomized sound.</summary>
    public static AudioManager Audio(GameObject parent, string[] sounds, string[] randomized, string music = null)
    {
        var go = Obj("AudioManager", parent);
        return go.Add<AudioManager>(a =>
        {
            a.audioMixer = new UnityEngine.Audio.AudioMixer { name = "MainMixer" };
            a.sfxGroup = new UnityEngine.Audio.AudioMixerGroup { name = "SFX" };
            a.musicGroup = new UnityEngine.Audio.AudioMixerGroup { name = "Music" };
            a.ambienceGroup = new UnityEngine.Audio.AudioMixerGroup { name = "Ambience" };
            a.sounds = sounds.Select(n => new Sound
            {
                name = n, clip = Clip(n, n == music ? 120f : 1f),
                soundType = n == music ? Sound.SoundType.Music : Sound.SoundType.SFX,
            }).ToArray();
            a.randomizedSounds = randomized.Select(n => new RandomizedSound
            {
                name = n, clips = new List<AudioClip> { Clip(n + "_1", 0.5f), Clip(n + "_2", 0.5f) },
            }).ToArray();
        });
    }

    /// <summary>A UI object under the parent, placed by its height on the screen.</summary>
    public static GameObject Ui(string name, GameObject parent, float y = 0f, float x = 0f)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    public static TextMeshProUGUI Text(string name, GameObject parent, string text = "", float y = 0f) =>
        Ui(name, parent, y).Add<TextMeshProUGUI>(t => t.text = text);

    public static Button Button(string name, GameObject parent, float y, UnityAction onClick = null, string label = null)
    {
        var go = Ui(name, parent, y);
        go.Add<Image>();
        var button = go.Add<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        if (label != null) Text(name + "Label", go, label);
        return button;
    }

    public static Slider Slider(string name, GameObject parent, float y, float min = 0f, float max = 1f) =>
        Ui(name, parent, y).Add<Slider>(s => { s.minValue = min; s.maxValue = max; });

    public static Toggle Toggle(string name, GameObject parent, float y) => Ui(name, parent, y).Add<Toggle>();

    public static TMP_Dropdown Dropdown(string name, GameObject parent, float y) => Ui(name, parent, y).Add<TMP_Dropdown>();

    public static TMP_InputField Input(string name, GameObject parent, float y) => Ui(name, parent, y).Add<TMP_InputField>();
}
