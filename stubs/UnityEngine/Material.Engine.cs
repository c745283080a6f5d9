// Stand-in for Unity's Material: colour, main texture and named properties kept; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Material
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		internal Renderer m_Owner;
		public Material(Material source) { if ((object)source != null) { name = source.name; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public int renderQueue = -1;
		public bool HasProperty(string n) { return m_Props.ContainsKey(n); }
		public void SetColor(string n, Color c) { m_Props[n] = c; }
		public Color GetColor(string n) { object v; return m_Props.TryGetValue(n, out v) && v is Color ? (Color)v : Color.white; }
		public void SetFloat(string n, float f) { m_Props[n] = f; }
		public float GetFloat(string n) { object v; return m_Props.TryGetValue(n, out v) && v is float ? (float)v : 0f; }
		public void SetTexture(string n, Texture t) { m_Props[n] = t; }
		public Texture GetTexture(string n) { object v; m_Props.TryGetValue(n, out v); return v as Texture; }
	}
}
