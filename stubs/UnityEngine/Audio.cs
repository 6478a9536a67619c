// Stand-in for Unity's audio: UnityEngine.AudioClip (placeholder asset with a length), UnityEngine.AudioSource (no
// sound: a play clock that advances with the frames) and UnityEngine.Audio.AudioMixer / AudioMixerGroup (keep the
// floats that are set).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get { return 5f; } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
        public int samples { get { return (int)(length * frequency); } }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float position;
        readonly List<float> oneShots = new List<float>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        float vol = 1f;
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying { get { return !paused && (playing || oneShots.Count > 0); } }

        public float time
        {
            get { return position; }
            set { position = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        }

        public void Play()
        {
            if (clip == null) return;
            if (playing) position = 0f;
            playing = true;
            paused = false;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShots.Add(clip.length);
            paused = false;
        }

        public void Pause() { if (playing || oneShots.Count > 0) paused = true; }
        public void UnPause() { paused = false; }

        public void Stop()
        {
            playing = paused = false;
            position = 0f;
            oneShots.Clear();
        }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            if (paused) return;
            float dt = Time.deltaTime * Math.Abs(pitch);
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= dt;
                if (oneShots[i] <= 0f) oneShots.RemoveAt(i);
            }
            if (!playing) return;
            if (clip == null) { Stop(); return; }
            position += dt;
            float len = clip.length;
            if (position < len) return;
            if (loop && len > 0f) position %= len;
            else { playing = false; position = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        protected AudioMixer() { }

        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = string.IsNullOrEmpty(subPath) ? "Master" : subPath.TrimEnd('/');
            AudioMixerGroup g;
            if (!groups.TryGetValue(key, out g))
            {
                g = new AudioMixerGroup();
                g.name = key.Substring(key.LastIndexOf('/') + 1);
                g.audioMixer = this;
                groups[key] = g;
            }
            return new AudioMixerGroup[] { g };
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
        public AudioMixer audioMixer { get; internal set; }
    }
}
