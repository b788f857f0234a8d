// Stand-in for the Unity engine: audio that plays no sound but keeps its settings and follows the clock,
// so that isPlaying, time and the spectrum read back as the game expects.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular,
        Hamming
    }

    public enum AudioDataLoadState
    {
        Unloaded,
        Loaded
    }

    public sealed class AudioClip : Object
    {
        // A blank one-second clip (for a scene's empty clip field or an asset made by the engine).
        internal AudioClip()
        {
        }

        // Host-settable: the clip's length in seconds.
        public float length { get; set; } = 1f;

        public int frequency { get; private set; } = 44100;

        public int channels { get; private set; } = 2;

        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, length = lengthSamples / (float)frequency };
        }
    }

    // Plays on the unscaled clock, as Unity's audio does not stop when Time.timeScale is zero.
    // Like Unity it plays only while active and enabled: turning it on plays the clip when playOnAwake is set, turning it off stops it.
    public class AudioSource : Behaviour
    {
        private AudioClip clipValue;
        private float volumeValue = 1f;
        private bool started;
        private bool paused;
        private bool seenActive;
        private float startClock;
        private float startPosition;
        private float pausedPosition;
        private float stoppedPosition;

        // Host/test: every PlayOneShot, in order.
        public List<(AudioClip clip, float volumeScale)> OneShots = new List<(AudioClip, float)>();

        // Setting another clip stops the source, as in Unity.
        public AudioClip clip
        {
            get => clipValue;
            set
            {
                if (!ReferenceEquals(clipValue, value))
                {
                    clipValue = value;
                    started = false;
                    paused = false;
                    stoppedPosition = 0f;
                }
            }
        }

        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get
            {
                Sync();
                return started && !paused;
            }
        }

        // The playback position in seconds; set while stopped, it is where the next Play starts.
        public float time
        {
            get
            {
                Sync();
                return !started ? stoppedPosition : paused ? pausedPosition : Position();
            }
            set
            {
                Sync();
                float position = Math.Max(0f, value);
                if (!started)
                {
                    stoppedPosition = position;
                }
                else if (paused)
                {
                    pausedPosition = position;
                }
                else
                {
                    StartAt(position);
                }
            }
        }

        private static float Now => Time.unscaledTime;

        public void Play()
        {
            Sync();
            if (seenActive)
            {
                StartAt(stoppedPosition);
                stoppedPosition = 0f;
            }
        }

        public void Pause()
        {
            Sync();
            if (started && !paused)
            {
                pausedPosition = Position();
                paused = true;
            }
        }

        public void UnPause()
        {
            Sync();
            if (started && paused)
            {
                StartAt(pausedPosition);
            }
        }

        public void Stop()
        {
            Sync();
            started = false;
            paused = false;
            stoppedPosition = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Sync();
            if (seenActive && clip != null)
            {
                OneShots.Add((clip, volumeScale));
            }
        }

        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
            if (isPlaying)
            {
                AddSpectrum(samples, 1f);
            }
        }

        // A made-up spectrum that falls off with frequency and shimmers with time (the same for the same clock).
        internal static void AddSpectrum(float[] samples, float scale)
        {
            float now = Now;
            for (int i = 0; i < samples.Length; i++)
            {
                float wave = 0.75f + 0.25f * (float)Math.Sin(now * 7.0 + i * 0.37);
                samples[i] += scale * 0.1f * wave * (float)Math.Exp(-8.0 * i / samples.Length);
            }
        }

        private void StartAt(float position)
        {
            started = true;
            paused = false;
            startPosition = position;
            startClock = Now;
        }

        private float Position()
        {
            float length = clipValue != null ? clipValue.length : 0f;
            float position = startPosition + (Now - startClock) * pitch;
            return loop && length > 0f ? position % length : Math.Min(position, length);
        }

        // Catches up with what happened since the last call: turned on or off, or reached the clip's end.
        private void Sync()
        {
            bool active = isActiveAndEnabled && !gameObject.isAsset;
            if (active != seenActive)
            {
                seenActive = active;
                if (active && playOnAwake && clipValue != null)
                {
                    StartAt(0f);
                }
                else if (!active)
                {
                    // The position is kept, so a script's OnDisable can still read it.
                    stoppedPosition = started ? (paused ? pausedPosition : Position()) : stoppedPosition;
                    started = false;
                    paused = false;
                }
            }
            if (started && (clipValue == null || !paused && !loop && startPosition + (Now - startClock) * pitch >= clipValue.length))
            {
                started = false;
                stoppedPosition = 0f;
            }
        }

        internal override void OnCloned(Func<object, object> remap)
        {
            OneShots = new List<(AudioClip, float)>();
            started = false;
            paused = false;
            seenActive = false;
            stoppedPosition = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        // The sum of the spectra of every live AudioSource that is playing (zeros when none is).
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
            foreach (AudioSource source in EngineLoop.LiveObjects<AudioSource>())
            {
                if (source.isPlaying)
                {
                    AudioSource.AddSpectrum(samples, volume);
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        private Dictionary<string, float> exposedDefaults = new Dictionary<string, float>();
        private Dictionary<string, float> values = new Dictionary<string, float>();

        // A mixer with no groups and no exposed parameters (the host adds them).
        public AudioMixer()
        {
        }

        // Host only.
        public AudioMixerGroup AddGroup(string name)
        {
            AudioMixerGroup group = new AudioMixerGroup { name = name, audioMixer = this };
            groups.Add(group);
            return group;
        }

        // Host only: exposes a parameter with its snapshot value.
        public void ExposeParameter(string name, float value)
        {
            exposedDefaults[name] = value;
            values.Remove(name);
        }

        // The groups whose name contains subPath, ignoring case, in the order they were added.
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.FindAll(g => g.name.IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();

        public bool SetFloat(string name, float value)
        {
            if (!exposedDefaults.ContainsKey(name))
            {
                return false;
            }
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (!exposedDefaults.TryGetValue(name, out value))
            {
                return false;
            }
            if (values.TryGetValue(name, out float set))
            {
                value = set;
            }
            return true;
        }

        internal override void OnCloned(Func<object, object> remap)
        {
            groups = new List<AudioMixerGroup>(groups);
            exposedDefaults = new Dictionary<string, float>(exposedDefaults);
            values = new Dictionary<string, float>(values);
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer { get; internal set; }
    }
}
