/*
 * Lays out an XmlDoc tree as Unity scene objects parented under this object: text meshes, icons,
 * pictures and table grid lines. setSource resets all layout state, pushes a root line range and
 * border, and walks the tree through render, which records each item's starting y and hands the
 * item to the matching _render overload. Words build up in currentText and become a TextMesh when
 * the next word would overflow the current LineRange, when the style changes, or on flushText;
 * nextLine then shifts that line's items for alignment and moves the pen down. Nested bodies and
 * table cells scope their horizontal span and border through the two stacks, and printPos is the
 * shared pen whose y only decreases.
 */
using System.Collections.Generic;
using DalviLin;
using UnityEngine;
using System;

public class RDoc : MonoBehaviour {
    [Serializable]
    public class Theme {
        public string bodyFront, bodyBack, barFront, barBack, icon;
    }

    /// <summary>
    /// Besides being cloned, this template's TextMesh is the measuring tool and style holder:
    /// getTextWidth writes into it, and setLineScale and setFontStyle change it, so each clone
    /// inherits the size and style in effect when it is instantiated.
    /// </summary>
    public GameObject textMeshTemplate;
    public GameObject iconTemplate;
    public GameObject lineTemplate;
    /// <summary>
    /// Width in world units of the root line range that setSource creates.
    /// </summary>
    public float lineWidth = 10f;
    /// <summary>
    /// Grid line thickness for a font world size of 0.5; getWorldWireWidth scales it with the font.
    /// </summary>
    public float wireWidth = 0.1f;

    private XmlDoc.Align align;
    private float baseLineHeight;
    /// <summary>
    /// Transforms placed on the line being built; nextLine shifts them for alignment and then
    /// clears the list.
    /// </summary>
    private List<Transform> currentLineItems = new List<Transform>();
    private int fontSize;
    private float lineScale;
    private Stack<LineRange> lineRangeStack = new Stack<LineRange>();
    /// <summary>
    /// Pen position: x runs from the current range start, y starts at 0 and falls by each line
    /// height, so -y at the end is the document height.
    /// </summary>
    private Vector3 printPos;
    /// <summary>
    /// Words accepted onto the current line but not yet emitted as a TextMesh.
    /// </summary>
    private string currentText;
    private float docHeight;
    private XmlDoc source;
    /// <summary>
    /// The pen y at the moment render began each item, searched by tryGetItemY.
    /// </summary>
    private List<ItemPos> itemPositions = new List<ItemPos>();
    private FontStyle fontStyle;
    /// <summary>
    /// Items with no border of their own push a copy of the top, so they inherit the enclosing
    /// border.
    /// </summary>
    private Stack<XmlDoc.Border> borderStack = new Stack<XmlDoc.Border>();

    private static char[] wordSep = { ' ' };

    public XmlDoc getSource() {
        return source;
    }

    private class ItemPos {
        public XmlDoc.Item item;
        public float y;
    }

    public float getDocHeight() {
        return docHeight;
    }

    public float getLineWidth() {
        return lineWidth;
    }

    public float getBaseLineHeight() {
        return baseLineHeight;
    }

    public void setFontSize(int _fontSize) {
        fontSize = _fontSize;
    }

    private float getWorldWireWidth() {
        // Scales with font size: fontSize 0 gives a font world size of 0.5 and so exactly
        // wireWidth, while fontSize 4 doubles it.
        return getFontWorldSize() / 0.5f * wireWidth;
    }

    private float getFontWorldSize() {
        // Doubles every four steps of fontSize: 0 gives 0.5, 4 gives 1.0, 8 gives 2.0, and the
        // float division makes steps in between scale smoothly.
        return 0.5f * Mathf.Pow(2, fontSize / 4f);
    }

    private void addLine(Vector3 v0, Vector3 v1) {
        var l = Instantiate(lineTemplate);
        l.transform.SetParent(this.transform);
        l.SetActive(true);
        l.name = "line";

        // Stretches the line template between the two points: centred at their midpoint, local y
        // along the segment, y scale equal to its length and x scale equal to the wire width.
        var xform = new XTransform();
        xform.p = (v0 + v1) * 0.5f;
        var d = v1 - v0;
        xform.y = d;
        xform.y = XMaths.normalize(xform.y);
        xform.z = new Vector3(0f, 0f, 1f);
        xform.copyTo(l.transform);

        l.transform.localScale = new Vector3(getWorldWireWidth(), d.magnitude, 1f);
    }

