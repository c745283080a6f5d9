// Stand-in for Unity's Material: colour, main texture and named properties kept; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Material
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string n, Color c) { m_Props[n] = c; }
		public Color GetColor(string n) { object v; return m_Props.TryGetValue(n, out v) && v is Color ? (Color)v : Color.white; }
	}
}
