using System.Collections.Generic;
using UnityEngine;

namespace BallGame
{
	/// <summary>
	/// A straight cushion from v0 to v1; normal points into the play area.
	/// </summary>
	public class BCushionStraight
	{
		public int index;
		public Vector2 v0;
		public Vector2 v1;
		public Vector2 paralell;
		public float length;
		public Vector2 normal;
	}

	/// <summary>
	/// A round cushion post, such as a pocket jaw.
	/// </summary>
	public class BCushionArc
	{
		public int index;
		public Vector2 center;
		public float radius;
		public Vector2 startDir;
		public float angle;
	}

	/// <summary>
	/// A corner of a table outline that is built in code.
	/// </summary>
	public class BCorner
	{
		public enum Type
		{
			pocket,
			corner
		}

		public Vector2 p;
		public Type type;
	}

	/// <summary>
	/// The outline of the cushion rubber of a table that is built in code, one segment per side.
	/// </summary>
	public class BTableEdge
	{
		public class Segment
		{
			public List<Vector3> vertices = new List<Vector3>();
		}

		public List<Segment> segmentList = new List<Segment>();
	}
}
