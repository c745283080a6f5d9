// Stand-in for Unity's AudioClip: keeps its samples (interleaved floats); a blank placeholder (Resources) is empty.
// WWW decodes PCM WAV files; ogg and mp3 give a silent clip whose length comes from the file's headers (0 when unknown).
using System;

namespace UnityEngine
{
	public partial class AudioClip
	{
		float[] m_Data = new float[0];
		int m_Samples, m_Channels = 1, m_Frequency = 44100;
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public bool isReadyToPlay { get { return true; } }
		public bool preloadAudioData { get { return true; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("AudioClip.Create: bad length, channels or frequency");
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, m_Data = new float[lengthSamples * channels] };
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return Create(name, lengthSamples, channels, frequency, stream); }

		/// <summary>Fills data (interleaved) from sample offsetSamples on, wrapping around as Unity does.</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			if (m_Data.Length == 0) { Array.Clear(data, 0, data.Length); return true; }
			for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * m_Channels + i) % m_Data.Length];
			return true;
		}
		public bool SetData(float[] data, int offsetSamples)
		{
			if (m_Data.Length == 0) return false;
			for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * m_Channels + i) % m_Data.Length] = data[i];
			return true;
		}
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }

		internal static AudioClip FromFile(string name, byte[] b)
		{
			var c = new AudioClip { name = name };
			if (b == null || b.Length < 12) return c;
			if (b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F')
			{
				int fmt = 0, bits = 16;
				for (int p = 12; p + 8 <= b.Length;)
				{
					string id = System.Text.Encoding.ASCII.GetString(b, p, 4); int len = BitConverter.ToInt32(b, p + 4), d = p + 8;
					if (id == "fmt " && d + 16 <= b.Length) { fmt = BitConverter.ToInt16(b, d); c.m_Channels = Math.Max(1, (int)BitConverter.ToInt16(b, d + 2)); c.m_Frequency = BitConverter.ToInt32(b, d + 4); bits = BitConverter.ToInt16(b, d + 14); }
					else if (id == "data")
					{
						len = Math.Min(len, b.Length - d); int bps = bits / 8, n = bps > 0 ? len / bps : 0;
						c.m_Data = new float[n];
						for (int i = 0; i < n; i++)
						{
							int o = d + i * bps;
							c.m_Data[i] = fmt == 3 && bits == 32 ? BitConverter.ToSingle(b, o) : bits == 8 ? (b[o] - 128) / 128f : bits == 16 ? BitConverter.ToInt16(b, o) / 32768f
								: bits == 24 ? ((b[o] | b[o + 1] << 8 | (sbyte)b[o + 2] << 16) / 8388608f) : BitConverter.ToInt32(b, o) / 2147483648f;
						}
						c.m_Samples = n / c.m_Channels;
						break;
					}
					p = d + len + (len & 1);
				}
			}
			else if (b[0] == 'O' && b[1] == 'g' && b[2] == 'g' && b[3] == 'S' && b.Length > 40)
			{
				// Vorbis: sample rate in the identification header; last page's granule position = total samples
				c.m_Frequency = BitConverter.ToInt32(b, 40); c.m_Channels = Math.Max(1, (int)b[39]);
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
				c.m_Frequency = freqs[fr]; c.m_Channels = (b[p + 3] >> 6) == 3 ? 1 : 2;
				c.m_Samples = (int)((b.Length - p) * 8.0 / (rates[br] * 1000) * c.m_Frequency);
			}
			return c;
		}
	}
}
