// Stand-in for Unity's renderers: no drawing; they keep their state (material, sorting, colour, sprite) and their bounds.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder, sortingLayerID;
		Material m_Material;

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
		/// <summary>This renderer's own copy of its material, made on first use (as in Unity).</summary>
		public Material material
		{
			get
			{
				if ((object)m_Material == null || m_Material.m_Owner != this)
				{
					m_Material = (object)m_Material == null ? new Material { name = "Default-Material (Instance)" } : new Material(m_Material) { name = m_Material.name + " (Instance)" };
					m_Material.m_Owner = this;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
		public Material[] sharedMaterials { get { return (object)m_Material == null ? new Material[0] : new[] { m_Material }; } set { m_Material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] materials { get { return new[] { material }; } set { sharedMaterials = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;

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
