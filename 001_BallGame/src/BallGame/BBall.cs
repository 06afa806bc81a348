using UnityEngine;

namespace BallGame
{
	/// <summary>
	/// A ball of a game, beside its sphere in the simulation: the same index in both lists.
	/// </summary>
	public class BBall
	{
		/// <summary>
		/// The path a potted ball follows down its pocket, sampled at even steps of the spline.
		/// </summary>
		internal class Exit
		{
			const int pathPoints = 32;
			internal Vector3[] path = new Vector3[pathPoints];
			internal float[] distance = new float[pathPoints];
			internal float distanceTravelled;
			internal float speed;
			internal int iPath;
			internal bool done = true;
		}

		internal int index;
		internal BDescBall desc;
		internal BSlot slot;
		internal BRenderBall renderBall;
		internal BPocket pocket;
		internal Exit exit = new Exit();
		internal Vector2 viewDirection = new Vector2(1f, 0f);
		internal float viewTilt;

		public Vector2 getViewDirection()
		{
			return viewDirection;
		}

		public float getViewTilt()
		{
			return viewTilt;
		}
	}
}
