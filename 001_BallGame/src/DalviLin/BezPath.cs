using System.Collections.Generic;
using UnityEngine;

namespace DalviLin
{
    // one point of a cubic Bezier path, with the control points either side of it
    public class BezHandle
    {
        public Vector3 left;
        public Vector3 middle;
        public Vector3 right;

        public BezHandle()
        {
        }

        public BezHandle(BezHandle h)
        {
            left = h.left;
            middle = h.middle;
            right = h.right;
        }
    }

    /// <summary>
    /// A chain of cubic Bezier segments; segment k runs from handle k's middle, through its right
    /// and handle k+1's left, to handle k+1's middle. A loop joins the last handle back to the first.
    /// </summary>
    public class BezPath
    {
        public bool loop;
        public string name;
        public List<BezHandle> bezHandleList = new List<BezHandle>();

        /// <summary>
        /// The point at _t, from 0 at the first handle to 1 at the end of the last segment.
        /// </summary>
        public Vector3 getPosition(float _t)
        {
            int nHandle = bezHandleList.Count;
            int nSegment = loop ? nHandle : nHandle - 1;
            if (nSegment <= 0)
            {
                return bezHandleList[0].middle;
            }
            float u = Mathf.Clamp01(_t) * nSegment;
            int k = Mathf.Min((int)u, nSegment - 1);
            float s = u - k;
            BezHandle h0 = bezHandleList[k];
            BezHandle h1 = bezHandleList[(k + 1) % nHandle];
            float r = 1f - s;
            return h0.middle * (r * r * r) + h0.right * (3f * r * r * s) + h1.left * (3f * r * s * s) + h1.middle * (s * s * s);
        }

        // the length of the path measured along _samples straight steps
        public float getLength(int _samples)
        {
            float length = 0f;
            Vector3 last = getPosition(0f);
            for (int i = 1; i <= _samples; i++)
            {
                Vector3 p = getPosition((float)i / _samples);
                length += (p - last).magnitude;
                last = p;
            }
            return length;
        }
    }

    public class BezPathGroup
    {
        public List<BezPath> bezPathList = new List<BezPath>();

        /// <summary>
        /// Reads a group saved as XML in a text resource; null when there is no such resource.
        /// </summary>
        public static BezPathGroup loadResource(string _name)
        {
            TextAsset asset = Resources.Load(_name) as TextAsset;
            if (asset == null)
            {
                return null;
            }
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(BezPathGroup));
            return (BezPathGroup)serializer.Deserialize(new System.IO.StringReader(asset.text));
        }

        /// <summary>
        /// The files are written with y up; this swaps y and z so that z is up, as on the table.
        /// </summary>
        public void rejig()
        {
            foreach (BezPath path in bezPathList)
            {
                foreach (BezHandle h in path.bezHandleList)
                {
                    h.left = swapYZ(h.left);
                    h.middle = swapYZ(h.middle);
                    h.right = swapYZ(h.right);
                }
            }
        }

        static Vector3 swapYZ(Vector3 v)
        {
            return new Vector3(v.x, v.z, v.y);
        }
    }
}
