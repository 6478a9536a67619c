// Stand-in for Unity's audio: UnityEngine.AudioClip (placeholder asset with a length), UnityEngine.AudioSource (no
// sound: a play clock that advances with the frames) and UnityEngine.Audio.AudioMixer (keeps the floats that are set).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        /// <summary>
        /// Always 5 seconds in this stub; Unity gives the clip's real duration.
        /// </summary>
        public float length { get { return 5f; } }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float position;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        float vol = 1f;
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }

        public bool isPlaying { get { return playing && !paused; } }
        public float time { get { return position; } }

        public void Play()
        {
            if (clip == null) return;
            if (playing) position = 0f;
            playing = true;
            paused = false;
        }

        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }

        public void Stop()
        {
            playing = paused = false;
            position = 0f;
        }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            if (paused || !playing) return;
            if (clip == null) { Stop(); return; }
            position += Time.deltaTime;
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

        protected AudioMixer() { }

        /// <summary>
        /// Any name is stored and true is returned; Unity returns false for a name that is not an
        /// exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }
}
