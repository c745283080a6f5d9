// Stand-in for Unity's AudioClip: no samples are kept, only the length; a blank placeholder (Resources) is empty.
// WWW reads the length of PCM WAV, ogg and mp3 files from their headers (0 when unknown).
using System;

namespace UnityEngine
{
	public partial class AudioClip
	{
		int m_Samples, m_Frequency = 44100;
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

		internal static AudioClip FromFile(string name, byte[] b)
		{
			var c = new AudioClip { name = name };
			if (b == null || b.Length < 12) return c;
			if (b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F')
			{
				int bits = 16, channels = 1;
				for (int p = 12; p + 8 <= b.Length;)
				{
					string id = System.Text.Encoding.ASCII.GetString(b, p, 4); int len = BitConverter.ToInt32(b, p + 4), d = p + 8;
					if (id == "fmt " && d + 16 <= b.Length) { channels = Math.Max(1, (int)BitConverter.ToInt16(b, d + 2)); c.m_Frequency = BitConverter.ToInt32(b, d + 4); bits = BitConverter.ToInt16(b, d + 14); }
					else if (id == "data")
					{
						len = Math.Min(len, b.Length - d); int bps = bits / 8;
						c.m_Samples = (bps > 0 ? len / bps : 0) / channels;
						break;
					}
					p = d + len + (len & 1);
				}
			}
			else if (b[0] == 'O' && b[1] == 'g' && b[2] == 'g' && b[3] == 'S' && b.Length > 40)
			{
				// Vorbis: sample rate in the identification header; last page's granule position = total samples
				c.m_Frequency = BitConverter.ToInt32(b, 40);
				for (int p = b.Length - 14; p >= 0; p--)
					if (b[p] == 'O' && b[p + 1] == 'g' && b[p + 2] == 'g' && b[p + 3] == 'S') { c.m_Samples = (int)BitConverter.ToInt64(b, p + 6); break; }
			}
			else
			{
				// MPEG-1 layer III, constant bit rate: length from the first frame header (after an ID3v2 tag)
				int p = b[0] == 'I' && b[1] == 'D' && b[2] == '3' ? 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]) : 0;
				while (p + 4 < b.Length && !(b[p] == 0xFF && (b[p + 1] & 0xFE) == 0xFA)) p++;
				if (p + 4 >= b.Length) return c;
				int[] rates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 }, freqs = { 44100, 48000, 32000 };
				int br = b[p + 2] >> 4, fr = (b[p + 2] >> 2) & 3;
				if (br == 0 || br > 14 || fr > 2) return c;
				c.m_Frequency = freqs[fr];
				c.m_Samples = (int)((b.Length - p) * 8.0 / (rates[br] * 1000) * c.m_Frequency);
			}
			return c;
		}
	}
}
