// Stands in for Unity's Input, Time, Screen, Application, QualitySettings, ScreenCapture and
// LayerMask: plain state that the host (the example, or a test) sets each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space = 32,
		A = 97,
		B = 98,
		F = 102,
		L = 108,
		S = 115,
		Escape = 27,
	}

	public static class Input
	{
		static bool mouseNow, mouseBefore;
		static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
		static float scrollWheel;

		public static Vector3 mousePosition = Vector3.zero;

		public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseBefore; }
		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }

		public static bool anyKeyDown
		{
			get
			{
				foreach (var k in keysNow) if (!keysBefore.Contains(k)) return true;
				return GetMouseButtonDown(0);
			}
		}

		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? scrollWheel : 0f;
		}

		// the host's part: the state of the mouse and keys for the coming frame
		public static void setMouse(Vector2 position, bool pressed)
		{
			mousePosition = position;
			mouseNow = pressed;
		}

		public static void setKey(KeyCode key, bool pressed)
		{
			if (pressed) keysNow.Add(key); else keysNow.Remove(key);
		}

		public static void setScrollWheel(float amount)
		{
			scrollWheel = amount;
		}

		internal static void reset()
		{
			mousePosition = Vector3.zero;
			mouseNow = mouseBefore = false;
			keysNow.Clear();
			keysBefore.Clear();
			scrollWheel = 0f;
		}

		// after a frame the current state becomes the previous one, so that Down and Up last a frame
		internal static void endFrame()
		{
			mouseBefore = mouseNow;
			keysBefore = new HashSet<KeyCode>(keysNow);
			scrollWheel = 0f;
		}
	}

	public static class Time
	{
		public static float deltaTime = 1f / 30f;
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 96f;
	}

	public static class Application
	{
		/// <summary>
		/// The folder the game keeps its files in; the host sets it.
		/// </summary>
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "BallGame");
	}

	public static class QualitySettings
	{
		public static string[] names = { "Low", "Medium", "High" };
		// there is no picture whose quality could change
		public static void SetQualityLevel(int index)
		{
		}
	}

	public static class ScreenCapture
	{
		// there is no picture to capture without a renderer
		public static void CaptureScreenshot(string filename)
		{
		}
	}

	public struct LayerMask
	{
		static List<string> layers = new List<string> { "Default" };

		public static int NameToLayer(string layerName)
		{
			if (!layers.Contains(layerName)) layers.Add(layerName);
			return layers.IndexOf(layerName);
		}
	}
}
