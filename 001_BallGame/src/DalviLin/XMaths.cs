using UnityEngine;

namespace DalviLin
{
    public static class XMaths
    {
        public const float rad90 = Mathf.PI * 0.5f;

        /// <summary>
        /// Real roots of a t^2 + b t + c = 0, smallest first; an empty array when there are none.
        /// </summary>
        public static float[] solveQuadratic(float a, float b, float c)
        {
            if (a == 0f)
            {
                if (b == 0f)
                {
                    return new float[0];
                }
                return new float[] { -c / b };
            }
            float disc = b * b - 4f * a * c;
            if (disc < 0f)
            {
                return new float[0];
            }
            float root = Mathf.Sqrt(disc);
            float t0 = (-b - root) / (2f * a);
            float t1 = (-b + root) / (2f * a);
            return t0 <= t1 ? new float[] { t0, t1 } : new float[] { t1, t0 };
        }

        /// <summary>
        /// Turns v about the axis by the angle in radians: v cos a + (v x axis) sin a + axis (axis.v)(1 - cos a).
        /// Seen from the tip of the axis a positive angle turns clockwise.
        /// </summary>
        public static Vector3 rotateAboutAxis(Vector3 v, Vector3 axis, float angle)
        {
            axis.Normalize();
            float c = Mathf.Cos(angle);
            float s = Mathf.Sin(angle);
            return v * c + Vector3.Cross(v, axis) * s + axis * (Vector3.Dot(axis, v) * (1f - c));
        }

        public static Vector3 rotateAboutAxis(Vector3 v, Vector3 axis, Vector3 centre, float angle)
        {
            return centre + rotateAboutAxis(v - centre, axis, angle);
        }

        /// <summary>
        /// True when segment a0-a1 crosses segment b0-b1.
        /// </summary>
        public static bool segmentsCross(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1)
        {
            float d0 = side(a0, a1, b0);
            float d1 = side(a0, a1, b1);
            float d2 = side(b0, b1, a0);
            float d3 = side(b0, b1, a1);
            return ((d0 > 0f) != (d1 > 0f)) && ((d2 > 0f) != (d3 > 0f));
        }

        static float side(Vector2 p0, Vector2 p1, Vector2 p)
        {
            return (p1.x - p0.x) * (p.y - p0.y) - (p1.y - p0.y) * (p.x - p0.x);
        }

        /// <summary>
        /// Where the line through p0 along d0 meets the line through p1 along d1; false when they are parallel.
        /// </summary>
        public static bool lineCross(out Vector2 p, Vector2 p0, Vector2 d0, Vector2 p1, Vector2 d1)
        {
            float denom = d0.x * d1.y - d0.y * d1.x;
            if (Mathf.Abs(denom) < 1e-8f)
            {
                p = Vector2.zero;
                return false;
            }
            Vector2 e = p1 - p0;
            float t = (e.x * d1.y - e.y * d1.x) / denom;
            p = p0 + d0 * t;
            return true;
        }

        // reflects a point in the line through linePoint with the unit normal n
        public static Vector3 mirror(Vector3 p, Vector3 linePoint, Vector3 n)
        {
            return p - 2f * Vector3.Dot(p - linePoint, n) * n;
        }

        // reflects a direction in a line with the unit normal n
        public static Vector3 mirror_d(Vector3 d, Vector3 n)
        {
            return d - 2f * Vector3.Dot(d, n) * n;
        }

        public static float getSegmentDistanceSq(Vector2 point, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(point - a, ab) / len);
            return (a + ab * t - point).sqrMagnitude;
        }

        // the same angle in -PI..PI
        public static float fixAngleRad(float angle)
        {
            return angle - 2f * Mathf.PI * (float)System.Math.Floor((angle + Mathf.PI) / (2f * Mathf.PI));
        }

        // the same angle in -180..180
        public static float fixAngleDeg(float angle)
        {
            return angle - 360f * (float)System.Math.Floor((angle + 180f) / 360f);
        }

        public static Vector3 normalize(Vector3 v)
        {
            v.Normalize();
            return v;
        }

        public static void normalizeInPlace(ref Vector3 v)
        {
            v.Normalize();
        }
    }
}
