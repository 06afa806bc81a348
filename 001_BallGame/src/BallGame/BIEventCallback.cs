namespace BallGame
{
	/// <summary>
	/// Hears the simulation's collisions, before the velocities change. Returning true ends the
	/// events pass of the step.
	/// </summary>
	internal interface BIEventCallback
	{
		bool onHitCushion(BEvent _event);
		bool onHitBall(BEvent _event);
		bool onHitPocket(BEvent _event);
	}
}
