/*
 * Pairs a table position with the ball description; the BSim constructor creates one ball per
 * slot.
 */
using UnityEngine;

namespace BallGame
{
public class BSlot
{
	public Vector2 p;
	public BDescBall descBall;

	// temp vars
	public bool mark;
}
}
