/*
 * Lays out one column header: a text label scaled to the column height and a line scaled from the
 * column size. Their two colours swap between neighbouring columns, and the header sits at a fixed
 * z offset.
 */
using UnityEngine;

public class ColumnHeader : MonoBehaviour {
    public TextMesh text;
    public GameObject line;
    public Color color1;
    public Color color2;
    public float offset = 0.1f;
    Vector2 size;

    public void set( string _name, Vector2 _size, int iColumn ) {
        // The flag is true for even iColumn. Column 0 gets color1 text and a color2 line, and
        // column 1 gets the reverse.
        bool isOdd = (iColumn&1)==0;
        text.color = isOdd ? color1 : color2;
        line.GetComponent<MeshRenderer>().material.color = isOdd ? color2 : color1;

        size = _size;
        text.text = _name;
        var xf = text.transform;
        xf.localPosition = Vector3.zero;
        xf.localEulerAngles = new Vector3(180,0,0);
        float h = _size.y;
        Vector3 scale = new Vector3( h,h,h );
        // The text scale is height times 8/fontSize. For example, h = 0.5 with fontSize 40 gives
        // 0.1 on each axis.
        scale *= 8.0f / text.fontSize;
        xf.localScale = scale;

        xf = line.transform;
        xf.localPosition = Vector3.zero;
        xf.localEulerAngles = new Vector3(0,180,0);
        // The Vector2 converts to a Vector3 with z = 0.
        xf.localScale = size*50;
    }

    public void setPosition( Vector2 where ) {
        var xf = transform;
        xf.position = new Vector3(where.x,where.y,offset);
    }
}
