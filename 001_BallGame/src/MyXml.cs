/*
 * Reads XML text one character at a time through a state machine of phase objects, and reports
 * tags, attributes and text to a Callback as it reads. decodeXml resets the shared static state,
 * then passes each character to currentPhase.nextChar. Each phase reads the static currentChar and
 * moves on with setPhase, which runs the new phase's start while the character that caused the
 * switch is still current. Open section names are kept on sectionStack so end tags can be matched
 * and sections left open can be reported. All phases share one set of static fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sparse Xml decoder, that works in Unity mono.
/// (some parts of the .NET library's XML, are not supported by mono)
/// Only reading is supported; results are reported through the Callback interface.
/// </summary>

public class MyXml
{
    /// <summary>
    /// Receives events in document order: a section's start, then each of its attributes, then its
    /// text, then its end.
    /// </summary>
    public interface Callback
    {
        void myXmlStartSection(string _name);
        void myXmlEndSection(string _name);
        void myXmlAttribute(string _name, string _value);
        /// <summary>
        /// Gets the raw text read since a section's '&gt;', and only when an end tag follows it
        /// directly; whitespace and line breaks are kept.
        /// </summary>
        void myXmldata(string _value);
    }

    // All the different phases, are pre create and used as singleton references, so the parser works as a sort of FSM.
    private static PhSegStartLeftArrow pSegStartLeftArrow = new PhSegStartLeftArrow();
    private static PhSegStartType pSegStartType = new PhSegStartType();
    private static PhSegStartName pSegStartName = new PhSegStartName();
    private static PhSegEndRightArrow pSegEndRightArrow = new PhSegEndRightArrow();
    private static PhComment pComment = new PhComment();
    private static PhSegEndName pSegEndName = new PhSegEndName();
    private static PhAttNameStart pAttNameStart = new PhAttNameStart();
    private static PhAttNameEnd pAttNameEnd = new PhAttNameEnd();
    private static PhAttValueStart pAttValueStart = new PhAttValueStart();
    private static PhAttValueEnd pAttValueEnd = new PhAttValueEnd();
    private static PhAttEquals pAttEquals = new PhAttEquals();
    private static PhSegData pSegData = new PhSegData();
    private static PhSegDataType pSegDataType = new PhSegDataType();

    /// <summary>
    /// The phase that receives the next character. decodeXml sets it to pSegStartLeftArrow, so
    /// anything before the first '&lt;' is skipped.
    /// </summary>
    private static Ph currentPhase;


    private static Callback callback;

    // current parsed char
    private static char currentChar;

    /// <summary>
    /// Name of the attribute being read. PhAttNameEnd fills it and PhAttValueEnd passes it on
    /// together with the value.
    /// </summary>
    private static string attributeName = string.Empty;
    /// <summary>
    /// Names of the sections that are open and not yet closed; the last entry is the innermost one.
    /// </summary>
    private static List<string> sectionStack;
    /// <summary>
    /// Line of the current character, starting at 1, used in error messages and readable from
    /// callbacks through getXmlLine.
    /// </summary>
    private static int line;

    //==================================================================================
    // PUBLIC API
    //==================================================================================
    public static int getXmlLine()
    {
        return line;
    }
    
    private static void setPhase( Ph phase)
    {
        currentPhase = phase;
        // start runs after the switch, so the new phase can take currentChar, the character that
        // caused the switch, as its own first character.
        currentPhase.start();
    }
    private static void error(string message)
    {
        // Errors are only logged; parsing goes on with the next character.
        Debug.Log("ERROR line(" + line + ")" + message);
    }

    private static bool isWhiteSpace(char c)
    {
        if (c == ' ' || c == '\t' || c == '\n' || c == '\r')
            return true;
        return false;
    }

    public static void decodeXmlFromFile(Callback _callback, string _fileName, bool _unityResource)
    {
        string txt = null;
        if (_unityResource)
        {
            // Resources.Load returns null for a missing asset, so the error below is logged and no
            // callback runs.
            TextAsset obj = (TextAsset)Resources.Load(_fileName);
            if (obj != null)
                txt = obj.text;
        }
        else
        {
            txt = System.IO.File.ReadAllText(_fileName);
        }
        if (txt == null)
        {
            Debug.Log("ERROR: Failed to read (" + _fileName + ")");
            return;
        }
        decodeXml(_callback, txt);
    }
    public static void decodeXmlFromText(Callback _callback, string text)
    {
        decodeXml(_callback, text);
    }
    public static void decodeXml(Callback _callback, string txt)
    {
        // Each call gets a fresh stack and line count, so a previous unbalanced document cannot
        // affect this one.
        sectionStack = new List<string>();
        callback = _callback;
        int len = txt.Length;
        MyXml.currentPhase = pSegStartLeftArrow;
        line = 1;

        for (int i = 0; i < len; i++)
        {
            currentChar = txt[i];
            // The counter moves before the newline is dispatched, so the '\n' itself already
            // counts as the next line.
            if (currentChar == '\n')
                line++;
            currentPhase.nextChar();
        }
        // For example, '<a><b></b>' leaves 'a' on the stack and logs 1 section.
        if (sectionStack.Count > 0)
            error("" + sectionStack.Count + " sections still on stack after reading");
    }

    /// <summary>
    /// Base class for the phases; both hooks do nothing unless a phase overrides them.
    /// </summary>
    private class Ph
    {
        public virtual void nextChar() { }
        public virtual void start() { }
    }

    //==================================================================================
    // Xml parsing phases
    // . attributes are handled direct by call back
    //==================================================================================
    private class PhSegStartLeftArrow : Ph
    {
        public override void nextChar()
        {
            // Text found at this point, such as text after a closing tag, is dropped.
            if (currentChar == '<')
                setPhase(pSegStartType);
        }
    }

    private class PhSegStartType : Ph
    {
        public override void nextChar()
        {
            // The character after '<' sets the tag kind. '<!' and '<?' are skipped like comments,
            // '</' is an end tag, and anything else is the first letter of a start tag's name.
            switch (currentChar)
            {
                case '!':
                case '?':
                    setPhase(pComment);
                    break;
                case '/':
                    setPhase(pSegEndName);
                    break;
                default:
                    setPhase(pSegStartName);
                    break;
            }
        }
    }

    private class PhSegStartName : Ph
    {
        private string name;

        public override void nextChar()
        {
            // Whitespace ends the name. The section is reported and pushed before any of its
            // attributes.
            if (isWhiteSpace(currentChar))
            {
                callback.myXmlStartSection(name);
                sectionStack.Add(name);
                setPhase(pAttNameStart);
            }
            else if (currentChar == '>')
            {  // start section without any attributes (and no end)
                callback.myXmlStartSection(name);
                sectionStack.Add(name);
                setPhase(pSegData);
            }
            else if (currentChar == '/')
            { // end tag "<tag />"
                // '<tag/>' reports its start and end together and never touches the stack;
                // PhSegStartLeftArrow then drops the '>' that follows.
                callback.myXmlStartSection(name);
                callback.myXmlEndSection(name);
                setPhase(pSegStartLeftArrow);
            }
            else
            {
                name = name + currentChar;
            }
        }
        public override void start()
        {
            // Seeds the name with the character that caused the switch, e.g. 'b' in '<b>'.
            name = string.Empty;
            name = name + currentChar;
        }
    }

    private class PhComment : Ph
    {
        public override void nextChar()
        {
            char c = currentChar;
            // Skips every character up to the first '>', which ends both '<!-- x -->' and '<?xml
            // ...?>'.
            if (c != '>')
                return;
            setPhase(pSegStartLeftArrow);
        }
    }

    private class PhSegEndRightArrow : Ph
    {
        public override void nextChar()
        {
            // Reached from a '/' among attributes, as in '<a x="1"/>'. The pending section is the
            // top of the stack, so it is reported and popped without reading a name.
            if (currentChar == '>')
            {
                int pos = sectionStack.Count - 1;
                if (pos < 0)
                {
                    MyXml.error("End of non section");
                    return;
                }
                callback.myXmlEndSection(sectionStack[pos]);
                sectionStack.RemoveAt(pos);
                setPhase(pSegStartLeftArrow);
            }
        }
    }

    private class PhSegEndName : Ph
    {
        private string name;

        public override void start()
        {
            name = string.Empty;
        }
        public override void nextChar()
        {
            if (currentChar == '>')
            {
                // The end event carries the name as written in the tag. If it differs from the
                // stack top, the mismatch is logged and the top is popped anyway.
                callback.myXmlEndSection(name);
                int pos = sectionStack.Count - 1;
                if (pos < 0)
                {
                    MyXml.error("Stack imbalance");
                }
                else
                {
                    string expectedName = sectionStack[pos];
                    if (expectedName != name)
                        MyXml.error("bad end section name. Expected (" + expectedName + ") got (" + name + ")");
                    sectionStack.RemoveAt(pos);
                }
                setPhase(pSegStartLeftArrow);
            }
            else
            {
                name = name + currentChar;
            }
        }
    }

    private class PhSegDataType : Ph
    { 
        public override void nextChar()
        {
            if (currentChar == '/')
            {
                // Reads pSegData.data directly, so the text since this section's '>' is reported
                // just before its end tag, e.g. 'hi' for '<a>hi</a>'.
                callback.myXmldata(pSegData.data);
                setPhase(pSegEndName);
            }
            else if (currentChar == '?' || currentChar == '!')
            {
                setPhase(pComment);
            }
            else
            {
                // Any other character opens a child start tag and becomes the first letter of its
                // name; the text collected so far is not reported.
                setPhase(pSegStartName);
            }
        }
    }

    private class PhSegData : Ph
    {
        public string data;
        public override void nextChar()
        {
            if (currentChar == '<')
            {
                setPhase(pSegDataType);
            }
            else
            {
                // Characters, whitespace included, are appended unchanged; entities such as
                // '&amp;' are not decoded.
                data = data + currentChar;
            }
        }
        public override void start()
        {
            data = string.Empty;
        }
    }

    private class PhAttNameStart : Ph
    {
        public override void nextChar()
        {
            // '>' ends the attribute list and text follows, '/' marks a self-closing tag, and
            // whitespace between attributes is skipped. Any other character starts an attribute
            // name.
            if (currentChar == '>')
                setPhase(pSegData);
            else if (currentChar == '/')
                setPhase(pSegEndRightArrow);
            else if (!isWhiteSpace(currentChar))
                setPhase(pAttNameEnd);
        }
    }
    private class PhAttNameEnd : Ph
    {
        public override void start()
        {
            attributeName = string.Empty;
            // The first letter of the name is the character that ended PhAttNameStart.
            attributeName = attributeName + currentChar;
        }
        public override void nextChar()
        {
            // A space before '=' is allowed, and PhAttEquals then waits for the '='.
            if (isWhiteSpace(currentChar))
                setPhase(pAttEquals);
            else if (currentChar == '=')
                setPhase(pAttValueStart);
            else
                attributeName = attributeName + currentChar;  // still part of attribute name
        }
    }
    private class PhAttEquals : Ph
    {
        public override void start() { }
        public override void nextChar()
        {
            // Any other characters between the name and the '=' are ignored.
            if (currentChar == '=')
                setPhase(pAttValueStart);
        }
    }
    private class PhAttValueStart : Ph
    {
        private static int calls;
        private const int badCalls = -1;
        public override void start()
        {
            calls++;
            if (calls == badCalls)
                Debug.Log("WHoops");
        }
        public override void nextChar()
        {
            // Characters before the opening quote are skipped; either quote kind opens the value.
            if (currentChar == '"' || currentChar == '\'')
                setPhase(pAttValueEnd);
        }
    }
    private class PhAttValueEnd : Ph
    {
        private string value;
        public override void start()
        {
            value = string.Empty;
        }
        public override void nextChar()
        {
            if (currentChar == '"' || currentChar == '\'')
            {
                // Each attribute is reported as soon as its value closes, after myXmlStartSection
                // for its section. Either quote kind closes the value.
                callback.myXmlAttribute(attributeName, value);
                setPhase(pAttNameStart);
            }
            else
            {
                value = value + currentChar;
            }
        }
    }
}
