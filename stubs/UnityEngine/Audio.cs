// Stand-in for the Unity engine, written for this game's calls: audio clips whose length comes from
// the WAV header, audio sources that play, loop, stop and report isPlaying and time as frames
// advance, and mixers with named groups and exposed parameters read from the mixer resource.
// Nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip from a PCM WAV file: its length is the data size over the byte rate.</summary>
        internal static AudioClip fromWav(string name, byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            int position = 12;
            int dataSize = 0;
            while (position + 8 <= wav.Length) {
                string id = System.Text.Encoding.ASCII.GetString(wav, position, 4);
                int size = BitConverter.ToInt32(wav, position + 4);
                if (id == "data") {
                    dataSize = size;
                    break;
                }
                position += 8 + size + (size & 1);
            }
            return new AudioClip { name = name, length = (float)dataSize / byteRate };
        }
    }

    public class AudioSource : Behaviour
    {
        private float delayLeft;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public AudioRolloffMode rolloffMode;
        public AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying { get; private set; }

        /// <summary>Seconds played into the clip.</summary>
        public float time;

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            isPlaying = clip != null;
            delayLeft = delay;
            time = 0f;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        internal void advance(float deltaTime)
        {
            if (!isPlaying || !enabled) {
                return;
            }
            if (delayLeft > 0f) {
                delayLeft -= deltaTime;
                return;
            }
            time += deltaTime;
            if (time >= clip.length) {
                if (loop && clip.length > 0f) {
                    time %= clip.length;
                }
                else {
                    Stop();
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>
        /// A mixer from its resource: lines "group NAME" and "exposed NAME VALUE"; '#' starts a comment.
        /// </summary>
        internal static AudioMixer fromText(string name, string[] lines)
        {
            AudioMixer mixer = new AudioMixer { name = name };
            foreach (string[] parts in lines.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))) {
                if (parts.Length == 2 && parts[0] == "group") {
                    mixer.groups.Add(new AudioMixerGroup { name = parts[1], audioMixer = mixer });
                }
                else if (parts.Length == 3 && parts[0] == "exposed") {
                    mixer.exposed[parts[1]] = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return mixer;
        }

        /// <summary>The groups whose name starts with the given path.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.name.StartsWith(subPath, StringComparison.Ordinal)).ToArray();
        }

        /// <summary>Sets an exposed parameter; false for a name the mixer doesn't expose.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) {
                return false;
            }
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
    }
}
