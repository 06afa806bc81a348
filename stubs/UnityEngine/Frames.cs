// Stands in for the Unity player's loop: the host (the example, or a test) builds the scene
// between beginLoad and endLoad, sets the input, and runs frames. Each frame the event system
// presses buttons and drags sliders and scroll bars under the mouse, then the scripts run.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Frames
	{
		static Selectable pressed;
		static float fixedTime;

		// objects made from here to endLoad wake together, once all their fields are set
		public static void beginLoad()
		{
			Scene.loading = true;
		}

		public static void endLoad()
		{
			Scene.endLoad();
		}

		// destroys every object of the scene, and lets go of the input
		public static void unload()
		{
			foreach (var root in Scene.roots.ToArray()) Scene.destroy(root);
			Scene.behaviours.Clear();
			Input.reset();
			pressed = null;
		}

		public static GameObject[] roots()
		{
			return Scene.roots.ToArray();
		}

		public static void step()
		{
			pointer();
			fixedTime += Time.deltaTime;
			int fixedSteps = 0;
			while (fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				fixedSteps++;
			}
			Scene.runFrame(fixedSteps);
			Input.endFrame();
		}

		static void pointer()
		{
			Vector2 mouse = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) pressed = topmost(mouse);
			if (pressed == null || !isLive(pressed)) return;
			if (Input.GetMouseButton(0)) drag(pressed, mouse);
			if (Input.GetMouseButtonUp(0))
			{
				var button = pressed as Button;
				pressed = null;
				if (button != null && screenRect(button).Contains(mouse)) button.onClick.Invoke();
			}
		}

		static bool isLive(Selectable s)
		{
			return s != null && s.enabled && s.interactable && s.gameObject.activeInHierarchy;
		}

		static Rect screenRect(Component c)
		{
			var corners = new Vector3[4];
			var rt = c.transform as RectTransform;
			if (rt == null) return new Rect();
			rt.GetWorldCorners(corners);
			return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
		}

		// the last drawn, so the uppermost, control under the point
		static Selectable topmost(Vector2 point)
		{
			Selectable found = null;
			foreach (var root in Scene.roots.ToArray())
			{
				foreach (var s in root.GetComponentsInChildren<Selectable>(false))
				{
					if (isLive(s) && screenRect(s).Contains(point)) found = s;
				}
			}
			return found;
		}

		static void drag(Selectable s, Vector2 point)
		{
			Rect r = screenRect(s);
			float across = r.width == 0f ? 0f : (point.x - r.x) / r.width;
			float up = r.height == 0f ? 0f : (point.y - r.y) / r.height;
			var slider = s as Slider;
			if (slider != null) slider.value = slider.minValue + Mathf.Clamp01(across) * (slider.maxValue - slider.minValue);
			var bar = s as Scrollbar;
			if (bar == null) return;
			switch (bar.direction)
			{
				case Scrollbar.Direction.LeftToRight: bar.value = across; break;
				case Scrollbar.Direction.RightToLeft: bar.value = 1f - across; break;
				case Scrollbar.Direction.BottomToTop: bar.value = up; break;
				default: bar.value = 1f - up; break;
			}
		}
	}
}
