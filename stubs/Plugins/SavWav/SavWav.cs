// Stand-in for SavWav: writes the samples as a 16-bit mono PCM WAV file.
using System;
using System.IO;

public static class SavWav
{
	public static bool Save(string filename, float[] samples, int frequency)
	{
		if (!filename.ToLowerInvariant().EndsWith(".wav")) filename += ".wav";
		string dir = Path.GetDirectoryName(filename);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		int dataBytes = samples.Length * 2;
		using (var w = new BinaryWriter(File.Create(filename))) {
			w.Write("RIFF"u8); w.Write(36 + dataBytes); w.Write("WAVE"u8);
			w.Write("fmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(frequency); w.Write(frequency * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data"u8); w.Write(dataBytes);
			foreach (float s in samples) w.Write((short)(Math.Clamp(s, -1f, 1f) * short.MaxValue));
		}
		return true;
	}
}
