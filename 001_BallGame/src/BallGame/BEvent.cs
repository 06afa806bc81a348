/*
 * Records one event's kind, up to two spheres, two velocity vectors, and a wall or pocket index.
 */
using UnityEngine;

namespace BallGame
{
	internal class BEvent
	{
		internal enum Type {none, wallStraight, ball, wallArc, pocket};
		internal Type type = Type.none;
		internal BSphere ball0 = null;
		internal BSphere ball1 = null;
		internal Vector2 vel0 = Vector2.zero;
		internal Vector2 vel1 = Vector2.zero;
		// WallStraight, WallArc, Pocket: wall or pocket index
		internal int index = 0;
	}
}
