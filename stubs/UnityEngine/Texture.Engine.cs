// Stand-in for Unity's textures: pixels kept in memory (Unity order: row 0 = bottom), PNG in and out, no GPU.
using System;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public partial class Texture
	{
		// a blank placeholder (Resources) is 100 x 100
		internal int m_Width = 100, m_Height = 100;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		internal Color32[] m_Pixels;
		internal Color32[] Pixels { get { if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color32[m_Width * m_Height]; return m_Pixels; } }
	}

	public partial class Texture2D
	{
		public TextureFormat format = TextureFormat.RGBA32;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mipmap argument is ignored here and no mip chain is kept, unlike Unity, where true
		/// gives the texture a full mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_Width = width; m_Height = height; this.format = format; }

		/// <summary>
		/// A point outside the texture is dropped in this stub, unlike Unity, which clamps or
		/// repeats it according to the texture's wrap mode.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = c; }
		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			if (colors == null || colors.Length < w * h) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}
		public void Apply() { }
		public bool Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = null; return true; }

		/// <summary>Copies from RenderTexture.active, or from the screen (nothing is drawn: the main camera's background).</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			RenderTexture rt = RenderTexture.active;
			Camera cam = rt == null ? Camera.main : null;
			Color32 back = cam != null ? (Color32)cam.backgroundColor : new Color32(0, 0, 0, 255);
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
				{
					int sx = (int)source.x + i, sy = (int)source.y + j;
					if (rt != null && (sx < 0 || sy < 0 || sx >= rt.width || sy >= rt.height)) continue;
					SetPixel(destX + i, destY + j, rt != null ? rt.Pixels[sy * rt.width + sx] : back);
				}
		}

		public byte[] EncodeToPNG() { return Png.Encode(Pixels, m_Width, m_Height, format != TextureFormat.RGB24 && format != TextureFormat.RGB565); }

		/// <summary>PNG only (no JPEG decoder here); on failure the texture becomes a blank 8 x 8 and false is returned.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h; Color32[] px = Png.Decode(data, out w, out h);
			if (px == null) { Resize(8, 8); return false; }
			m_Width = w; m_Height = h; m_Pixels = px; format = TextureFormat.ARGB32;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
		internal void Fill(Color c) { Color32 v = c; Color32[] p = Pixels; for (int i = 0; i < p.Length; i++) p[i] = v; }
	}
}
