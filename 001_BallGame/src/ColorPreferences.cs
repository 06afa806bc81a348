using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The colours of the controls, by name. They start from the defaults, and the colours saved in
/// the file colors.xml of the game's folder are read over them.
/// </summary>
public class ColorPreferences
{
	public class ColorOpt
	{
		public string name;
		public Color color;
	}

	public static Dictionary<string, ColorOpt> dic;
	/// <summary>
	/// Goes up at every change, so that a control can tell when to redraw.
	/// </summary>
	public static int version;

	static ColorPreferences()
	{
		load();
	}

	/// <summary>
	/// Puts every colour back to its default.
	/// </summary>
	public ColorPreferences()
	{
		dic = new Dictionary<string, ColorOpt>();
		add("listBack", new Color(0.1f, 0.15f, 0.25f));
		add("listText", new Color(0.9f, 0.9f, 0.9f));
		add("listSelected", new Color(1f, 0.8f, 0.2f));
		add("listFolder", new Color(0.5f, 0.8f, 1f));
		add("docBack", new Color(0.95f, 0.93f, 0.85f));
		add("icon", new Color(0.7f, 0.7f, 0.7f));
		version++;
	}

	static void add(string _name, Color _color)
	{
		ColorOpt opt = new ColorOpt();
		opt.name = _name;
		opt.color = _color;
		dic[_name] = opt;
	}

	static string getFileName()
	{
		return Application.persistentDataPath + "/colors.xml";
	}

	// the colour of a name; white for a name that has none
	public static Color get(string _name)
	{
		ColorOpt opt;
		return _name != null && dic.TryGetValue(_name, out opt) ? opt.color : Color.white;
	}

	public static ColorOpt[] getPrefList()
	{
		return new List<ColorOpt>(dic.Values).ToArray();
	}

	public static void save()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(ColorOpt[]));
		using (TextWriter writer = new StreamWriter(getFileName()))
		{
			serializer.Serialize(writer, getPrefList());
		}
	}

	/// <summary>
	/// The defaults, with the saved colours over them.
	/// </summary>
	public static void load()
	{
		new ColorPreferences();
		if (!File.Exists(getFileName()))
		{
			return;
		}
		XmlSerializer serializer = new XmlSerializer(typeof(ColorOpt[]));
		using (TextReader reader = new StreamReader(getFileName()))
		{
			foreach (ColorOpt opt in (ColorOpt[])serializer.Deserialize(reader))
			{
				if (dic.ContainsKey(opt.name))
				{
					dic[opt.name].color = opt.color;
				}
			}
		}
	}
}