    private void setLineScale(float v) {
        lineScale = v;
        var textMesh = textMeshTemplate.GetComponent<TextMesh>();
        if(textMesh.fontSize == 0) {
            Debug.Log("ERROR: zero font size");
        }
        // Dividing by the template's own fontSize makes the on-screen size depend only on
        // lineScale and the font world size; the zero check above only logs, so the assignment
        // still runs.
        textMesh.characterSize = lineScale * 16f / textMesh.fontSize * getFontWorldSize() * 0.67f;
    }

    private LineRange getLineRange() {
        return lineRangeStack.Peek();
    }

    private void pushLineRange(LineRange r) {
        lineRangeStack.Push(r);
    }

    private void popLineRange() {
        lineRangeStack.Pop();
    }

    private void setFontStyle(FontStyle _fontStyle) {
        // Text gathered under the old style is emitted first, measured while the template still
        // has the old style, so that words before and after the change keep their own styles. The
        // pen advances with no wrap check.
        if(fontStyle != _fontStyle) {
            if(currentText != string.Empty) {
                var itemWidth = getTextWidth(currentText);
                var item = Instantiate(textMeshTemplate);
                currentLineItems.Add(item.transform);
                item.transform.SetParent(this.transform);
                item.SetActive(true);
                item.name = "txt";
                var textMesh = item.GetComponent<TextMesh>();
                textMesh.text = currentText;
                currentText = string.Empty;
                var xform = new XTransform();
                xform.p = printPos;
                xform.copyTo(textMesh.transform);
                printPos.x += itemWidth;
            }
            fontStyle = _fontStyle;
            textMeshTemplate.GetComponent<TextMesh>().fontStyle = fontStyle;
        }
    }

    private float getTextWidth(string s) {
        // Measures by writing s into the template and reading its renderer's world bounds, so the
        // result depends on the template's current style, size and transform, and the template's
        // text is overwritten.
        var textMesh = textMeshTemplate.GetComponent<TextMesh>();
        textMesh.text = s;
        var meshRenderer = textMeshTemplate.GetComponent<MeshRenderer>();
        return meshRenderer.bounds.extents.x * 2;
    }

    /// <summary>
    /// Tries the word appended to the pending text with one space. If that candidate fits before
    /// the range end, it becomes the pending text. Otherwise a TextMesh is emitted and the line
    /// breaks. Example: range 0 to 10, pen at 0, pending "ab" of width 4, and "ab cd" of width 11:
    /// "ab" is emitted, the pen moves to 4, nextLine runs and "cd" becomes pending.
    /// </summary>
    private void addWord(string word) {
        var w = currentText;
        if(w == string.Empty) {
            w = word;
        }
        else {
            w = currentText + " " + word;
        }
        var width = getTextWidth(w);
        var r = getLineRange();
        if(printPos.x + width > r.getEnd()) {
            var item = Instantiate(textMeshTemplate);
            currentLineItems.Add(item.transform);
            item.transform.SetParent(this.transform);
            item.SetActive(true);
            item.name = "txt";
            var textMesh = item.GetComponent<TextMesh>();
            var xform = new XTransform();
            xform.p = printPos;
            xform.copyTo(textMesh.transform);
            // A lone word that overflows a line that is still empty cannot fit on any line, so it
            // is placed by itself, overflowing the range, and the next line starts empty.
            if(w == word && printPos.x == r.start) {
                textMesh.text = word;
                printPos.x += width;
                nextLine();
                currentText = string.Empty;
            }
            else {
                // Emits only the earlier text, which is empty when the pen was already past the
                // range start, for example after an icon; the new word carries over to the next
                // line.
                width = getTextWidth(currentText);
                textMesh.text = currentText;
                printPos.x += width;
                nextLine();
                currentText = word;
            }
        }
        else {
            currentText = w;
        }
    }

    private float getLineHeight() {
        // baseLineHeight is fixed in setSource, so only lineScale changes the line height during
        // layout.
        return baseLineHeight * lineScale;
    }

