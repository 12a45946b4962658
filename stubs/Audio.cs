// Stand-in for Unity's audio: clips hold decoded samples (MP3 with NLayer, WAV with NAudio.Core);
// there is no sound device, so playback is silent but keeps time with the frames.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NLayer;

namespace UnityEngine
{
    public enum AudioType { MPEG, WAV }

    public class AudioClip : Object
    {
        float[] data;
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public int samples => data.Length / channels;
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples * channels], channels = channels, frequency = frequency };

        /// <summary>Fills data with interleaved samples from offsetSamples on, zeros past the end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            for (var i = 0; i < data.Length; i++)
            {
                var j = (long)offsetSamples * channels + i;
                data[i] = j < this.data.Length ? this.data[j] : 0;
            }
            return true;
        }

        internal static AudioClip Decode(string path, AudioType type)
        {
            var all = new List<float>();
            var buffer = new float[8192];
            int read, rate, count;
            using (var file = File.OpenRead(path))
            {
                if (type == AudioType.MPEG)
                {
                    using var mp3 = new MpegFile(file);
                    rate = mp3.SampleRate; count = mp3.Channels;
                    while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0) all.AddRange(new ArraySegment<float>(buffer, 0, read));
                }
                else
                {
                    using var wav = new WaveFileReader(file);
                    var provider = wav.ToSampleProvider();
                    rate = provider.WaveFormat.SampleRate; count = provider.WaveFormat.Channels;
                    while ((read = provider.Read(buffer, 0, buffer.Length)) > 0) all.AddRange(new ArraySegment<float>(buffer, 0, read));
                }
            }
            if (all.Count == 0) throw new InvalidDataException("no audio in " + path);
            return new AudioClip { name = Path.GetFileNameWithoutExtension(path), data = all.ToArray(), frequency = rate, channels = count };
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        float position;
        bool paused;
        /// <summary>
        /// A plain field in this stub, so values outside 0 to 1 are kept as set, unlike Unity,
        /// which clamps them.
        /// </summary>
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public AudioClip clip
        {
            get => current;
            set { current = value; Stop(); }
        }

        public float time
        {
            get => position;
            set => position = current ? Math.Clamp(value, 0, current.length) : 0;
        }

        public int timeSamples => current ? (int)(position * current.frequency) : 0;

        public void Play() { if (current) { isPlaying = true; paused = false; } }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
        public void Stop() { isPlaying = paused = false; position = 0; }

        /// <summary>Moves playback on by a frame; the clip's end stops it and rewinds.</summary>
        internal void Advance(float seconds)
        {
            if (!isPlaying || !enabled) return;
            position += seconds;
            if (position >= current.length) Stop();
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}
