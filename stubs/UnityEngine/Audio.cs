// Stand-in for the Unity engine: audio sources that keep their state (no sound is made), silent
// clips and a mixer that keeps its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip of the given samples; the stand-in keeps only its name and length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool ignoreListenerPause;
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float startedAt;

        /// <summary>Playing from Play until Stop, or until the clip's length has passed unscaled for a source that does not loop.</summary>
        public bool isPlaying => playing && (loop || clip == null || Time.unscaledTime - startedAt < clip.length);

        public void Play() { playing = true; startedAt = Time.unscaledTime; }
        public void Stop() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>A mixer whose exposed parameters have these names, each at 0 dB.</summary>
        public AudioMixer(params string[] exposedParameters)
        {
            foreach (var p in exposedParameters) parameters[p] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            if (!parameters.ContainsKey(name)) return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
