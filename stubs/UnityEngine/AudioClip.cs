// A plain stand-in for Unity's AudioClip: a sound asset; its length comes from its WAV file's header (a file that is not a
// WAV, as an empty placeholder, has length 0). No samples are kept.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }

		// A clip of lengthSamples samples a channel at frequency a second (no samples are kept).
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Length = lengthSamples / (float)frequency;
			return clip;
		}

		// A PCM WAV file: the size of its "data" chunk over the byte rate of its "fmt " chunk (bytes 28-31).
		internal static AudioClip FromFile(string file)
		{
			AudioClip clip = new AudioClip();
			byte[] wav = File.ReadAllBytes(file);
			if (wav.Length < 44 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
				return clip;
			for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
			{
				if (Encoding.ASCII.GetString(wav, at, 4) == "data")
				{
					clip.m_Length = BitConverter.ToInt32(wav, at + 4) / (float)BitConverter.ToInt32(wav, 28);
					break;
				}
			}
			return clip;
		}
	}
}
