// Stand-in for Unity's Input and KeyCode: reads the state that the host sets through Engine.SetMousePosition/SetMouseButton/SetKey/SetAxis.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		/// <summary>
		/// Only these key codes exist in this stub, while Unity's KeyCode has many more members.
		/// </summary>
		None = 0, Tab = 9, Escape = 27, Space = 32, D = 100, RightControl = 305, LeftControl = 306, Mouse0 = 323, Mouse1 = 324
	}

	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly bool[] buttons = new bool[7], buttonsDown = new bool[7], buttonsUp = new bool[7];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int b) { return b >= 0 && b < 7 && buttons[b]; }
		public static bool GetMouseButtonDown(int b) { return b >= 0 && b < 7 && buttonsDown[b]; }
		public static bool GetMouseButtonUp(int b) { return b >= 0 && b < 7 && buttonsUp[b]; }
		public static bool GetKey(KeyCode k) { return k >= KeyCode.Mouse0 ? GetMouseButton(k - KeyCode.Mouse0) : keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return k >= KeyCode.Mouse0 ? GetMouseButtonDown(k - KeyCode.Mouse0) : keysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return k >= KeyCode.Mouse0 ? GetMouseButtonUp(k - KeyCode.Mouse0) : keysUp.Contains(k); }
		/// <summary>
		/// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
	}
}