    private void flushText() {
        // Unlike addWord, this emits whatever is pending without a line break; the mesh joins the
        // current line so nextLine can align it.
        if(currentText != string.Empty) {
            var item = Instantiate(textMeshTemplate);
            item.transform.SetParent(this.transform);
            item.SetActive(true);
            item.name = "txt";
            var textMesh = item.GetComponent<TextMesh>();
            textMesh.text = currentText;
            var xform = new XTransform();
            xform.p = printPos;
            xform.copyTo(textMesh.transform);
            currentLineItems.Add(textMesh.transform);
            var itemWidth = getTextWidth(currentText);
            printPos.x += itemWidth;
        }
        currentText = string.Empty;
    }

    private float getIconWidth() {
        // Icons are square with a side equal to the line height.
        return getLineHeight();
    }

    private void nextLine() {
        // Aligns the finished line and then starts a new one. Example: range width 10 and pen 6
        // past the start leave 4 of space; right alignment shifts the items by 4, and any value
        // other than left or right centres them with a shift of 2. An overflowing line gives
        // negative space and shifts them left.
        var r = getLineRange();
        var lineWidth = printPos.x - r.start;
        var space = r.width - lineWidth;
        float nudge;
        switch(align) {
            case XmlDoc.Align.left: {
                nudge = 0f;
                break;
            }

            case XmlDoc.Align.right: {
                nudge = space;
                break;
            }

            default: {
                nudge = space * 0.5f;
                break;
            }
        }
        foreach(var i in currentLineItems) {
            var p = i.position;
            p.x += nudge;
            i.position = p;
        }
        currentLineItems.Clear();
        printPos.x = r.start;
        // The drop happens even when the line has no items, so two calls in a row leave a blank
        // line.
        printPos.y -= getLineHeight();
    }

    private void _render(XmlDoc.TextString item) {
        if(item == null) {
            return;
        }
        var s = item.text;
        if(s == null) {
            Debug.Log("***********************woops");
            return;
        }
        // Splits on single spaces only, so consecutive spaces yield empty words that each add one
        // more separator.
        var words = s.Split(wordSep);
        setFontStyle(item.getStyle());
        foreach(var w in words) {
            addWord(w);
        }
    }

    /// <summary>
    /// A texture missing from Resources skips the whole item, even before pending text is flushed.
    /// Otherwise the picture takes 90% of the range width with its aspect ratio kept; a non-zero
    /// height, in line heights, can only shrink it. Example: width 10 and a 200x100 texture give 9
    /// by 4.5; a height of 2 with line height 1 gives 4 by 2.
    /// </summary>
    private void _render(XmlDoc.Picture item) {
        if(item == null) {
            return;
        }
        var texture = Resources.Load(item.name) as Texture;
        if(texture == null) {
            Debug.Log("Texture (" + item.name + ") not found");
            return;
        }
        flushText();
        if(item.newLine) {
            nextLine();
            nextLine();
        }
        var obj = Instantiate(iconTemplate);
        obj.SetActive(true);
        obj.name = "picture";
        obj.transform.SetParent(this.transform);
        var meshRenderer = obj.GetComponent<MeshRenderer>();
        meshRenderer.material.mainTexture = texture;

        float w = texture.width;
        float h = texture.height;

        var xform = obj.transform;

        var width = getLineRange().width;

        var picWidth = width;
        var picHeight = picWidth * h / w;

        picWidth *= 0.9f;
        picHeight *= 0.9f;

        if(item.height != 0f) {
            var desiredHeight = item.height * getLineHeight();
            if(desiredHeight < picHeight) {
                picWidth = picWidth / picHeight * desiredHeight;
                picHeight = desiredHeight;
            }
        }

        var x = new XTransform();
        x.p = printPos;
        // The picture is positioned by its centre, in the middle of the range and half its
        // height down.
        x.p.x = getLineRange().start + width * 0.5f;
        x.p.y -= picHeight * 0.5f;
        x.copyTo(xform);
        xform.localScale = new Vector3(picWidth, picHeight, 1f);
        // The picture is not added to currentLineItems, so alignment never moves it; after the pen
        // passes its height, nextLine adds one more line gap and resets x.
        printPos.y -= picHeight;
        nextLine();
    }

