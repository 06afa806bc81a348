using UnityEngine;
using DalviLin;

namespace BallGame
{
	/// <summary>
	/// A ball in the simulation. Spin is the angular velocity in the ball's own frame, trans.
	/// </summary>
	internal class BSphere
	{
		internal int index;
		internal Vector2 pos;
		internal Vector2 vel;
		internal Vector3 spin;
		internal Vector3 inverseInertia;
		internal BBallType type;
		internal BSlot slot;
		internal bool isSleeping;
		internal bool isRolling = true;
		internal Vector3 frictionDir;
		internal XTransform trans = new XTransform();
		internal bool putInPocket;
		internal Vector2 endP;
		internal float airborneTimer;

		internal BSphere()
		{
		}

		internal BSphere(BSphere _from)
		{
			copyFrom(_from);
		}

		internal void copyFrom(BSphere _from)
		{
			index = _from.index;
			pos = _from.pos;
			vel = _from.vel;
			spin = _from.spin;
			inverseInertia = _from.inverseInertia;
			type = _from.type;
			slot = _from.slot;
			isSleeping = _from.isSleeping;
			isRolling = _from.isRolling;
			frictionDir = _from.frictionDir;
			trans.copyFrom(_from.trans);
			putInPocket = _from.putInPocket;
			endP = _from.endP;
			airborneTimer = _from.airborneTimer;
		}

		/// <summary>
		/// Turns the ball's frame by its spin over _dt.
		/// </summary>
		internal void updateSpin(float _dt)
		{
			Vector3 axis = trans.localToWorld_d(spin);
			float angle = axis.magnitude * _dt;
			if (angle == 0f)
			{
				return;
			}
			// rotateAboutAxis turns the other way round its axis to the spin's right-hand sense
			trans.y = XMaths.rotateAboutAxis(trans.y, axis, -angle);
			trans.z = XMaths.rotateAboutAxis(trans.z, axis, -angle);
			trans.normalize();
		}

		/// <summary>
		/// The velocity that the spin gives a point of the ball, in world space.
		/// </summary>
		internal Vector3 getPointSpinVelocity(Vector3 _worldPoint)
		{
			return Vector3.Cross(trans.localToWorld_d(spin), _worldPoint - trans.p);
		}

		/// <summary>
		/// Changes the spin by an impulse, per unit mass, applied at a point of the ball.
		/// </summary>
		internal void applyCouple(Vector3 _worldPoint, Vector3 _impulse)
		{
			Vector3 torque = Vector3.Cross(_worldPoint - trans.p, _impulse);
			Vector3 change = new Vector3(torque.x * inverseInertia.x, torque.y * inverseInertia.y, torque.z * inverseInertia.z);
			spin += trans.worldToLocal_d(change);
		}
	}
}
