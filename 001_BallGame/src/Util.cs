using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DalviLin;

/// <summary>
/// Helpers shared by the engine and the game.
/// </summary>
public static class Util
{
	public static bool logMessages = false;

	public static void logger(string _message)
	{
		if (logMessages)
		{
			Debug.Log(_message);
		}
	}

	/// <summary>
	/// Where sample _i of _n lies, from 0 to 1; a single sample sits in the middle.
	/// </summary>
	public static float getLoopFraction(int _i, int _n)
	{
		return _n <= 1 ? 0.5f : (float)_i / (_n - 1);
	}

	/// <summary>
	/// Measures time in milliseconds.
	/// </summary>
	public class Stopwatch
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

		/// <summary>
		/// The milliseconds since the last reset; with _reset, starts counting again.
		/// </summary>
		public float click(bool _reset)
		{
			float elapsed = (float)watch.Elapsed.TotalMilliseconds;
			if (_reset)
			{
				watch.Restart();
			}
			return elapsed;
		}
	}

	/// <summary>
	/// Turns the object and everything below it on or off.
	/// </summary>
	public static void enableTree(this GameObject _go, bool _enable)
	{
		_go.SetActive(_enable);
		foreach (Transform child in _go.transform)
		{
			enableTree(child.gameObject, _enable);
		}
	}

	/// <summary>
	/// The screen rectangle of a user interface object in pixels: _min its bottom left, _max its top right.
	/// </summary>
	public static void getRange(RectTransform _rt, out Vector2 _min, out Vector2 _max)
	{
		Vector3[] corners = new Vector3[4];
		_rt.GetWorldCorners(corners);
		_min = corners[0];
		_max = corners[2];
	}

	public static XRange2 getRange(RectTransform _rt)
	{
		Vector2 min, max;
		getRange(_rt, out min, out max);
		XRange2 range = new XRange2();
		range.update(min);
		range.update(max);
		return range;
	}

	public static XRange2 getRange(GameObject _go)
	{
		return getRange(_go.GetComponent<RectTransform>());
	}

	/// <summary>
	/// Places a user interface object by pixel offsets from its parent's top left, y growing down.
	/// </summary>
	public static void setGuiAreaTL(RectTransform _rt, Vector2 _topLeft, Vector2 _bottomRight, bool _unused)
	{
		_rt.anchorMin = new Vector2(0f, 1f);
		_rt.anchorMax = new Vector2(0f, 1f);
		_rt.offsetMin = new Vector2(_topLeft.x, -_bottomRight.y);
		_rt.offsetMax = new Vector2(_bottomRight.x, -_topLeft.y);
	}

	// sets the size in pixels, keeping the middle where it is
	public static void setGuiSize(RectTransform _rt, Vector2 _size)
	{
		_rt.sizeDelta = _size;
	}

	public static void setGuiSize(GameObject _go, Vector2 _size)
	{
		setGuiSize(_go.GetComponent<RectTransform>(), _size);
	}

	public static void setGuiText(Button _button, string _text)
	{
		_button.GetComponentInChildren<Text>(true).text = _text;
	}

	public static void addButtonListener(Button _button, UnityAction _action)
	{
		_button.onClick.AddListener(_action);
	}

	/// <summary>
	/// Whether the mouse is over the user interface object.
	/// </summary>
	public static bool isOverGui(GameObject _go)
	{
		return getRange(_go).contains(Input.mousePosition);
	}

	// the last part of a path: the name of the file or folder
	public static string getEndPath(string _path)
	{
		string path = _path.TrimEnd('/', '\\');
		int slash = path.LastIndexOfAny(new char[] { '/', '\\' });
		return path.Substring(slash + 1);
	}

	public static bool hasExtension(string _fileName, string _extension)
	{
		return _fileName.EndsWith(dotted(_extension), System.StringComparison.OrdinalIgnoreCase);
	}

	// the file name with the extension given, in place of any it had
	public static string setExtension(string _fileName, string _extension)
	{
		return hasExtension(_fileName, _extension) ? _fileName : System.IO.Path.ChangeExtension(_fileName, dotted(_extension));
	}

	static string dotted(string _extension)
	{
		return _extension.StartsWith(".") ? _extension : "." + _extension;
	}
}
