using DalviLin;
using UnityEngine;

namespace BallGame
{
	public class BDescPocket
	{
		internal Vector2 pos;
		internal float radius;
		internal DalviLin.BezPath exitPath;
		internal float exitPathLength;

		internal Vector2[] cornerCenter = new Vector2[2];
		internal float[] cornerRadius = new float[2];
		
		// will the ball pocket, when travelling from _ballStartPos along _ballMoveDir, potentially bouncing off the corners up to _maxBounces
		private bool willPocket(Vector2 _ballStartPos, Vector2 _ballMoveDir, float _ballRadius, int _maxBounces)
		{
			for (int bounceCount = 0; bounceCount < _maxBounces; bounceCount++)
			{
				float earliestImpact_dist = float.MaxValue;
				int earliestImpact_cornertype = -1;
				
				// test each corner in turn
				for (int t = 0; t < 2; t++)
				{
					// Ball and corner touch when their centres are the summed radii apart, so the
					// corner is grown by the ball radius and the ball treated as a point.
					float r = _ballRadius + cornerRadius[t];

					Vector2 E = _ballStartPos - cornerCenter[t];
					// a is 1 only because _ballMoveDir is expected to be unit length; otherwise
					// the roots are not distances.
					float a = 1f;
					float b = 2f * Vector2.Dot(E, _ballMoveDir);
					float c = Vector2.Dot(E, E) - r * r;

					float[] t0t1 = XMaths.solveQuadratic(a,b,c);
					foreach (float impact_dist in t0t1)
					{
						// The 1e-3 floor skips the corner just bounced off, whose contact lies at
						// distance zero from the new start point.
						if (impact_dist >= 1e-3f && impact_dist < earliestImpact_dist)
						{
							// valid collision
							earliestImpact_dist = impact_dist;
							earliestImpact_cornertype = t;
						}
					}
				}
				// test pocket too
				{
					Vector2 E = _ballStartPos - pos;
					float a = 1f;
					float b = 2f * Vector2.Dot(E, _ballMoveDir);
					float c = Vector2.Dot(E, E) - radius * radius;

					float[] t0t1 = XMaths.solveQuadratic(a,b,c);
					foreach (float impact_dist in t0t1)
					{
						// Only the pocket centre's radius is used, not grown by the ball radius,
						// so the ball's centre must reach the pocket circle.
						if (impact_dist >= 0f && impact_dist < earliestImpact_dist)
						{
							// valid collision, and no other corners have been hit => it'll be pocketed
							return true;
						}
					}
				
				}
				
				// No corner hit and no pocket hit means the line passes clear of both.
				if (earliestImpact_dist != float.MaxValue)
				{
					// bounce at earliestImpact_dist, off the corner earliestImpact_cornertype
					_ballStartPos = _ballStartPos + _ballMoveDir * earliestImpact_dist;
					Vector2 wallPlaneNormal = _ballStartPos - cornerCenter[earliestImpact_cornertype];
					wallPlaneNormal.Normalize();
					// Mirror reflection about the contact normal, e.g. direction (1,0) on normal
					// (-1,0) becomes (-1,0).
					_ballMoveDir = _ballMoveDir - 2 * Vector2.Dot(_ballMoveDir, wallPlaneNormal) * wallPlaneNormal;
				}
				else
				{
					// the ball is destined to miss the pocket
					return false;
				}
			}
			// Running out of bounces counts as a miss.
			return false;
		}

		/// <summary>
		/// Puts the aim point on a line from the ball grazing the nearer corner on the side facing
		/// the other corner; the point lies one tanline length from the ball.
		/// </summary>
		public bool getAimPosition(out Vector2 aimPosition, Vector2 _ballPos, float _ballRadius)
		{
			aimPosition = Vector2.zero;
			
			// find the corner that is closest to the ball
			float dist0, dist1;
			dist0 = (_ballPos - cornerCenter[0]).magnitude;
			dist1 = (_ballPos - cornerCenter[1]).magnitude;
			int corner_i, corner_j;
			if (dist0 < dist1)
			{
				corner_i = 0;
				corner_j = 1;
			}
			else
			{
				corner_i = 1;
				corner_j = 0;
			}
			
			// get the direction to the center of this corner
			Vector2 tanlineVector = cornerCenter[corner_i] - _ballPos;
			float tanlineLength = tanlineVector.magnitude;
			if (tanlineLength == 0f)
			{
				// the ball is inside the corner already !!
				return false;
			}
			
			// work out the angle theta between these two directions
			float sinTheta = (cornerRadius[corner_i] + _ballRadius) / tanlineLength;
			// A ratio above 1 means the ball overlaps the grown corner and no tangent exists.
			if (sinTheta < -1f || sinTheta > 1f)
			{
				// out of reach
				return false;
			}
			
			float theta = Mathf.Asin(sinTheta);
			
			// we have the corner, and the angle - we need to work out which direction this angle should be applied
			Vector2 tanlineNormal = new Vector2(tanlineVector.y, -tanlineVector.x);
			Vector2 checkVector = cornerCenter[corner_j] - _ballPos;
			// The sign of theta picks the tangent side that swings toward the other corner, into
			// the pocket mouth.
			if (Vector2.Dot(checkVector, tanlineNormal) < 0f)
			{
				// rotate clockwise
				theta *= -1f;
			}
		
			// now rotate tanlineVector by theta
			float cos = Mathf.Cos(theta);
			float sin = Mathf.Sin(theta);
			Vector2 aimDirection;
			aimDirection.x = tanlineVector.x * cos + tanlineVector.y * sin;
			aimDirection.y = tanlineVector.y * cos - tanlineVector.x * sin;
			
			// done !
			aimPosition = _ballPos + aimDirection;
			return true;
		}

