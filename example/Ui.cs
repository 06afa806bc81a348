using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Makes the objects of a scene as the Unity editor would: plain objects, and user interface
	/// objects placed by pixel rectangles inside their parents.
	/// </summary>
	static class Ui
	{
		internal static GameObject obj(string _name, Transform _parent)
		{
			var go = new GameObject(_name);
			if (_parent != null) go.transform.SetParent(_parent, false);
			return go;
		}

		internal static T add<T>(string _name, Transform _parent) where T : Component
		{
			return obj(_name, _parent).AddComponent<T>();
		}

		// a user interface object over the rectangle x0,y0 - x1,y1 of its parent, from its bottom left
		internal static RectTransform rect(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1)
		{
			var rt = obj(_name, _parent).AddComponent<RectTransform>();
			rt.anchorMin = rt.anchorMax = Vector2.zero;
			rt.offsetMin = new Vector2(_x0, _y0);
			rt.offsetMax = new Vector2(_x1, _y1);
			return rt;
		}

		// a user interface object over the whole of its parent
		internal static RectTransform fill(string _name, Transform _parent)
		{
			var rt = obj(_name, _parent).AddComponent<RectTransform>();
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.offsetMin = rt.offsetMax = Vector2.zero;
			return rt;
		}

		// a row of a vertical layout, _height pixels high
		internal static RectTransform row(string _name, Transform _parent, float _height)
		{
			var rt = obj(_name, _parent).AddComponent<RectTransform>();
			rt.sizeDelta = new Vector2(100f, _height);
			return rt;
		}

		internal static Text text(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1, string _text = "")
		{
			var t = rect(_name, _parent, _x0, _y0, _x1, _y1).gameObject.AddComponent<Text>();
			t.text = _text;
			return t;
		}

		// a title, drawn at the title size
		internal static Text heading(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1)
		{
			var t = text(_name, _parent, _x0, _y0, _x1, _y1);
			t.gameObject.AddComponent<UiStuff.UiTextSizer>().size = UiStuff.UiTextSizer.Size.title;
			return t;
		}

		internal static Text label(Transform _parent, string _text)
		{
			var t = fill("Text", _parent).gameObject.AddComponent<Text>();
			t.text = _text;
			return t;
		}

		internal static Button button(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1, string _text, UnityAction _onClick = null)
		{
			var rt = rect(_name, _parent, _x0, _y0, _x1, _y1);
			rt.gameObject.AddComponent<Image>();
			var b = rt.gameObject.AddComponent<Button>();
			label(rt, _text);
			if (_onClick != null) b.onClick.AddListener(_onClick);
			return b;
		}

		internal static Slider slider(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1)
		{
			var s = rect(_name, _parent, _x0, _y0, _x1, _y1).gameObject.AddComponent<Slider>();
			s.handleRect = rect("Handle", s.transform, 0f, 0f, 20f, _y1 - _y0);
			return s;
		}

		internal static InputField input(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1)
		{
			var rt = rect(_name, _parent, _x0, _y0, _x1, _y1);
			rt.gameObject.AddComponent<Image>();
			return rt.gameObject.AddComponent<InputField>();
		}

		internal static Image image(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1)
		{
			var i = rect(_name, _parent, _x0, _y0, _x1, _y1).gameObject.AddComponent<Image>();
			i.sprite = sprite(_name);
			return i;
		}

		// a list of lines, each a copy of its text template
		internal static T list<T>(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1) where T : UiStuff.UiListText
		{
			var rt = rect(_name, _parent, _x0, _y0, _x1, _y1);
			rt.gameObject.AddComponent<Image>();
			var l = rt.gameObject.AddComponent<T>();
			l.textPrefab = text("line", rt, 0f, 0f, 100f, 30f);
			l.textPrefab.gameObject.AddComponent<UiStuff.UiTextSizer>().size = UiStuff.UiTextSizer.Size.list;
			return l;
		}

		// a blank picture, standing for the art
		internal static Sprite sprite(string _name)
		{
			return new Sprite { name = _name };
		}

		internal static Material material(Color _color)
		{
			return new Material { color = _color };
		}

		// a blank mesh with the bounds of a box of half size _half round its origin
		internal static Mesh box(float _half)
		{
			var mesh = new Mesh();
			mesh.vertices = new[] { new Vector3(-_half, -_half, -_half), new Vector3(_half, _half, _half) };
			return mesh;
		}

		internal static GameObject model(string _name, Transform _parent, Mesh _mesh, Color _color)
		{
			var go = obj(_name, _parent);
			go.AddComponent<MeshFilter>().sharedMesh = _mesh;
			go.AddComponent<MeshRenderer>().sharedMaterial = material(_color);
			return go;
		}
	}
}
