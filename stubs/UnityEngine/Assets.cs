// Stand-in for Unity's asset types. No art is shipped: Resources returns blank placeholders named after the path for
// Sprite, Texture2D, AudioClip and Font; other parts of the stand-in add their members in partial files.
using System.Text;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(System.Type type) { return (ScriptableObject)System.Activator.CreateInstance(type, true); }
	}

	public partial class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
		internal TextAsset(byte[] data) { m_Bytes = data; }
	}

	public partial class Texture : Object { }
	public partial class Texture2D : Texture { public Texture2D() { } }
	public partial class Sprite : Object { public Sprite() { } }
	public partial class AudioClip : Object { public AudioClip() { } }
	public partial class Font : Object { }
	public partial class Material : Object { public Material() { } }
}
