using DalviLin;

namespace BallGame
{
	/// <summary>
	/// A view of the game: where it is, its full view angle in radians, and its zoom in steps of two.
	/// </summary>
	internal class BCamera
	{
		internal float zoom;
		internal XTransform transform = new XTransform();
		internal float field;

		internal void copyFrom(BCamera _from)
		{
			zoom = _from.zoom;
			transform.copyFrom(_from.transform);
			field = _from.field;
		}
	}
}
