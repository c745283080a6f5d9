// Stand-in for the PNG codec behind Texture2D.EncodeToPNG/LoadImage: 8-bit gray/RGB/palette/alpha, no interlace.
// Pixels are Unity-ordered (row 0 = bottom).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	static class Png
	{
		static readonly uint[] crcTable = MakeTable();
		static uint[] MakeTable()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
			return t;
		}
		static uint Crc(byte[] b, int off, int len) { uint c = 0xFFFFFFFFu; for (int i = off; i < off + len; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8); return c ^ 0xFFFFFFFFu; }
		static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static uint BE(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) b[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, b, 4, data.Length);
			BE(s, (uint)data.Length); s.Write(b, 0, b.Length); BE(s, Crc(b, 0, b.Length));
		}

		public static byte[] Encode(Color32[] px, int w, int h, bool alpha)
		{
			int bpp = alpha ? 4 : 3, stride = w * bpp;
			var raw = new byte[(stride + 1) * h];
			for (int y = 0; y < h; y++)
			{
				int o = y * (stride + 1) + 1, src = (h - 1 - y) * w;
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[src + x];
					raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; if (alpha) raw[o++] = c.a;
				}
			}
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream(); BE(ihdr, (uint)w); BE(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
			Chunk(ms, "IHDR", ihdr.ToArray());
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		public static Color32[] Decode(byte[] png, out int w, out int h)
		{
			w = h = 0;
			if (png == null || png.Length < 33 || png[0] != 137 || png[1] != 80 || png[2] != 78 || png[3] != 71) return null;
			int depth = 0, type = 0, interlace = 0; byte[] pal = null, trns = null; var idat = new MemoryStream();
			for (int p = 8; p + 8 <= png.Length;)
			{
				int len = (int)BE(png, p); string t = System.Text.Encoding.ASCII.GetString(png, p + 4, 4); int d = p + 8;
				if (d + len > png.Length) return null;
				if (t == "IHDR") { w = (int)BE(png, d); h = (int)BE(png, d + 4); depth = png[d + 8]; type = png[d + 9]; interlace = png[d + 12]; }
				else if (t == "PLTE") { pal = new byte[len]; Buffer.BlockCopy(png, d, pal, 0, len); }
				else if (t == "tRNS") { trns = new byte[len]; Buffer.BlockCopy(png, d, trns, 0, len); }
				else if (t == "IDAT") idat.Write(png, d, len);
				else if (t == "IEND") break;
				p = d + len + 4;
			}
			// Only 8-bit, non-interlaced images decode in this stub; any other depth or interlaced
			// image gives null. Unity's LoadImage also reads 16-bit and interlaced PNGs.
			if (depth != 8 || interlace != 0 || w <= 0 || h <= 0) return null;
			int ch = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
			if (ch == 0 || (type == 3 && pal == null)) return null;
			int stride = w * ch; var raw = new byte[(stride + 1) * h];
			idat.Position = 0;
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) { int r = 0, n; while (r < raw.Length && (n = zs.Read(raw, r, raw.Length - r)) > 0) r += n; if (r < raw.Length) return null; }
			var cur = new byte[stride]; var prev = new byte[stride]; var px = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				int f = raw[y * (stride + 1)], o = y * (stride + 1) + 1;
				for (int i = 0; i < stride; i++)
				{
					int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0, v = raw[o + i];
					switch (f)
					{
						case 1: v += a; break;
						case 2: v += b; break;
						case 3: v += (a + b) / 2; break;
						case 4: { int pp = a + b - c, pa = Math.Abs(pp - a), pb = Math.Abs(pp - b), pc = Math.Abs(pp - c); v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break; }
					}
					cur[i] = (byte)v;
				}
				int dst = (h - 1 - y) * w;
				for (int x = 0; x < w; x++)
				{
					int i = x * ch; Color32 col;
					switch (type)
					{
						case 0: col = new Color32(cur[i], cur[i], cur[i], (byte)(trns != null && trns.Length >= 2 && trns[1] == cur[i] ? 0 : 255)); break;
						case 2: col = new Color32(cur[i], cur[i + 1], cur[i + 2], 255); break;
						case 3: { int k = cur[i] * 3; col = k + 2 < pal.Length ? new Color32(pal[k], pal[k + 1], pal[k + 2], trns != null && cur[i] < trns.Length ? trns[cur[i]] : (byte)255) : new Color32(0, 0, 0, 255); break; }
						case 4: col = new Color32(cur[i], cur[i], cur[i], cur[i + 1]); break;
						default: col = new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]); break;
					}
					px[dst + x] = col;
				}
				var tmp = prev; prev = cur; cur = tmp;
			}
			return px;
		}
	}
}
