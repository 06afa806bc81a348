using System.Collections.Generic;
using UnityEngine;

namespace BallGame
{
	/// <summary>
	/// The positions of all the balls, in the simulation's order.
	/// </summary>
	public class BallLayout
	{
		public List<Vector2> balls = new List<Vector2>();
	}

	public class BSpinInfo
	{
		public Vector2 pos;
		public Vector3 direction;
		public float spin;
	}

	public class BTargetLine
	{
		public Vector3 start;
		public Vector3 end;
	}
}
