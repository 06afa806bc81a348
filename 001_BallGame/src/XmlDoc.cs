/*
 * Builds a tree of document items from XML by receiving parse events from MyXml through its
 * Callback methods. Each opening tag creates an Item subclass chosen by tag name, hands it to the
 * item on top of itemStack through xmlAddChild, and then pushes it. Attributes and text go to
 * whatever is on top, and a closing tag pops. Each Item subclass decides which children,
 * attributes and text it keeps, and anything it does not handle is dropped without notice. A
 * static depth value set by a depth element is stamped onto every index element created after it.
 */
using UnityEngine;

public class XmlDoc : MyXml.Callback
{
    /// <summary>
    /// Root of the tree. It keeps one title bar, one body and one border, with a later child of the
    /// same kind replacing the earlier one, and drops any other child.
    /// </summary>
    public class Document : Item
    {
        public TitleBar titleBar;
        public Body body;
        public Border border;

        internal override void xmlAddChild(object o)
        {
            if (o is TitleBar)
            {
                titleBar = o as TitleBar;
            }
            else if (o is Body)
            {
                body = o as Body;
            }
            else if (o is Border)
            {
                border = o as Border;
            }
        }
    }

    //   -------------------------------------------------
    // Generic class
    public class Item
    {
        /// <summary>
        /// Name and value of one attribute as read, kept in arrival order in attribs.
        /// </summary>
        public struct Attrib
        {
            public string name;
            public string value;

            public Attrib(string _name, string _value)
            {
                name = _name;
                value = _value;
            }
        }

        /// <summary>
        /// Filled by the base xmlAddAttribute. Subclasses that override it without calling base
        /// leave this list empty, so tryGetAttrib finds nothing on them.
        /// </summary>
        public System.Collections.Generic.List<Attrib> attribs = new System.Collections.Generic.List<Attrib>();

        //   ------------------------------------
        internal virtual void xmlAddChild(object o)
        {
        }

        /// <summary>
        /// Like xmlAddChild above, the default ignores its input, so items that do not override
        /// these handlers drop the children and text the parser sends.
        /// </summary>
        internal virtual void xmlAddData(string _data)
        {
        }

        internal virtual void xmlAddAttribute(string _name, string _value)
        {
            Attrib a;
            a.name = _name;
            a.value = _value;
            attribs.Add(a);
        }

        //   ------------------------------------
        internal bool tryGetAttribFloat(out float _fValue, string _name)
        {
            // A missing attribute gives false and 0. A present one that does not parse also gives
            // false, with float.TryParse setting the value to 0.
            string s;
            if (!tryGetAttrib(out s, _name))
            {
                _fValue = 0f;
                return false;
            }
            return float.TryParse(s, out _fValue);
        }

        //   ------------------------------------
        internal bool tryGetAttribInt(out int _iValue, string _name)
        {
            string s;
            if (!tryGetAttrib(out s, _name))
            {
                _iValue = 0;
                return false;
            }
            return int.TryParse(s, out _iValue);
        }

        //   ------------------------------------
        internal bool tryGetAttrib(out string _value, string _name)
        {
            // Returns the first attribute whose name matches, compared case-sensitively, so later
            // duplicates are never seen.
            foreach (Attrib a in attribs)
            {
                if (a.name == _name)
                {
                    _value = a.value;
                    return true;
                }
            }
            _value = null;
            return false;
        }
    }

    /// <summary>
    /// Used by Break. left is the default value, so a Break without a valid align attribute is
    /// left-aligned.
    /// </summary>
    public enum Align
    {
        left,
        right,
        center,
    };

    //   -------------------------------------------------
    // Specific Classes
    public class Contents : Item
    {
        /// <summary>
        /// The parser never fills this list: Contents does not override xmlAddChild, so child
        /// elements read from XML are discarded and entries holds only what code adds.
        /// </summary>
        public System.Collections.Generic.List<ContentsEntry> entries = new System.Collections.Generic.List<ContentsEntry>();
        public Contents()
        {
        }
    };

    /// <summary>
    /// ContentsEntry overrides no handler, so the parser sets neither field.
    /// </summary>
    public class ContentsEntry : Item
    {
        public int indent;
        public Body body;
    }

    public class Index : Item
    {
        public string text;
        public int depth;

