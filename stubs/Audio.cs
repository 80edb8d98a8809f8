// Part of the plain stand-in of the Unity engine: audio (clips, sources, the listener, mixers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_samples, m_frequency = 44100;

        /// <summary>A blank placeholder clip of length 0 (the host's stand-in for art).</summary>
        public AudioClip() { }

        public float length => m_frequency > 0 ? (float)m_samples / m_frequency : 0f;

        /// <summary>Makes a silent clip; its length is lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_samples = Math.Max(0, lengthSamples), m_frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Host-facing: every clip passed to PlayClipAtPoint, in order, with its position and volume.</summary>
        public static readonly List<AudioClip> clipsPlayedAtPoint = new List<AudioClip>();
        public static readonly List<Vector3> pointsPlayedAt = new List<Vector3>();
        public static readonly List<float> volumesPlayedAtPoint = new List<float>();

        /// <summary>Host-facing: every clip passed to PlayOneShot on this source, in order, with its volume scale.</summary>
        public readonly List<AudioClip> playedOneShots = new List<AudioClip>();
        public readonly List<float> oneShotVolumeScales = new List<float>();

        AudioClip m_clip;
        float m_volume = 1f, m_pitch = 1f, m_time;
        bool m_playing, m_paused, m_everPlayed, m_seeked;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public float pitch { get => m_pitch; set => m_pitch = value; }
        public bool loop { get; set; }
        /// <summary>Default false here (Unity's is true): set it true to start the clip on the source's first engine frame.</summary>
        public bool playOnAwake { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Playback position in seconds; setting it seeks (clamped to the clip), and the next Play starts there.</summary>
        public float time
        {
            get => m_time;
            set { m_time = Mathf.Clamp(value, 0f, m_clip != null ? m_clip.length : 0f); m_seeked = true; }
        }

        /// <summary>True while playing (not paused) on an active, enabled source.</summary>
        public bool isPlaying => m_playing && !m_paused && isActiveAndEnabled;

        public void Play()
        {
            m_everPlayed = true;
            if (m_clip == null) { m_playing = false; m_paused = false; return; }
            if (!(m_paused && m_playing) && !m_seeked) m_time = 0f;
            if (m_time >= m_clip.length && m_clip.length > 0f) m_time = 0f;
            m_playing = true;
            m_paused = false;
            m_seeked = false;
        }
        public void Pause() { if (m_playing) m_paused = true; }
        public void UnPause() { m_paused = false; }
        public void Stop()
        {
            m_everPlayed = true;
            m_playing = false;
            m_paused = false;
            m_time = 0f;
            m_seeked = false;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            playedOneShots.Add(clip);
            oneShotVolumeScales.Add(volumeScale);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        private static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            clipsPlayedAtPoint.Add(clip);
            pointsPlayedAt.Add(position);
            volumesPlayedAtPoint.Add(volume);
        }

        internal override void EngineUpdate()
        {
            if (!m_everPlayed && playOnAwake && m_clip != null) { Play(); return; }
            if (!m_playing || m_paused || m_clip == null) return;
            m_time += Time.unscaledDeltaTime * Math.Abs(m_pitch);
            m_seeked = false;
            float len = m_clip.length;
            if (m_time < len) return;
            if (loop && len > 0f) m_time %= len;
            else if (!loop) { m_playing = false; m_time = 0f; }
            else m_time = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        static float s_volume = 1f;
        public static float volume { get => s_volume; set => s_volume = value; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
    }
}
