// A plain stand-in for the Unity engine, written for this project: the audio device. Sources
// advance with the frames and print a line when they start and stop playing.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN,
        OGGVORBIS,
        MPEG
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    static public class AudioSettings
    {
        static public double dspTime { get; internal set; }
    }

    public class AudioClip : Object
    {
        private float[] m_Data;

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        /// <summary>
        /// Decodes an OGG Vorbis file; null where it can't be decoded.
        /// </summary>
        internal static AudioClip Decode(string inPath)
        {
            try
            {
                using (NVorbis.VorbisReader reader = new NVorbis.VorbisReader(inPath))
                {
                    AudioClip clip = new AudioClip();
                    clip.name = Path.GetFileNameWithoutExtension(inPath);
                    clip.channels = reader.Channels;
                    clip.frequency = reader.SampleRate;
                    clip.samples = (int) reader.TotalSamples;
                    clip.m_Data = new float[clip.samples * clip.channels];
                    int read = 0, count;
                    while (read < clip.m_Data.Length && (count = reader.ReadSamples(clip.m_Data, read, clip.m_Data.Length - read)) > 0)
                        read += count;
                    return clip;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal float GetSample(int inFrame, int inChannel)
        {
            return m_Data[inFrame * channels + inChannel];
        }
    }

    /// <summary>
    /// Unity's AudioListener carries the static volume and pause settings, but this one has no
    /// members, and no output in this stub depends on a listener.
    /// </summary>
    public class AudioListener : Behaviour { }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000;
    }

    public class AudioSource : Behaviour
    {
        private double m_Position;
        private bool m_Playing;
        private bool m_Paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool mute { get; set; }
        /// <summary>
        /// These 3D settings are only stored. Neither GetOutputData nor Advance reads them, whereas
        /// in Unity they set how the source fades and spreads with distance.
        /// </summary>
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public float spread { get; set; }

        public int timeSamples
        {
            get { return (int) m_Position; }
            set { m_Position = value; }
        }

        public bool isPlaying { get { return m_Playing && !m_Paused && clip != null; } }

        /// <summary>
        /// Starts playing from timeSamples.
        /// </summary>
        public void Play()
        {
            if (clip == null)
                return;
            m_Playing = true;
            m_Paused = false;
            Print("play");
        }

        /// <summary>
        /// Stops and rewinds to the start.
        /// </summary>
        public void Stop()
        {
            if (m_Playing)
                Print("stop");
            m_Playing = m_Paused = false;
            m_Position = 0;
        }

        public void Pause() { m_Paused = m_Playing; }
        public void UnPause() { m_Paused = false; }

        /// <summary>
        /// Fills the array from the clip at the current position, times volume; zeros when muted
        /// or not playing.
        /// </summary>
        public void GetOutputData(float[] outSamples, int inChannel)
        {
            for (int i = 0; i < outSamples.Length; ++i)
            {
                int frame = timeSamples + i;
                if (isPlaying && loop)
                    frame %= clip.samples;
                outSamples[i] = isPlaying && !mute && frame < clip.samples ? clip.GetSample(frame, inChannel) * volume : 0;
            }
        }

        /// <summary>
        /// The position moves only when the frame loop calls this with a frame's delta. Unity moves
        /// sources on its audio thread, apart from frames.
        /// </summary>
        internal void Advance(float inDeltaTime)
        {
            if (!isPlaying)
                return;
            m_Position += inDeltaTime * clip.frequency * pitch;
            if (m_Position < clip.samples)
                return;
            if (loop)
                m_Position %= clip.samples;
            else
                Stop();
        }

        private void Print(string inWhat)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[AudioSource] {0} {1} volume {2:F2} pitch {3:F2} at {4}",
                inWhat, clip == null ? "(none)" : clip.name, volume, pitch, transform.position));
        }
    }
}