    /// <summary>
    /// Surrounds the title with blank lines and sets it bold, left-aligned, at 1.5 times the line
    /// scale. Alignment and scale are restored afterwards, but the style stays bold until the next
    /// setFontStyle call.
    /// </summary>
    private void _render(XmlDoc.Title item) {
        if(item == null) {
            return;
        }
        flushText();
        nextLine();
        nextLine();
        var oldLineScale = lineScale;
        setLineScale(lineScale * 1.5f);
        var oldAlign = align;
        align = XmlDoc.Align.left;
        var words = item.text.Split(wordSep);
        setFontStyle(FontStyle.Bold);
        foreach(var w in words) {
            addWord(w);
        }
        flushText();
        // These breaks still use the enlarged line height, because the scale is restored only
        // after them.
        nextLine();
        nextLine();
        align = oldAlign;
        setLineScale(oldLineScale);
    }

    /// <summary>
    /// Places a square icon in the line flow with 20% padding on each side. Example: line height 1
    /// gives an icon of 1 and a footprint of 1.4, and the icon centre sits 0.7 right of and 0.5
    /// below the pen.
    /// </summary>
    private void _render(XmlDoc.Icon item) {
        if(item == null) {
            return;
        }
        flushText();

        var r = getLineRange();

        var iconWidth = getIconWidth();
        var iconPaddingW = iconWidth * 0.2f;
        var itemWidth = iconWidth + iconPaddingW * 2f;

        // Wraps first only when the pen x is not exactly 0, so an icon at the very start of a line
        // is never pushed down.
        if(printPos.x != 0f && printPos.x + itemWidth > r.getEnd()) {
            nextLine();
        }

        var texture = Resources.Load(item.name) as Texture;

        var icon = Instantiate(iconTemplate);
        icon.SetActive(true);
        icon.name = "icon";
        icon.transform.SetParent(this.transform);
        var meshRenderer = icon.GetComponent<MeshRenderer>();
        meshRenderer.material.mainTexture = texture;

        currentLineItems.Add(icon.transform);

        var obj = icon.transform;

        var iconSize = iconWidth * 0.5f;

        var xform = new XTransform();
        xform.p = printPos;
        xform.p.x += iconPaddingW;
        xform.p.x += iconSize;
        xform.p.y -= iconSize;
        xform.copyTo(obj);
        obj.localScale = new Vector3(iconWidth, iconWidth, iconWidth);
        printPos.x += itemWidth;
        // The line is broken at once when the icon reaches or passes the range end.
        if(printPos.x >= r.getEnd()) {
            nextLine();
        }
    }

    private void _render(XmlDoc.Break item) {
        if(item == null) {
            return;
        }
        flushText();
        // A lines value of zero only flushes the pending text; the new alignment and scale apply
        // to everything that follows until changed again.
        for(var i = 0; i < item.lines; i++) {
            nextLine();
        }
        align = item.align;
        setLineScale(item.lineScale);
    }

    private void _render(XmlDoc.Contents contents) {
        if(contents == null) {
            return;
        }
        flushText();
        nextLine();
        foreach(var entry in contents.entries) {
            render(entry);
        }
    }

    private void _render(XmlDoc.ContentsEntry entry) {
        if(entry == null) {
            return;
        }
        render(entry.body);
    }

