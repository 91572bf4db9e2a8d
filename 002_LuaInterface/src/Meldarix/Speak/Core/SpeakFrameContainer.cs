/*
 * Packs one encoded audio frame into a flat byte array and back: a 4-byte length, a 2-byte sample
 * count, then the encoded bytes, all in BitConverter's machine byte order.
 */
using System;

namespace Meldarix.Speak.Core
{
	/// <summary>
	/// 音频数据传输容器
	/// </summary>
	public struct SpeakFrameContainer
	{
		/// <summary>
		/// 编码帧采样大小
		/// </summary>
		public ushort Samples;

		/// <summary>
		/// 编码数据
		/// </summary>
		public byte[] encodedData;

		/// <summary>
		/// Expects the ToByteArray layout; e.g. a 16-byte source holding length 10 in bytes 0–3
		/// yields data from bytes 6–15.
		/// </summary>
		public void LoadFrom(byte[] source)
		{
			int iEncodedLength = BitConverter.ToInt32(source, 0);
			this.Samples = BitConverter.ToUInt16(source, 4);
			this.encodedData = new byte[iEncodedLength];
			System.Array.Copy(source, 6, this.encodedData, 0, iEncodedLength);
		}
		
		public byte[] ToByteArray()
		{
			byte[] netData = new byte[6 + this.encodedData.Length];
			byte[] tmp = BitConverter.GetBytes(this.encodedData.Length);
			tmp.CopyTo(netData, 0);
			tmp = BitConverter.GetBytes(this.Samples);
			System.Array.Copy(tmp, 0, netData, 4, 2);
			for (int i = 0; i < this.encodedData.Length; ++i)
			{
				netData[i + 6] = this.encodedData[i];
			}
			return netData;
		}
	}
}
