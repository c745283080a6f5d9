// Stand-in for Unity's immediate-mode GUI and Gizmos: nothing is drawn here, so the drawing calls only keep their state.
// Also the text enum shared with UnityEngine.UI.
namespace UnityEngine
{
	public enum TextAnchor { MiddleCenter = 4 }

	public sealed class GUILayoutOption { }

	public class GUI
	{
		public static Color color = Color.white;
	}

	public class GUILayout
	{
		/// <summary>
		/// Draws nothing, unlike Unity's GUILayout.Label.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options) { }
	}

	public sealed class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
