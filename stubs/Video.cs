// Part of the plain stand-in of the Unity engine: video (clips and the video player).
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        double m_length;

        /// <summary>A blank placeholder clip of length 0.</summary>
        public VideoClip() { }
        /// <summary>Host-facing: a blank placeholder clip lasting the given seconds.</summary>
        public VideoClip(double length) { m_length = Math.Max(0.0, length); }

        public double length => m_length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when playback reaches the clip's end (then it wraps if isLooping, else stops).</summary>
        public event EventHandler loopPointReached;

        VideoClip m_clip;
        double m_time;
        bool m_playing, m_everPlayed;

        public VideoClip clip { get => m_clip; set { m_clip = value; m_time = 0; } }
        public bool isLooping { get; set; }
        /// <summary>Default false here (Unity's is true): set it true to start the clip on the player's first engine frame.</summary>
        public bool playOnAwake { get; set; }
        public double time { get => m_time; set => m_time = Math.Max(0.0, value); }
        public bool isPlaying => m_playing && isActiveAndEnabled;

        public void Play()
        {
            m_everPlayed = true;
            if (m_clip == null) return;
            if (m_time >= m_clip.length) m_time = 0;
            m_playing = true;
        }
        public void Pause()
        {
            m_everPlayed = true;
            m_playing = false;
        }
        public void Stop()
        {
            m_everPlayed = true;
            m_playing = false;
            m_time = 0;
        }

        internal override void EngineUpdate()
        {
            if (!m_everPlayed && playOnAwake && m_clip != null) { Play(); return; }
            if (!m_playing || m_clip == null) return;
            m_time += Time.unscaledDeltaTime;
            double len = m_clip.length;
            if (m_time < len) return;
            if (isLooping && len > 0) m_time %= len;
            else { m_playing = false; m_time = len; }
            loopPointReached?.Invoke(this);
        }
    }
}
