/*
 * Represents a frame as a position p plus two stored axes y and z, with x always derived as
 * Cross(y, z) instead of being stored. The local and world conversions are built from these three
 * axes and undo each other only while the axes are orthonormal, which normalize, fixY and fixZ
 * restore. Frames can be copied to and from Unity Transforms, randomized with an XDice, or have
 * their axes reassigned by rejig.
 */
using UnityEngine;

namespace DalviLin
{
    // a position with an orientation given by its up (y) and forward (z) axes
    [System.Serializable]
    public class XTransform
    {
        public Vector3 p = Vector3.zero;
        public Vector3 y = new Vector3(0f, 1f, 0f);
        public Vector3 z = new Vector3(0f, 0f, 1f);

        public enum Rejig
        {
            xy = 0,
            xz = 1,
            yx = 2,
            yz = 3,
            zx = 4,
            zy = 5,
        }

        public XTransform()
        {
        }

        public XTransform(Vector3 _p, Vector3 _y, Vector3 _z)
        {
            p = _p;
            y = _y;
            z = _z;
        }

        public XTransform(XTransform t)
        {
            p = t.p;
            y = t.y;
            z = t.z;
        }

        public override string ToString()
        {
            return "p=" + p.ToString("F2") + " y=" + y.ToString("F2") + " z=" + z.ToString("F2");
        }

        /// <summary>
        /// Both y and z are tested by dot product, so with unit axes tolerance is the cosine of the
        /// largest allowed angle; 1 demands matching axes, and either axis falling short fails.
        /// </summary>
        public static bool sameOrientation(XTransform a, XTransform b, float tolerance)
        {
            return Vector3.Dot(a.z, b.z) >= tolerance && Vector3.Dot(a.y, b.y) >= tolerance;
        }

        /// <summary>
        /// C# keeps the sign in %, so 4 gives y but -1 stays -1 and returns z.
        /// </summary>
        public Vector3 getAxis(int ax)
        {
            int index = ax % 3;
            if (index == 0)
            {
                return getX();
            }
            if (index == 1)
            {
                return y;
            }
            return z;
        }

        public Vector3 getX()
        {
            return Vector3.Cross(y, z);
        }

        /// <summary>
        /// Keeps y's direction and bends z: y is normalized first, then its component is removed
        /// from z before z is normalized.
        /// </summary>
        public void normalize()
        {
            XMaths.normalizeInPlace(ref y);
            z -= Vector3.Dot(y, z) * y;
            XMaths.normalizeInPlace(ref z);
        }

        /// <summary>
        /// Mirror of fixZ that keeps z and makes y perpendicular to it; the projection is exact
        /// only for a unit z, and a y parallel to z becomes the zero vector and is left as is.
        /// </summary>
        public void fixY()
        {
            y -= Vector3.Dot(y, z) * z;
            float length = y.magnitude;
            if (length != 0f)
            {
                y /= length;
            }
        }

        public void fixZ()
        {
            z -= Vector3.Dot(y, z) * y;
            float length = z.magnitude;
            if (length != 0f)
            {
                z /= length;
            }
        }

        /// <summary>
        /// LookAt aims forward along z and treats y only as the up hint, so a y not perpendicular
        /// to z is not copied exactly.
        /// </summary>
        public void copyTo(Transform t)
        {
            t.position = p;
            t.LookAt(p + z, y);
        }

        public void copyFrom(XTransform t)
        {
            p = t.p;
            z = t.z;
            y = t.y;
        }

        public void copyFrom(Transform t)
        {
            p = t.position;
            z = t.forward;
            y = t.up;
        }

        // transforms a point from local to world space
        public Vector3 localToWorld(Vector3 v)
        {
            Vector3 x = Vector3.Cross(y, z);
            return p + v.x * x + v.y * y + v.z * z;
        }

        // transforms a direction from local to world space
        public Vector3 localToWorld_d(Vector3 v)
        {
            Vector3 x = Vector3.Cross(y, z);
            return v.x * x + v.y * y + v.z * z;
        }

        public XTransform localToWorld(XTransform tIn)
        {
            XTransform result = new XTransform();
            result.p = localToWorld(tIn.p);
            result.y = localToWorld_d(tIn.y);
            result.z = localToWorld_d(tIn.z);
            return result;
        }

        /// <summary>
        /// Uses the point form for p and the direction form for the axes, so the result's p is
        /// relative to this frame's origin while its axes ignore the offset.
        /// </summary>
        public XTransform worldToLocal(XTransform t)
        {
            XTransform result = new XTransform();
            result.p = worldToLocal(t.p);
            result.y = worldToLocal_d(t.y);
            result.z = worldToLocal_d(t.z);
            return result;
        }

        // transforms a direction from world to local space
        public Vector3 worldToLocal_d(Vector3 v)
        {
            Vector3 x = Vector3.Cross(y, z);
            // Dot products with each axis act as the inverse rotation only when the axes are
            // orthonormal.
            return new Vector3(Vector3.Dot(v, x), Vector3.Dot(v, y), Vector3.Dot(v, z));
        }

        // transforms a point from world to local space
        public Vector3 worldToLocal(Vector3 v)
        {
            Vector3 d = v - p;
            Vector3 x = getX();
            return new Vector3(Vector3.Dot(d, x), Vector3.Dot(d, y), Vector3.Dot(d, z));
        }

        /// <summary>
        /// Starts from the default frame, applies random turns about world x, y and z in that
        /// order, then normalizes.
        /// </summary>
        public void randomOrientation(XDice _dice)
        {
            y = Vector3.up;
            z = Vector3.forward;
            rotateRandomly(_dice, Vector3.right);
            rotateRandomly(_dice, Vector3.up);
            rotateRandomly(_dice, Vector3.forward);
            normalize();
        }

        private void rotateRandomly(XDice _dice, Vector3 axis)
        {
            // 6.2831855 is 2π, so each turn is a full-circle angle drawn from the dice.
            float angle = _dice.range(0f, 6.2831855f);
            y = XMaths.rotateAboutAxis(y, axis, angle);
            z = XMaths.rotateAboutAxis(z, axis, angle);
        }

        // swaps axes so that the first named axis becomes y and the second becomes z
        public void rejig(Rejig _rejig)
        {
            // x is read before y and z change, so every case uses the old axes. Because x is
            // Cross(y, z), cyclic choices keep handedness: zx makes y the old z and z the old x,
            // and the new x, Cross(z, x), is the old y; a swap such as xz gives a new x equal to
            // minus the old y.
            Vector3 x = getX();
            Vector3 newY = y;
            Vector3 newZ = z;
            switch (_rejig)
            {
                case Rejig.xy:
                    newY = x;
                    newZ = y;
                    break;
                case Rejig.xz:
                    newY = x;
                    newZ = z;
                    break;
                case Rejig.yx:
                    newY = y;
                    newZ = x;
                    break;
                case Rejig.yz:
                    newY = y;
                    newZ = z;
                    break;
                case Rejig.zx:
                    newY = z;
                    newZ = x;
                    break;
                case Rejig.zy:
                    newY = z;
                    newZ = y;
                    break;
            }
            y = newY;
            z = newZ;
        }
    }
}
