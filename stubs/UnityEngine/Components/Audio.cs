// Stand-in for the engine's audio (UnityEngine, UnityEngine.Audio): sources keep their settings and
// play on the frame clock (Time.unscaledTime), ending when their clip's length has elapsed unless looping;
// mixers keep their parameters and the groups their asset's description lists. No sound is made.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        // Playback state, not copied by Instantiate.
        [System.NonSerialized] bool m_playing;
        [System.NonSerialized] float m_startTime;   // Time.unscaledTime at which playback (after any delay) starts
        [System.NonSerialized] float m_pausedAt;    // playback position while not playing

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play (or PlayDelayed, through its delay) until Stop or the clip's end.</summary>
        public bool isPlaying => m_playing && isActiveAndEnabled && !Ended;

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (!m_playing) return m_pausedAt;
                float t = System.Math.Max(0f, Time.unscaledTime - m_startTime) * System.Math.Abs(pitch);
                float len = Length;
                return len > 0 && loop ? t % len : (len > 0 ? System.Math.Min(t, len) : t);
            }
            set
            {
                if (m_playing) m_startTime = Time.unscaledTime - value / System.Math.Max(System.Math.Abs(pitch), 1e-6f);
                else m_pausedAt = value;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            m_playing = true;
            m_startTime = Time.unscaledTime + delay - m_pausedAt / System.Math.Max(System.Math.Abs(pitch), 1e-6f);
            m_pausedAt = 0f;
        }

        public void Stop()
        {
            m_playing = false;
            m_pausedAt = 0f;
        }

        float Length => clip != null ? clip.length : 0f;

        bool Ended => !loop && (Time.unscaledTime - m_startTime) * System.Math.Abs(pitch) >= Length;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// A mixer: its groups by path ("Master", "Master/Characters", ...), as the asset's description lists
    /// them (a blank mixer has "Master" only), and its exposed float parameters.
    /// </summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();
        string[] groupPaths = { "Master" };
        List<AudioMixerGroup> m_groups;
        List<AudioMixerGroup> groups => m_groups ?? (m_groups = groupPaths.Select(p => new AudioMixerGroup { name = p.Split('/').Last(), path = p }).ToList());

        public bool SetFloat(string name, float value)
        {
            m_parameters[name] = value;
            return true;
        }

        /// <summary>False, with 0, for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) => m_parameters.TryGetValue(name, out value);

        /// <summary>Groups whose path, or whose path below "Master/", starts with subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => g.path.StartsWith(subPath ?? "") || g.path.StartsWith("Master/" + subPath)).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        internal string path;
    }
}
