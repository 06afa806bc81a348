// Stands in for Unity's UnityEngine.Resources: reads the game's Resources folder, copied next to the
// program, by a path without its extension.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".bytes" };

		public static Object Load(string path)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string extension in textExtensions)
			{
				string file = Path.Combine(root, path + extension);
				if (File.Exists(file))
				{
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
				}
			}
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
	}
}
