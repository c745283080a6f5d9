// Stand-in for Unity's Sprite: a rect of a texture with a pivot and pixels-per-unit; a blank placeholder (Resources)
// is 100 x 100 pixels at 100 per unit, pivot in the centre, on a blank texture of its own name.
namespace UnityEngine
{
	public partial class Sprite
	{
		Texture2D m_Texture;
		Rect m_Rect = new Rect(0, 0, 100, 100);
		Vector2 m_Pivot = new Vector2(50, 50);
		float m_PixelsPerUnit = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f };
		}

		public Texture2D texture
		{
			get
			{
				if ((object)m_Texture == null) m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height) { name = name, m_IsAsset = m_IsAsset };
				return m_Texture;
			}
		}
		public Rect rect { get { return m_Rect; } }
		/// <summary>Local bounds in world units around the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0);
				var center = new Vector3((m_Rect.width / 2 - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2 - m_Pivot.y) / m_PixelsPerUnit, 0);
				return new Bounds(center, size);
			}
		}
	}
}
