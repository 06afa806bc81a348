using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The texts shown to the player, by key, in the language last loaded. The texts of a language are
/// the resource language/[language]/words, a list of TranslationEntry.
/// </summary>
public class Words
{
	static Dictionary<string, string> texts = new Dictionary<string, string>();

	public Words(string _language)
	{
		texts.Clear();
		TextAsset asset = Resources.Load("language/" + _language + "/words") as TextAsset;
		if (asset == null)
		{
			Debug.Log("ERROR: no words for (" + _language + ")");
			return;
		}
		var serializer = new XmlSerializer(typeof(List<TranslationEntry>));
		foreach (TranslationEntry entry in (List<TranslationEntry>)serializer.Deserialize(new StringReader(asset.text)))
		{
			texts[entry.key] = entry.value;
		}
	}

	/// <summary>
	/// The text of a key, or the key itself when it has none.
	/// </summary>
	public static string get(string _key)
	{
		string text;
		if (_key != null && texts.TryGetValue(_key, out text))
		{
			return text;
		}
		return _key;
	}

	/// <summary>
	/// Turns a written \n into a line break.
	/// </summary>
	public static string replaceControlChars(string _text)
	{
		return _text.Replace("\\n", "\n");
	}
}
