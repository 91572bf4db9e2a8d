using System;
using UnityEngine;

namespace Meldarix.Speak.Core
{
	/// <summary>
	/// 音频格式转换: Unity's float samples (-1..1) to and from 16-bit PCM shorts.
	/// Samples are interleaved by channel in both forms, so one sample is one short.
	/// </summary>
	public class SpeakAudioClipConverter
	{
		/// <summary>
		/// Recorded samples to 16-bit PCM, scaled by gain; values past full scale are clipped.
		/// </summary>
		public static short[] AudioDataToShorts(float[] samples, int channels, float gain = 1f)
		{
			short[] data = new short[samples.Length];
			for (int i = 0; i < samples.Length; ++i)
			{
				float f = samples[i] * gain * 32767f;
				data[i] = (short)Mathf.Clamp(Mathf.RoundToInt(f), -32768, 32767);
			}
			return data;
		}

		/// <summary>
		/// 16-bit PCM, scaled by gain, to a clip ready to play: data.Length / channels samples per
		/// channel at frequency Hz.
		/// </summary>
		public static AudioClip ShortsToAudioClip(short[] data, int channels, int frequency, bool threedimensional, float gain)
		{
			float[] samples = new float[data.Length];
			for (int i = 0; i < data.Length; ++i)
			{
				samples[i] = Mathf.Clamp(data[i] / 32768f * gain, -1f, 1f);
			}
			AudioClip clip = AudioClip.Create("SpeakClip", data.Length / channels, channels, frequency, threedimensional, false);
			clip.SetData(samples, 0);
			return clip;
		}
	}
}
