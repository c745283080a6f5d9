// Stand-in for Unity's Camera and Screen: no rendering; the camera's transform, size and viewport rect give the
// world/screen/viewport conversions (orthographic, or perspective by fieldOfView). Screen size is set by the host.
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// A camera here starts orthographic; a new Unity camera starts in perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0);
		public RenderTexture targetTexture;

		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType<Camera>().Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
		}
		public static Camera main
		{
			// If no active camera is tagged MainCamera, this stub falls back to the first active
			// camera; Unity returns null.
			get { Camera[] all = allCameras; return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault(); }
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = targetTexture != null ? new Rect(0, 0, targetTexture.width, targetTexture.height) : new Rect(0, 0, Screen.width, Screen.height);
				return new Rect(r.width * rect.x, r.height * rect.y, r.width * rect.width, r.height * rect.height);
			}
		}
		public float aspect { get { return pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f; } }

		// half extents of the view at a distance z in front of the camera
		Vector2 Half(float z)
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z;
			return new Vector2(h * aspect, h);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = Half(v.z);
			Vector3 local = new Vector3((v.x * 2 - 1) * half.x, (v.y * 2 - 1) * half.y, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = Half(local.z);
			if (half.x == 0 || half.y == 0) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / half.x / 2 + 0.5f, local.y / half.y / 2 + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return orthographic ? new Ray(a, transform.rotation * Vector3.forward) : new Ray(transform.position, a - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

		/// <summary>No renderer here: the target is cleared to black (the skybox's place).</summary>
		public void Render()
		{
			if (targetTexture != null) targetTexture.Fill(Color.black);
		}
	}
}
