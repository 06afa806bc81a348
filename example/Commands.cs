using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Runs the typed commands: wait N, click WHAT, type WHAT TEXT, key KEY [N], drag WHAT DX DY,
	/// wheel WHAT N and show. WHAT is an active object's name or a text shown on screen; WHAT/NAME is
	/// the object NAME inside it (for a text, inside the text's parent). A click, a key, a drag or a
	/// wheel is followed by a few frames, so that the game has answered before the next command.
	/// </summary>
	class Commands
	{
		const int settleFrames = 3;
		readonly TextWriter output;
		Vector2 mouse;

		internal Commands(TextWriter _output)
		{
			output = _output;
		}

		internal void run(string _line)
		{
			string line = _line.Trim();
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash).Trim();
			if (line.Length == 0) return;
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			try
			{
				switch (words[0])
				{
					case "wait": frames(int.Parse(rest)); break;
					case "click": click(rest); break;
					case "type": type(rest); break;
					case "key": key(rest); break;
					case "drag": drag(rest); break;
					case "wheel": wheel(rest); break;
					case "show": show(); break;
					default: throw new ArgumentException("unknown command");
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				output.WriteLine("error: " + line + ": " + e.Message);
			}
		}

		void frames(int _count)
		{
			for (int i = 0; i < _count; i++)
			{
				Input.setMouse(mouse, Input.GetMouseButton(0));
				Frames.step();
			}
		}

		void press(bool _down)
		{
			Input.setMouse(mouse, _down);
			Frames.step();
		}

		void click(string _what)
		{
			mouse = find(_what);
			press(true);
			press(false);
			frames(settleFrames);
		}

		void type(string _rest)
		{
			string[] parts = _rest.Split(new[] { ' ' }, 2);
			var field = findObject(parts[0]).GetComponent<InputField>();
			if (field == null) throw new ArgumentException("not an input field");
			field.text = parts.Length > 1 ? parts[1] : string.Empty;
			field.onEndEdit.Invoke(field.text);
		}

		void key(string _rest)
		{
			string[] parts = _rest.Split(' ');
			var code = (KeyCode)Enum.Parse(typeof(KeyCode), parts[0]);
			int count = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			Input.setKey(code, true);
			frames(count);
			Input.setKey(code, false);
			frames(settleFrames);
		}

		void drag(string _rest)
		{
			string[] parts = _rest.Split(' ');
			if (parts.Length != 3) throw new ArgumentException("drag WHAT DX DY");
			Vector2 start = find(parts[0]);
			var move = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
			mouse = start;
			press(true);
			for (int i = 1; i <= 10; i++)
			{
				mouse = start + move * (i / 10f);
				press(true);
			}
			press(false);
			frames(settleFrames);
		}

		// the wheel turned by N over WHAT for one frame
		void wheel(string _rest)
		{
			string[] parts = _rest.Split(' ');
			if (parts.Length != 2) throw new ArgumentException("wheel WHAT N");
			mouse = find(parts[0]);
			Input.setScrollWheel(float.Parse(parts[1], CultureInfo.InvariantCulture));
			frames(1);
			frames(settleFrames);
		}

		// each active text, text mesh that a camera shows, input field and slider, as "path: text"
		void show()
		{
			foreach (var root in Frames.roots())
			{
				show(root, root.name);
			}
		}

		void show(GameObject _go, string _path)
		{
			if (!_go.activeInHierarchy) return;
			string text = null;
			if (_go.GetComponent<Text>() != null) text = _go.GetComponent<Text>().text;
			else if (_go.GetComponent<TextMesh>() != null && seen(_go.transform.position, out _)) text = _go.GetComponent<TextMesh>().text;
			else if (_go.GetComponent<InputField>() != null) text = _go.GetComponent<InputField>().text;
			else if (_go.GetComponent<Slider>() != null) text = _go.GetComponent<Slider>().value.ToString("0.00", CultureInfo.InvariantCulture);
			if (!string.IsNullOrEmpty(text)) output.WriteLine(_path + ": " + text.Replace("\n", " | "));
			foreach (Transform child in _go.transform)
			{
				show(child.gameObject, _path + "/" + child.gameObject.name);
			}
		}

		// the screen point at the middle of what WHAT names
		Vector2 find(string _what)
		{
			var go = findObject(_what);
			var rt = go.transform as RectTransform;
			if (rt != null)
			{
				return Util.getRange(rt).getMiddle();
			}
			var renderer = go.GetComponent<Renderer>();
			Vector3 middle = renderer != null ? renderer.bounds.center : go.transform.position;
			if (seen(middle, out Vector3 p)) return p;
			throw new ArgumentException("nothing shows " + _what);
		}

		// whether a camera shows the point, and where on the screen
		static bool seen(Vector3 _point, out Vector3 _screen)
		{
			foreach (var camera in all<Camera>())
			{
				if (!camera.enabled) continue;
				_screen = camera.WorldToScreenPoint(_point);
				if (_screen.z > 0f && camera.pixelRect.Contains(_screen)) return true;
			}
			_screen = Vector3.zero;
			return false;
		}

		internal static GameObject findObject(string _what)
		{
			int slash = _what.IndexOf('/');
			string first = slash < 0 ? _what : _what.Substring(0, slash);
			GameObject go = null;
			foreach (var t in all<Transform>())
			{
				if (t.gameObject.name == first) { go = t.gameObject; break; }
			}
			Component shown = null;
			var texts = new List<(Component, string)>();
			foreach (var t in all<Text>()) texts.Add((t, t.text));
			foreach (var t in all<TextMesh>()) texts.Add((t, t.text));
			if (go == null)
			{
				foreach (var t in texts)
				{
					if (t.Item2.Trim() == first) { shown = t.Item1; break; }
				}
			}
			if (go == null && shown == null)
			{
				foreach (var t in texts)
				{
					if (t.Item2.IndexOf(first, StringComparison.OrdinalIgnoreCase) >= 0) { shown = t.Item1; break; }
				}
			}
			if (shown != null) go = slash < 0 ? shown.gameObject : shown.transform.parent.gameObject;
			if (go == null) throw new ArgumentException("nothing is named or shows " + first);
			if (slash < 0) return go;
			string name = _what.Substring(slash + 1);
			foreach (var t in go.GetComponentsInChildren<Transform>(false))
			{
				if (t.gameObject.name == name) return t.gameObject;
			}
			throw new ArgumentException("nothing named " + name + " in " + first);
		}

		static List<T> all<T>()
		{
			var list = new List<T>();
			foreach (var root in Frames.roots())
			{
				list.AddRange(root.GetComponentsInChildren<T>(false));
			}
			return list;
		}
	}
}
