// Stand-in for the Unity engine (UnityEngine): audio clips hold their samples; the Microphone returns the
// samples that the host or a test gives it (Microphone.Feed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] m_Data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public bool isReadyToPlay { get { return true; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.channels = channels;
            c.frequency = frequency;
            c.m_Data = new float[lengthSamples * channels];
            return c;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && m_Data.Length > 0; i++)
            {
                data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && m_Data.Length > 0; i++)
            {
                m_Data[(offsetSamples * channels + i) % m_Data.Length] = data[i];
            }
            return true;
        }
    }

    public partial class AudioSource : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public static class Microphone
    {
        static AudioClip s_Clip;
        static bool s_Loop;
        static int s_Position;

        // The device names; the host or a test may change them.
        public static string[] devices = { "Stand-in Microphone" };

        /// <summary>
        /// The deviceName is ignored, and a new Start replaces the single shared recording, while
        /// Unity records per device.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
            s_Loop = loop;
            s_Position = 0;
            return s_Clip;
        }

        // Gives the recording the samples that the microphone hears.
        public static void Feed(float[] samples)
        {
            if (s_Clip == null)
            {
                return;
            }
            int n = s_Loop ? samples.Length : Math.Min(samples.Length, s_Clip.samples - s_Position);
            float[] part = new float[Math.Max(0, n)];
            Array.Copy(samples, part, part.Length);
            s_Clip.SetData(part, s_Position);
            s_Position = s_Clip.samples == 0 ? 0 : (s_Position + part.Length) % (s_Loop ? s_Clip.samples : int.MaxValue);
        }

        public static void End(string deviceName)
        {
            s_Clip = null;
        }

        public static bool IsRecording(string deviceName)
        {
            // Stays true after a non-looping clip fills up, while Unity stops recording at the
            // clip's end.
            return s_Clip != null;
        }

        public static int GetPosition(string deviceName)
        {
            return s_Clip == null ? 0 : s_Position;
        }
    }
}