        /// <summary>
        /// Created from XML this way, the index takes the depth last set by a depth element, or 0
        /// since the last load. The string constructor leaves depth at 0.
        /// </summary>
        public Index()
        {
            depth = XmlDoc.depth;
        }

        public Index(string _text)
        {
            text = _text;
        }

        internal override void xmlAddData(string _data)
        {
            text = _data;
        }
    };

    public class Depth : Item
    {
        public int value;

        public Depth()
        {
        }

        public Depth(int _value)
        {
            value = _value;
        }

        /// <summary>
        /// Text that is not an integer counts as 0. The value is stored in the static XmlDoc.depth
        /// so that later index elements pick it up, and that value is shared by every XmlDoc
        /// instance.
        /// </summary>
        internal override void xmlAddData(string _data)
        {
            if (!int.TryParse(_data, out value))
            {
                value = 0;
            }
            XmlDoc.depth = value;
        }
    }

    public class Border : Item
    {
        public float left;
        public float right;
        public float top;
        public float bottom;

        public Border()
        {
        }

        public Border(float _border)
        {
            left = right = top = bottom = _border;
        }

        /// <summary>
        /// Each side parses on its own, and text that is not a number sets that side to 0; "border"
        /// sets all four sides. Attributes apply in order, so border="2" followed by left="1"
        /// leaves left at 1 and the other sides at 2.
        /// </summary>
        internal override void xmlAddAttribute(string _name, string _value)
        {
            base.xmlAddAttribute(_name, _value);
            if (_name == "left")
            {
                if (!float.TryParse(_value, out left))
                    left = 0f;
            }
            else if (_name == "right")
            {
                if (!float.TryParse(_value, out right))
                    right = 0f;
            }
            else if (_name == "top")
            {
                if (!float.TryParse(_value, out top))
                    top = 0f;
            }
            else if (_name == "bottom")
            {
                if (!float.TryParse(_value, out bottom))
                    bottom = 0f;
            }
            else if (_name == "border")
            {
                float f;
                if (!float.TryParse(_value, out f))
                    f = 0f;
                left = right = top = bottom = f;
            }
        }
    };

    public class TextString : Item
    {
        public string text;

        public TextString()
        {
        }

        public TextString(string _text)
        {
            text = _text;
        }

        internal override void xmlAddData(string _data)
        {
            text = _data;
        }

        /// <summary>
        /// Reads the style attribute ignoring case, so "bold" and "BOLD" both give Bold; a missing
        /// or unknown value gives Normal.
        /// </summary>
        public FontStyle getStyle()
        {
            string value;
            if (!tryGetAttrib(out value, "style"))
                return FontStyle.Normal;

            if (string.Compare("Bold", value, true) == 0)
                return FontStyle.Bold;

            if (string.Compare("Italic", value, true) == 0)
                return FontStyle.Italic;

            if (string.Compare("BoldAndItalic", value, true) == 0)
                return FontStyle.BoldAndItalic;

            return FontStyle.Normal;
        }
    }

    public class Title : Item
    {
        public string text;
        /// <summary>
        /// Stays true unless an index attribute arrives. Any value other than exactly "true",
        /// including "True", makes it false.
        /// </summary>
        public bool isIndex = true;

        internal override void xmlAddData(string _data)
        {
            text = _data;
        }

        internal override void xmlAddAttribute(string _name, string _value)
        {
            base.xmlAddAttribute(_name, _value);

            if (_name == "index")
            {
                isIndex = (_value == "true");
            }
        }
    }

    public class Icon : Item
    {
        public string name;

        internal override void xmlAddData(string _data)
        {
            name = _data;
        }
    }

    public class Picture : Item
    {
        public string name;
        public float height;
        public bool newLine = true;

        internal override void xmlAddData(string _data)
        {
            name = _data;
        }

        /// <summary>
        /// Does not call base, so these attributes are not kept in attribs. height uses
        /// float.Parse, which throws FormatException on text that is not a number.
        /// </summary>
        internal override void xmlAddAttribute(string _name, string _value)
        {
            if (_name == "height")
            {
                height = float.Parse(_value);
            }

            if (_name == "newline")
            {
                newLine = _value == "true";
            }
        }
    }

    public class Break : Item
    {
        public Align align;
        public int lines = 1;
        public float lineScale = 1f;

