// Stand-in for Unity's Input and KeyCode: reads the state that the host sets through Engine.SetMousePosition/SetMouseButton/SetKey/SetAxis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly bool[] buttons = new bool[7], buttonsDown = new bool[7], buttonsUp = new bool[7];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool mousePresent { get { return true; } }
		public static bool GetMouseButton(int b) { return b >= 0 && b < 7 && buttons[b]; }
		public static bool GetMouseButtonDown(int b) { return b >= 0 && b < 7 && buttonsDown[b]; }
		public static bool GetMouseButtonUp(int b) { return b >= 0 && b < 7 && buttonsUp[b]; }
		public static bool GetKey(KeyCode k) { return k >= KeyCode.Mouse0 ? GetMouseButton(k - KeyCode.Mouse0) : keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return k >= KeyCode.Mouse0 ? GetMouseButtonDown(k - KeyCode.Mouse0) : keysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return k >= KeyCode.Mouse0 ? GetMouseButtonUp(k - KeyCode.Mouse0) : keysUp.Contains(k); }
		public static bool GetKey(string name) { return GetKey(ToKeyCode(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(ToKeyCode(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(ToKeyCode(name)); }
		public static bool anyKey { get { return keys.Count > 0 || Array.IndexOf(buttons, true) >= 0; } }
		public static bool anyKeyDown { get { return keysDown.Count > 0 || Array.IndexOf(buttonsDown, true) >= 0; } }
		public static int touchCount { get { return 0; } }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { float v = GetAxis(name); return v > 0 ? 1 : v < 0 ? -1 : 0; }
		public static void ResetInputAxes() { axes.Clear(); }

		// Unity key names: "a", "1", "space", "left ctrl", "[1]", "up", "f1"...
		internal static KeyCode ToKeyCode(string name)
		{
			string n = (name ?? "").Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			switch (n)
			{
				case "enter": return KeyCode.Return;
				case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
				case "left ctrl": return KeyCode.LeftControl; case "right ctrl": return KeyCode.RightControl;
				case "left cmd": return KeyCode.LeftCommand; case "right cmd": return KeyCode.RightCommand;
				case "page up": return KeyCode.PageUp; case "page down": return KeyCode.PageDown;
				case "caps lock": return KeyCode.CapsLock;
			}
			KeyCode k;
			if (Enum.TryParse(n.Replace(" ", ""), true, out k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
