// Plain stand-in for Unity's engine (UnityEngine, UnityEngine.Audio): clips with real sample buffers, sources and mixer as state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip() { }
        /// <summary>
        /// The stream argument is ignored and the whole sample buffer is allocated at once, while
        /// Unity uses it to create a streamed clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        // Copies as many values as fit, from/to sample offsetSamples.
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels, n = Math.Max(0, Math.Min(data.Length, this.data.Length - start));
            Array.Copy(this.data, start, data, 0, n);
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels, n = Math.Max(0, Math.Min(data.Length, this.data.Length - start));
            Array.Copy(data, 0, this.data, start, n);
            return true;
        }
    }

    // time advances by Time.deltaTime each frame while playing; at the clip's end it wraps (loop) or stops.
    public class AudioSource : Behaviour
    {
        AudioClip theClip;
        bool playing, paused;
        public AudioClip clip { get => theClip; set { if (!ReferenceEquals(theClip, value)) { theClip = value; Stop(); } } }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying => playing;

        public void Play()
        {
            if (theClip == null) return;
            if (!paused) time = 0;
            paused = false;
            playing = true;
        }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void Stop() { playing = paused = false; time = 0; }

        internal void Advance(float dt)
        {
            if (!playing) return;
            if (theClip == null || theClip.length <= 0) { Stop(); return; }
            time += dt;
            if (time < theClip.length) return;
            if (loop) time %= theClip.length; else Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and kept here, and GetFloat finds only names set before; in Unity,
        /// SetFloat returns false for a name the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
