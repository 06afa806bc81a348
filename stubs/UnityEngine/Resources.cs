// Stands in for Unity's UnityEngine.Resources: reads the game's Resources folder, copied next to the
// program, by a path without its extension: a text file as a TextAsset, a picture as a blank Texture
// of the picture's size.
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
		static readonly string[] textExtensions = { ".txt", ".xml" };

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
			string picture = Path.Combine(root, path + ".png");
			if (File.Exists(picture))
			{
				// the width and height stand in the PNG header, big-endian, from byte 16
				byte[] header = new byte[24];
				using (var file = File.OpenRead(picture)) file.ReadExactly(header, 0, 24);
				return new Texture { name = Path.GetFileName(path), width = bigEndian(header, 16), height = bigEndian(header, 20) };
			}
			return null;
		}

		static int bigEndian(byte[] bytes, int at)
		{
			return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
	}
}