    /// <summary>
    /// Lays out a table in three phases: column widths, then the header and each row with every
    /// cell in its own LineRange starting from the same y, and finally the grid lines.
    /// </summary>
    private void _render(XmlDoc.Table table) {
        if(table == null) {
            return;
        }
        flushText();
        nextLine();

        borderStack.Push(table.border == null ? borderStack.Peek() : table.border);

        var pos0 = (Vector2)printPos;
        var numCols = table.columnTops.Count;
        var r0 = getLineRange();
        var nextRowY0 = printPos.y;
        var sizes = new float[numCols];

        // Total width in world units of the absolute columns, whose sizes are given in base line
        // heights.
        float emSize = 0;
        foreach(var top in table.columnTops) {
            if(top.type == XmlDoc.ColumnTop.Type.absolute) {
                emSize += top.size * baseLineHeight;
            }
        }

        var remainingSize = r0.width - emSize;

        // When the absolute columns alone exceed the range, every column becomes proportional:
        // absolute columns count as weight 1 and weighted ones keep their size. Example: width 10
        // with absolute 20 and weighted 3 gives weights 1 and 3, so 2.5 and 7.5.
        if(remainingSize < 0) {
            float totalSize = 0;
            var col = 0;
            foreach(var x in table.columnTops) {
                float size = x.type != XmlDoc.ColumnTop.Type.absolute ? x.size : 1f;
                sizes[col++] = size;
                totalSize += size;
            }
            for(var i = 0; i < numCols; i++) {
                sizes[i] = sizes[i] * r0.width / totalSize;
            }
        }
        else {
            // Absolute columns get their fixed width and weighted ones share what is left.
            // Example: width 10, baseLineHeight 1, absolute 2 and weights 1 and 3 give 2, 2 and 6.
            float totalWeight = 0;
            foreach(var x in table.columnTops) {
                if(x.type == XmlDoc.ColumnTop.Type.weighted) {
                    totalWeight += x.size;
                }
            }
            for(var i = 0; i < numCols; i++) {
                var top = table.columnTops[i];
                if(top.type == XmlDoc.ColumnTop.Type.absolute) {
                    sizes[i] = top.size * baseLineHeight;
                }
                else {
                    sizes[i] = top.size / totalWeight * remainingSize;
                }
            }
        }

        var s0 = r0.start;
        for(var i = 0; i < numCols; i++) {
            var r = new LineRange();
            r.start = s0;
            r.width = sizes[i];
            s0 = r.getEnd();
            pushLineRange(r);
            // Each header cell restarts at the table's top-left pen, so the cells sit side by
            // side.
            this.printPos = pos0;
            printPos.x = r.start;
            render(table.columnTops[i].body);
            popLineRange();
            // The row ends at the lowest y that any cell reached.
            nextRowY0 = Mathf.Min(nextRowY0, printPos.y);
        }
        nextRowY0 -= getLineHeight();
        this.printPos = pos0;
        printPos.y = nextRowY0;

        // The y just below the header, where a horizontal rule separates it from the rows.
        var bottomY = nextRowY0;
        foreach(var row in table.rows) {
            // Cells beyond the column count are ignored, and a row with fewer cells leaves its
            // last columns empty.
            var numCells = Mathf.Min(row.cells.Count, numCols);
            var pos = printPos;
            nextRowY0 = printPos.y;
            s0 = r0.start;
            for(var i = 0; i < numCells; i++) {
                var r = new LineRange();
                r.start = s0;
                r.width = sizes[i];
                pushLineRange(r);
                this.printPos = pos;
                printPos.x = r.start;
                render(row.cells[i]);
                popLineRange();
                nextRowY0 = Mathf.Min(nextRowY0, printPos.y);
                s0 += sizes[i];
            }
            nextRowY0 -= getLineHeight();
            this.printPos = pos;
            printPos.y = nextRowY0;
        }
        printPos.y = nextRowY0;

        // Grid lines.

        var pos1 = printPos;
        pos1.x = r0.getEnd();
        // The outer vertical lines move inward by half the wire width so that their full thickness
        // lies inside the range.
        var adjust = getWorldWireWidth() * 0.5f;
        var x0 = r0.start;
        // Draws numCols+1 vertical lines at the column boundaries, from the table top pos0.y down
        // to the bottom pos1.y.
        for(var i = 0; i <= numCols; i++) {
            Vector3 u1;
            Vector3 u0;
            u1.x = u0.x = x0;
            u1.z = u0.z = 0f;
            u1.y = pos0.y;
            u0.y = pos1.y;
            if(i == 0) {
                u1.x += adjust;
                u0.x += adjust;
            }
            else if(i == numCols) {
                u1.x -= adjust;
                u0.x -= adjust;
            }
            addLine(u1, u0);
            if(i != numCols) {
                x0 += sizes[i];
            }
        }

        // Three horizontal rules follow: the table top, below the header, and the bottom.
        Vector3 u0_ = pos0;
        Vector3 u1_ = pos0;
        u0_.z = u1_.z;
        u1_.x = r0.getEnd();
        addLine(u0_, u1_);

        u1_.y = u0_.y = bottomY;
        addLine(u0_, u1_);

        u1_.y = u0_.y = pos1.y;
        addLine(u0_, u1_);
        nextLine();

        borderStack.Pop();
    }

