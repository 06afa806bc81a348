using System;

namespace BallGame
{
	/// <summary>
	/// The physical and camera settings of the game, in metres, seconds and degrees.
	/// </summary>
	[Serializable]
	public class BConstants
	{
		public static float gravity = 9.81f;

		/// <summary>
		/// Length of one simulation step.
		/// </summary>
		public float timeStep = 0.005f;
		/// <summary>
		/// Speed of the cue ball struck at full power.
		/// </summary>
		public float cueBallLaunchSpeed = 6f;
		/// <summary>
		/// Deceleration of a rolling ball.
		/// </summary>
		public float ballDrag = 0.4f;
		/// <summary>
		/// Sliding friction between a ball and the cloth.
		/// </summary>
		public float feltFriction = 0.2f;
		public float restitutionBall = 0.95f;
		public float restitutionCushion = 0.75f;
		/// <summary>
		/// Spin of the cue ball, in radians a second, at full side.
		/// </summary>
		public float maxSpin = 150f;
		public float minCueTilt = 2f;
		public float maxCueTilt = 70f;
		public float startCueTilt = 12f;
		public float zoomMin = -6f;
		public float zoomMax = 2f;
		/// <summary>
		/// Distance of the cue camera behind the ball.
		/// </summary>
		public float cueDistance = 1f;
		public float tableHeight = 0.8f;
		public float pocketCushionWidth = 0.05f;
		public float pocketHoleRadius = 0.06f;
		public float pocketEdgeRadius = 0.02f;
		public float pocketHalfWidth = 0.05f;

		public BConstants()
		{
		}

		public BConstants(BConstants _from)
		{
			foreach (System.Reflection.FieldInfo field in typeof(BConstants).GetFields())
			{
				if (!field.IsStatic)
				{
					field.SetValue(this, field.GetValue(_from));
				}
			}
		}

		public float getBallDrag()
		{
			return ballDrag;
		}
	}
}
