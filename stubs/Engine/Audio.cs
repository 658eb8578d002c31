// Stand-in for the engine's audio: clips are blank placeholders with a name and a length; Play and
// PlayOneShot print one line "[audio] <clip name>"; a mixer keeps the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float startedAt = float.NegativeInfinity, playLength;
        bool paused;

        /// <summary>
        /// A plain stored value here that does not advance while playing, unlike Unity's playback
        /// position.
        /// </summary>
        public float time { get; set; }

        public bool isPlaying => !paused && (loop ? startedAt > float.NegativeInfinity : Time.unscaledTime < startedAt + playLength);

        public void Play()
        {
            if (clip == null) return;
            Begin(clip);
            System.Console.WriteLine($"[audio] {clip.name}");
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot == null) return;
            if (!isPlaying) Begin(oneShot);
            System.Console.WriteLine($"[audio] {oneShot.name}");
        }

        void Begin(AudioClip c)
        {
            startedAt = Time.unscaledTime;
            playLength = c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
            paused = false;
        }

        public void Pause() => paused = true;
        public void Stop() { startedAt = float.NegativeInfinity; paused = false; time = 0f; }

        internal override string Describe() => isPlaying ? $"playing {clip?.name}" : null;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Always stores the value and returns true here; Unity returns false for a name that is
        /// not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
