// Part of the Unity engine stand-in: AudioSource, Animator and SpriteRenderer. There is no sound
// card or screen: each keeps what it was told (clip, loop, volume, playing, paused; parameters,
// triggers and state; sprite and colour) for the player and the tests to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        bool playing;
        bool paused;

        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>True while paused (Pause without UnPause).</summary>
        public bool isPaused { get { return paused; } }

        /// <summary>The last clip PlayOneShot played.</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<string> triggers = new List<string>();

        public float speed = 1f;

        /// <summary>The state last asked for with Play.</summary>
        public string state { get; private set; } = string.Empty;

        /// <summary>Every trigger set so far, in order.</summary>
        public IReadOnlyList<string> Triggers { get { return triggers; } }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Play(string stateName) { state = stateName; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public int sortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