    /// <summary>
    /// Insets the range by the border, measured in this body's own line height. Example: start 0,
    /// width 10, height 0.5 and border left 1, right 1, top 2 give start 0.5, width 9, and the pen
    /// moves down 1. If the insets leave no width, neither the insets nor the top margin apply, but
    /// the bottom margin still does.
    /// </summary>
    private void _render(XmlDoc.Body item) {
        if(item == null) {
            return;
        }
        borderStack.Push(item.border == null ? borderStack.Peek() : item.border);
        var oldX = printPos.x;
        var oldLineScale = lineScale;
        setLineScale(item.lineScale);
        var height = getLineHeight();
        // A copy, so insetting never changes the parent's range, which is still on the stack.
        var r = new LineRange(getLineRange());
        var border = borderStack.Peek();
        var newWidth = r.width - (border.left + border.right) * height;
        if(newWidth > 0f) {
            r.start += border.left * height;
            r.width = newWidth;
            printPos.x = r.start;
            printPos.y -= border.top * height;
        }
        pushLineRange(r);
        foreach(var child in item.items) {
            render(child);
        }
        flushText();
        nextLine();
        printPos.y -= border.bottom * height;
        // The pen x goes back to where it was before the body, while y keeps everything the body
        // added.
        printPos.x = oldX;
        popLineRange();
        borderStack.Pop();
        setLineScale(oldLineScale);
    }

    /// <summary>
    /// Finds a match by linear search on reference equality and returns the first recorded y, which
    /// is the pen y before any line breaks the item adds itself. If none matches, it logs and
    /// returns false with y set to 0.
    /// </summary>
    public bool tryGetItemY(out float y, XmlDoc.Item item) {
        foreach(var i in itemPositions) {
            if(i.item == item) {
                y = i.y;
                return true;
            }
        }
        Debug.Log("ERROR: item not found");
        y = 0f;
        return false;
    }

    /// <summary>
    /// A horizontal span for layout: text wraps at start + width, and nextLine returns x to start.
    /// </summary>
    private class LineRange {
        internal float start, width;

        internal LineRange() {
        }

        internal LineRange(LineRange from) {
            start = from.start;
            width = from.width;
        }

        internal float getEnd() {
            return start + width;
        }
    }

    private void _render(XmlDoc.Document _item) {
    }

    private void _render(XmlDoc.Border _item) {
    }

    /// <summary>
    /// Records where the item starts and then offers it to every overload through an as cast; each
    /// overload that receives null returns at once. The Document and Border overloads are empty, so
    /// those items draw nothing.
    /// </summary>
    private void render(XmlDoc.Item _item) {
        if(_item == null) {
            return;
        }

        var x = new ItemPos();
        x.item = _item;
        x.y = printPos.y;
        itemPositions.Add(x);
        _render(_item as XmlDoc.ContentsEntry);
        _render(_item as XmlDoc.Contents);
        _render(_item as XmlDoc.Document);
        _render(_item as XmlDoc.Body);
        _render(_item as XmlDoc.Table);
        _render(_item as XmlDoc.Break);
        _render(_item as XmlDoc.Icon);
        _render(_item as XmlDoc.Title);
        _render(_item as XmlDoc.Picture);
        _render(_item as XmlDoc.TextString);
        _render(_item as XmlDoc.Border);
    }

    /// <summary>
    /// Resets all layout state and lays out the whole document. setFontSize must be called first,
    /// because baseLineHeight, text size and wire width all come from fontSize.
    /// </summary>
    public void setSource(XmlDoc _source) {
        source = _source;
        align = XmlDoc.Align.left;
        borderStack.Clear();
        // The root border is the document's own, or a new default Border when none is given.
        borderStack.Push(_source.document.border == null ? new XmlDoc.Border() : _source.document.border);
        baseLineHeight = getFontWorldSize();
        // Runs after baseLineHeight is set, and sets the template's text size for scale 1.
        setLineScale(1f);
        currentLineItems.Clear();
        itemPositions.Clear();
        var r = new LineRange();
        r.start = 0f;
        r.width = lineWidth;
        lineRangeStack.Clear();
        pushLineRange(r);
        printPos = Vector3.zero;
        currentText = string.Empty;
        render(source.document.body);
        // Popping the root range and border leaves both stacks empty once layout is done.
        popLineRange();
        borderStack.Pop();
        docHeight = -printPos.y;
    }
}