		public bool getAimDirection(out Vector2 direction, Vector2 cueBallPos, float cueBallRadius, float angleAccuracy)
		{
			direction = Vector2.zero;
			
			// find the corner that is closest to the ball
			float dist0, dist1;
			dist0 = (cueBallPos - cornerCenter[0]).magnitude;
			dist1 = (cueBallPos - cornerCenter[1]).magnitude;
			int corner_i, corner_j;
			if (dist0 < dist1)
			{
				corner_i = 0;
				corner_j = 1;
			}
			else
			{
				corner_i = 1;
				corner_j = 0;
			}
			
			// get the direction to the center of this corner
			Vector2 tanlineVector = cornerCenter[corner_i] - cueBallPos;
			float tanlineLength = tanlineVector.magnitude;
			if (tanlineLength == 0f)
			{
				// the ball is inside the corner already !!
				return false;
			}
			
			// work out the angle theta between these two directions
			float sinTheta = (cornerRadius[corner_i] + cueBallRadius) / tanlineLength;
			if (sinTheta < -1f || sinTheta > 1f)
			{
				// out of reach
				return false;
			}
			
			float theta = Mathf.Asin(sinTheta);
			
			// we have the corner, and the angle - we need to work out which direction this angle should be applied
			Vector2 tanlineNormal = new Vector2(tanlineVector.y, -tanlineVector.x);
			Vector2 checkVector = cornerCenter[corner_j] - cueBallPos;
			if (Vector2.Dot(checkVector, tanlineNormal) < 0f)
			{
				// rotate clockwise
				theta *= -1f;
			}
		
			// now rotate tanlineVector by theta
			float cos = Mathf.Cos(theta);
			float sin = Mathf.Sin(theta);
			Vector2 aimDirection;
			aimDirection.x = tanlineVector.x * cos + tanlineVector.y * sin;
			aimDirection.y = tanlineVector.y * cos - tanlineVector.x * sin;
			aimDirection.Normalize();

			{
				// will the ball avoid the corner ?
				if (!willPocket(cueBallPos, aimDirection, cueBallRadius, 3))
				{
					return false;
				}
			}
			
			// now rotate it by a fraction of the accuracy in the correct direction
			float newTheta = theta;
			if (theta > 0)
			{
				newTheta += angleAccuracy;
			}
			else
			{
				newTheta -= angleAccuracy;
			}
			cos = Mathf.Cos(newTheta);
			sin = Mathf.Sin(newTheta);
			Vector2 newAimDirection;
			newAimDirection.x = tanlineVector.x * cos + tanlineVector.y * sin;
			newAimDirection.y = tanlineVector.y * cos - tanlineVector.x * sin;

			{
				float a,b,c;
				Vector2 offset = cueBallPos - cornerCenter[corner_j];
				float R = cueBallRadius + cornerRadius[corner_j];

				// newAimDirection is not normalized, so a uses its squared length and the root is
				// a multiple of that vector.
				a = newAimDirection.sqrMagnitude;
				b = 2f * Vector2.Dot(offset, newAimDirection);
				c = offset.sqrMagnitude - R*R;
				
				float[] t0t1 = XMaths.solveQuadratic(a,b,c);
				if (t0t1 != null)
				{
					float earliestImpact = float.MaxValue;
					foreach (float i in t0t1)
					{
						if (i < earliestImpact && i > 0)
							earliestImpact = i;
					}
					if (earliestImpact != float.MaxValue)
					{
						Vector2 intersection = cueBallPos + newAimDirection * earliestImpact;
						// we have a collision with the other corner
						Vector2 wallPlaneNormal = intersection - cornerCenter[corner_j];
						wallPlaneNormal.Normalize();
						Vector2 bounceDirection = newAimDirection - 2 * Vector2.Dot(newAimDirection, wallPlaneNormal) * wallPlaneNormal;
		
						// Rejects the shot when the bounce off the far corner heads away from the
						// pocket centre.
						if (Vector2.Dot(pos - intersection, bounceDirection) < 0)
						{
							// bounced direction does not pass through the pocket
							return false;
						}
					}
				}
			}
			
			// Aims midway between the grazing tangent and the far edge, leaving half the accuracy
			// as margin each side.
			float avgCos = (newTheta + theta)*0.5f;
			cos = Mathf.Cos(avgCos);
			sin = Mathf.Sin(avgCos);
			
			direction.x = tanlineVector.x * cos + tanlineVector.y * sin;
			direction.y = tanlineVector.y * cos - tanlineVector.x * sin;
			direction.Normalize();

			// done !
			return true;
		}
		
	}
}
