// Stand-in for Unity's audio: sources, clips, listeners and mixers keep their state; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        float playedFor = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>The clip that PlayOneShot played last; the sound itself is not made.</summary>
        public AudioClip lastOneShot { get; private set; }

        public bool isPlaying
        {
            get { return playedFor >= 0f; }
        }

        public void Play()
        {
            if (clip != null) playedFor = 0f;
        }

        public void Stop()
        {
            playedFor = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            lastOneShot = clip;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // volumeScale is ignored in this stub; Unity multiplies the one-shot's volume by it.
            lastOneShot = clip;
        }

        internal override void EngineEnable()
        {
            if (playOnAwake) Play();
        }

        internal override void EngineDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (playedFor < 0f) return;
            playedFor += Time.deltaTime * Mathf.Abs(pitch);
            if (clip == null || !loop && playedFor >= clip.length) playedFor = -1f;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Host: exposes a parameter with its starting value, as the mixer asset would.</summary>
        public void Expose(string name, float value)
        {
            parameters[name] = value;
        }

        public bool SetFloat(string name, float value)
        {
            if (!parameters.ContainsKey(name)) return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
