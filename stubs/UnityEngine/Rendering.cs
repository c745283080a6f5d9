// Stand-in for Unity's renderers: no drawing; they keep their state (material, sorting, colour, sprite) and their bounds.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material m_Material;

		/// <summary>This renderer's own material, made on first use (as in Unity).</summary>
		public Material material
		{
			get
			{
				if ((object)m_Material == null) m_Material = new Material { name = "Default-Material (Instance)" };
				return m_Material;
			}
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds l = sprite.bounds; Vector3 a = l.min, c = l.max;
				var b = new Bounds(transform.TransformPoint(a), Vector3.zero);
				b.Encapsulate(transform.TransformPoint(new Vector3(c.x, a.y, a.z)));
				b.Encapsulate(transform.TransformPoint(new Vector3(a.x, c.y, a.z)));
				b.Encapsulate(transform.TransformPoint(c));
				return b;
			}
		}
	}
}
