/*
 * Keeps axis-aligned bounding boxes in 2D and 3D that grow to take in each point passed to update.
 * Size, middle, containment, overlap and clamping are all worked out from the lo and hi corners.
 * An empty box has lo at the largest float and hi at the smallest, so no comparison holds until a
 * point arrives.
 */
using UnityEngine;

namespace DalviLin
{
    // a 2D box; a new or reset box is empty until a point is added
    public class XRange2
    {
        public Vector2 lo;
        public Vector2 hi;

        public XRange2()
        {
            reset();
        }

        public void reset()
        {
            // The corners start inverted so that the first update sets both to that point:
            // update((3,4)) gives lo = hi = (3,4).
            lo = new Vector2(float.MaxValue, float.MaxValue);
            hi = new Vector2(-float.MaxValue, -float.MaxValue);
        }

        public void update(Vector2 p)
        {
            lo.x = Mathf.Min(lo.x, p.x);
            lo.y = Mathf.Min(lo.y, p.y);
            hi.x = Mathf.Max(hi.x, p.x);
            hi.y = Mathf.Max(hi.y, p.y);
        }

        public bool overlap(XRange2 r)
        {
            // Edges count, so boxes that only touch do overlap.
            return lo.x <= r.hi.x && hi.x >= r.lo.x && lo.y <= r.hi.y && hi.y >= r.lo.y;
        }

        public bool contains(Vector2 p)
        {
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y;
        }

        public Vector2 clamp(Vector2 p)
        {
            return new Vector2(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y));
        }

        public Vector2 getSize()
        {
            return hi - lo;
        }

        public Vector2 getMiddle()
        {
            return (lo + hi) * 0.5f;
        }
    }

    // a 3D box; a new box is empty until a point is added
    public class XRange3
    {
        public Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        public Vector3 hi = new Vector3(-float.MaxValue, -float.MaxValue, -float.MaxValue);

        public void update(Vector3 p)
        {
            lo.Set(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
            hi.Set(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
        }

        public Vector3 getSize()
        {
            return hi - lo;
        }

        public Vector3 getMiddle()
        {
            return (lo + hi) * 0.5f;
        }

        public void scaleAboutMiddle(float _scale)
        {
            Vector3 middle = getMiddle();
            // Example: lo (0,0,0), hi (4,2,2) and scale 2 give middle (2,1,1) and half (4,2,2), so
            // lo becomes (-2,-1,-1) and hi becomes (6,3,3).
            Vector3 half = getSize() * (0.5f * _scale);
            lo = middle - half;
            hi = middle + half;
        }
    }
}
