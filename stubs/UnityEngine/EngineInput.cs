// Host side of the engine stand-in (not Unity's API): the player's mouse, keys and axes, and the pointer-over-UI flag.
// Down/Up edges last for the one frame after the change; axes named "Mouse ..." are per-frame deltas and clear after it.
// Each frame, the object whose collider is under the mouse (Camera.main) gets Unity's OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton.
using System;

namespace UnityEngine
{
	public static partial class Engine
	{
		static GameObject mouseHover, mousePress;

		/// <summary>True while the host's pointer is over a uGUI element (EventSystem.IsPointerOverGameObject).</summary>
		public static bool PointerOverUI { get; set; }

		public static void SetMousePosition(Vector3 p) { HookInput(); Input.mouse = p; }
		public static void SetMouseButton(int b, bool down)
		{
			HookInput();
			if (Input.buttons[b] == down) return;
			Input.buttons[b] = down;
			(down ? Input.buttonsDown : Input.buttonsUp)[b] = true;
		}
		public static void SetKey(KeyCode k, bool down)
		{
			if (k >= KeyCode.Mouse0) { SetMouseButton(k - KeyCode.Mouse0, down); return; }
			HookInput();
			if (Input.keys.Contains(k) == down) return;
			if (down) Input.keys.Add(k); else Input.keys.Remove(k);
			(down ? Input.keysDown : Input.keysUp).Add(k);
		}
		public static void SetAxis(string name, float v) { HookInput(); Input.axes[name] = v; }

		internal static void HookInput()
		{
			FrameStarted -= MouseEvents; FrameStarted += MouseEvents;
			FrameEnded -= ClearInputEdges; FrameEnded += ClearInputEdges;
			ResetHooks -= ResetInput; ResetHooks += ResetInput;
		}

		static void ClearInputEdges()
		{
			Array.Clear(Input.buttonsDown, 0, 7); Array.Clear(Input.buttonsUp, 0, 7);
			Input.keysDown.Clear(); Input.keysUp.Clear();
			foreach (string a in new System.Collections.Generic.List<string>(Input.axes.Keys)) if (a.StartsWith("Mouse ")) Input.axes.Remove(a);
		}

		static void ResetInput()
		{
			ClearInputEdges(); Array.Clear(Input.buttons, 0, 7); Input.keys.Clear(); Input.axes.Clear();
			Input.mouse = Vector3.zero; PointerOverUI = false; mouseHover = mousePress = null;
		}

		static void MouseEvents()
		{
			Camera cam = Camera.main;
			GameObject hit = null;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(Input.mouse);
				RaycastHit h;
				if (Physics.Raycast(ray, out h)) hit = h.collider.gameObject;
				else { RaycastHit2D h2 = Physics2D.GetRayIntersection(ray); if (h2) hit = h2.collider.gameObject; }
			}
			if (mouseHover != hit)
			{
				if (mouseHover != null) mouseHover.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				mouseHover = hit;
				if (hit != null) hit.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
			}
			if (hit != null) hit.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			if (Input.buttonsDown[0] && hit != null) { mousePress = hit; hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver); }
			if (mousePress == null) return;
			if (Input.buttons[0]) mousePress.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			else if (Input.buttonsUp[0])
			{
				GameObject p = mousePress; mousePress = null;
				p.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				if (p == hit) p.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