        /// <summary>
        /// An unknown align value keeps the current alignment. lines and lineScale use int.Parse
        /// and float.Parse, which throw on bad text, and none of these attributes is stored in
        /// attribs.
        /// </summary>
        internal override void xmlAddAttribute(string _name, string _value)
        {
            if (_name == "align")
            {
                if( _value == "left" )
                    align = Align.left;
                else if (_value == "right")
                    align = Align.right;
                else if (_value == "center")
                    align = Align.center;
            }
            else if (_name == "lines")
            {
                lines = int.Parse(_value);
            }
            else if (_name == "lineScale")
            {
                lineScale = float.Parse(_value);
            }
        }
    }

    public class Row : Item
    {
        public System.Collections.Generic.List<Body> cells = new System.Collections.Generic.List<Body>();

        public Row()
        {
        }

        internal override void xmlAddChild(object o)
        {
            if (o is Body)
            {
                cells.Add(o as Body);
            }
        }

        /// <summary>
        /// Builds in code the same shape the parser makes for a cell: a body holding a zero-line,
        /// left-aligned break followed by the text, with the same border on all four sides.
        /// </summary>
        public void addCell(string s, float _border = 0.5f)
        {
            Body b = new Body();
            cells.Add(b);

            Break br = new Break();
            br.lines = 0;
            br.align = Align.left;
            b.items.Add(br);

            b.border = new Border(_border);
            b.items.Add(new TextString(s));
        }

        public void addCellIcon(string s, float _border = 0.5f)
        {
            Body b = new Body();
            cells.Add(b);

            Break br = new Break();
            br.lines = 0;
            br.align = Align.left;
            // Icon cells get a break with twice the line scale of text cells.
            br.lineScale = 2f;
            b.items.Add(br);

            b.border = new Border(_border);
            Icon i = new Icon();
            i.name = s;
            b.items.Add(i);
        }
    }

    public class ColumnTop : Item
    {
        public Body body;
        public float size = 1f;
        public enum Type
        {
            absolute,
            weighted,
        };
        /// <summary>
        /// size is read as a weight by default, or as a fixed size when type is absolute.
        /// </summary>
        public Type type = Type.weighted;

        public ColumnTop()
        {
        }

        /// <summary>
        /// Builds a header cell in code with the same break-then-text body as Row.addCell, using
        /// _weight as the size.
        /// </summary>
        public ColumnTop(string text, float _weight, float _border = 0.5f)
        {
            size = _weight;
            body = new Body();
            
            body.border = new Border(_border);
            Break br = new Break();
            br.lines = 0;
            br.align = Align.left;
            body.items.Add(br);
            body.items.Add(new TextString(text));
        }

        internal override void xmlAddChild(object o)
        {
            if (o is Body)
                body = o as Body;
        }

        /// <summary>
        /// size uses float.Parse, which throws on bad text. An unknown type is logged and leaves
        /// the type unchanged.
        /// </summary>
        internal override void xmlAddAttribute(string _name, string _value)
        {
            if (_name == "size")
                size = float.Parse(_value);

            else if (_name == "type")
            {
                if (_value == "absolute")
                    type = Type.absolute;
                else if (_value == "weighted")
                    type = Type.weighted;
                else
                    Debug.Log("ERROR: bad column type");
            }
        }
    }

    public class Table : Item
    {
        public Border border;
        public System.Collections.Generic.List<Row> rows = new System.Collections.Generic.List<Row>();
        public System.Collections.Generic.List<ColumnTop> columnTops = new System.Collections.Generic.List<ColumnTop>();

        /// <summary>
        /// Keeps rows and column headers in document order. A later border replaces an earlier one,
        /// and other children are dropped.
        /// </summary>
        internal override void xmlAddChild(object o)
        {
            if (o is Row)
                rows.Add(o as Row);
            else if (o is ColumnTop)
                columnTops.Add(o as ColumnTop);
            else if (o is Border)
                border = o as Border;
        }
    }

    public class TitleBar : Item
    {
        /// <summary>
        /// Shown as "?" when the XML gives no text.
        /// </summary>
        public string text = "?";

        public TitleBar()
        { }

        public TitleBar(string _text)
        {
            text = _text;
        }

        internal override void xmlAddData(string _data)
        {
            text = _data;
        }
    }

    public class Body : Item
    {
        public Border border;
        public System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item>();
        public float lineScale = 1f;

