/*
 * Holds one translation key and its text; XmlSerializer writes both as attributes.
 */
using System.Reflection;
using System.Xml.Serialization;

[Obfuscation(Exclude = true)]
public class TranslationEntry 
{
    [XmlAttribute]
    public string key;
    [XmlAttribute]
    public string value;

    public TranslationEntry(string _key, string _value)
    {
        key = _key;
        value = _value;
    }
    /// <summary>
    /// XmlSerializer needs a public constructor without parameters; '?' marks fields that were
    /// never set.
    /// </summary>
    public TranslationEntry()
    {
        key = "?";
        value = "?";
    }
}
