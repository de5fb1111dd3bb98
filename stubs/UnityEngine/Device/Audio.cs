// Part of the Unity engine stand-in: AudioClip, AudioSource and AudioMixer, a plain stand-in of a device without sound: sources keep their settings; a looping source plays until stopped, a one-shot ends after its clip's length (0 for the stand-in's blank clips).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null)
                {
                    return false;
                }
                return loop || Time.time - _startTime < clip.length;
            }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Pause()
        {
            _playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    // Keeps the exposed parameters set on it.
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return _values.Remove(name);
        }
    }
}