        /// <summary>
        /// A border child sets the body's border instead of joining items; every other child is
        /// appended in document order.
        /// </summary>
        internal override void xmlAddChild(object o)
        {
            if (o is Border)
            {
                border = o as Border;
            }
            else if (o is Item)
            {
                items.Add(o as Item);
            }
        }

        internal override void xmlAddAttribute(string _name, string _value)
        {
            base.xmlAddAttribute(_name, _value);

            if (_name == "lineScale")
                lineScale = float.Parse(_value);
        }
    }

    public Document document;
    public static int depth = 0;
    /// <summary>
    /// Holds the chain of open elements; its top receives attributes, text and new children.
    /// </summary>
    System.Collections.Generic.Stack<Item> itemStack = new System.Collections.Generic.Stack<Item>();

    /// <summary>
    /// Resets the static depth so a new document does not inherit the previous one's value.
    /// </summary>
    public XmlDoc()
    {
        document = new Document();
        depth = 0;
    }

    /// <summary>
    /// Parses the file through MyXml, which calls back into the new instance, and returns it with
    /// the tree in document.
    /// </summary>
    public static XmlDoc loadFile(string _fileName)
    {
        depth = 0;
        XmlDoc doc = new XmlDoc();
        MyXml.decodeXmlFromFile(doc, _fileName, true);
        return doc;
    }

    /// <summary>
    /// Same as loadFile, but parses the string s.
    /// </summary>
    public static XmlDoc loadText(string s)
    {
        depth = 0;
        XmlDoc doc = new XmlDoc();
        MyXml.decodeXmlFromText(doc, s);
        return doc;
    }

    //   --------------------------------------------------------------------
    // From Callback
    public void myXmlStartSection(string _name)
    {
        // A Document tag starts a new root and is pushed with no parent. Any other tag needs an
        // open element below it, because Stack.Peek throws InvalidOperationException on an empty
        // stack.
        if (_name == "Document")
        {
            document = new Document();
            itemStack.Push(document);
        }
        else
        {
            Item item;
            if (_name == "break")
                item = new Break();

            else if (_name == "title")
                item = new Title();
            
            else if (_name == "border")
                item = new Border();

            else if (_name == "contents")
                item = new Contents();

            else if (_name == "contentsEntry")
                item = new ContentsEntry();
            
            else if (_name == "depth")
                item = new Depth();

            else if (_name == "index")
                item = new Index();

            else if (_name == "icon")
                item = new Icon();

            else if (_name == "t")
                item = new TextString();

            else if (_name == "picture")
                item = new Picture();

            else if (_name == "titlebar")
                item = new TitleBar();

            else if (_name == "table")
                item = new Table();

            else if (_name == "columnTop")
                item = new ColumnTop();

            else if (_name == "row")
                item = new Row();

            else if (_name == "body")
                item = new Body();

            else
            {
                // An unknown tag still gets a plain Item pushed, so its closing tag pops it and
                // the stack stays balanced; its children are dropped.
                Debug.Log("ERROR: (" + _name + ") not found");
                item = new Item();
            }

            // The item is attached to its parent before being pushed, so children land in document
            // order.
            topStack().xmlAddChild(item);
            itemStack.Push(item);
        }
    }

    //   --------------------------------------------------------------------
    // From Callback
    public void myXmldata(string _value)
    {
        // Trims the text and collapses every run of whitespace, line breaks included, to one
        // space, so "Hello", a line break, three spaces and "world" become "Hello world". Items
        // that keep text assign it, so a later data call for the same element replaces the earlier
        // text.
        string s = _value.Trim();
        s = s.Replace("\n", " ");
        s = s.Replace("\r", " ");
        s = System.Text.RegularExpressions.Regex.Replace(s, @"\s+", " ");
        topStack().xmlAddData(s);
    }

    //   --------------------------------------------------------------------
    // From Callback
    public void myXmlEndSection(string _name)
    {
        // Pops whatever is on top; the tag name is not checked against it.
        itemStack.Pop();
    }

    //   --------------------------------------------------------------------
    // From Callback
    public void myXmlAttribute(string _name, string _value)
    {
        topStack().xmlAddAttribute(_name, _value);
    }

    /// <summary>
    /// Current open element.
    /// </summary>
    private Item topStack()
    {
        return itemStack.Peek();
    }
}
