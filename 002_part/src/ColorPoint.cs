/*
 * A colour placed at position x and ordered by x, so lists of points can be sorted. Comparing with
 * null or a non-ColorPoint counts as equal.
 */
using UnityEngine;

[System.Serializable]
public class ColorPoint : System.IComparable
{
    public float x;
    public Color color;

    public int CompareTo(object _other) {
        ColorPoint other = _other as ColorPoint;
        if( other == null ) return 0;

        float diff = x - other.x;
        if( diff > 0.0f ) return 1;
        if( diff < 0.0f ) return -1;

        return 0;
    }
}
