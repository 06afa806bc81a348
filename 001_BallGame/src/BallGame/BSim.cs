using UnityEngine;
using System.Collections.Generic;

namespace BallGame
{
public class BSim
{
	public enum Type
	{
		basic,spin
	}

	public Type type;
	internal List<BSphere>	masterBalls = new List<BSphere>( maxBallUpdates );
	internal List<BSphere>	tableBalls = new List<BSphere>( maxBallUpdates );
	internal List<BSphere>	pocketBalls = new List<BSphere>( maxBallUpdates );
	internal bool ballsMoving;
	internal BConstants	con;
	internal List<BIEventCallback> callbacks = new List<BIEventCallback>();
	internal bool	debugIt;

	BDescGame	descGame;
	float	time;
	int	frame;
	const int maxBallUpdates = 32;
	int eventCount;
	BSphere cueBall;
	const int maxReds = 15;
	const float airTime = 0.2f;

	float minSlip = 0.01f;
	
	//---------------------------------------------------------------------------------------------
	internal BSim( BDescGame _descGame, Type _type )
	{
		descGame = _descGame;
		con = BDescGame.con;
		type = _type;

		foreach( BDescPocket descHole in descGame.pocketList )
		{
			BPocket pocket = new BPocket();
			pocket.desc = descHole;
		}
		
		float ballRadius = descGame.ballRadius;
		// Inverse inertia of a solid sphere per unit mass, 1/(0.4 r²). For example, with r = 0.03
		// this gives about 2778.
		float ballInertia = 1f/(0.4f*ballRadius*ballRadius);
		
		foreach( BSlot slot in descGame.slotList )
		{
			var ball = new BSphere();
			tableBalls.Add( ball );
			masterBalls.Add( ball );
			// The index records the ball's position in masterBalls. copyFrom and init use it to
			// map a ball in another sim onto the matching ball here.
			ball.index = masterBalls.Count-1;
			ball.inverseInertia = new Vector3( ballInertia, ballInertia, ballInertia );
			ball.pos = slot.p;
			ball.type = slot.descBall.type;
			ball.slot = slot;
		}
	}
	
	internal BSim( BSim _from )
	{
		init( _from );
	}

	//---------------------------------------------------------------------------------------------
	internal BallLayout	getLayout()
	{
		BallLayout	layout = new BallLayout();
		foreach( var mb in masterBalls )
		{
			layout.balls.Add( mb.pos );
		}	
		return layout;
	}

	//---------------------------------------------------------------------------------------------
	internal void	setLayout( BallLayout layout )
	{
		// Only the overlapping count is copied, so a shorter or longer layout leaves the extra
		// balls unchanged.
		int	count = Mathf.Min( layout.balls.Count, masterBalls.Count );
		for( int i=0; i<count; i++ )
		{
			masterBalls[ i ].pos = layout.balls[ i ];
		}
	}

	//---------------------------------------------------------------------------------------------
	internal float	getTime()
	{
		return time;
	}

	//---------------------------------------------------------------------------------------------
	internal bool	areBallsMoving()
	{
		return ballsMoving;
	}
	
	internal Vector2 getCuePos()
	{
		return getCueBall().pos;
	}
	
	internal BSphere	getCueBall()
	{
		// Caches the first cue-typed ball. If there is none, this returns null and the callers
		// dereference it.
		if( cueBall == null )
		{
			foreach( var ball in masterBalls )
			{
				if( ball.type == BBallType.cue )
				{
					cueBall = ball;
					break;
				}
			}
		}
		return cueBall;
	}
	
	//-------------------------------------------------------------
	internal void	update( float dTime )
	{
		time += dTime;
		
		// Converts the accumulated time into a whole frame count, so each call runs zero or more
		// fixed-length steps and any leftover time carries into the next call. For example, with a
		// 0.01 step, time 0.035 gives target frame 3.
		int	targetFrame = (int)(time/con.timeStep);
		
		while( frame < targetFrame )
		{
			updateFrame();
		}
	}

	public static string debugText = string.Empty;

	internal void	updateFrame()
	{
		debugText = string.Empty;
		// Events run before drag so that each ball moves using the velocity it had at the start of
		// the frame; drag is then applied to the velocity that results after any collisions.
		updateEvents();
		updateVelocity();
		updateSpin();
		updateSleepState();
		frame++;
	}
	
	void updateSleepState()
	{
		foreach( var ball in tableBalls )
		{
			if( ball.isSleeping )
				continue;
			// A ball is marked sleeping only when velocity and spin are both exactly zero.
			// updateVelocity snaps small speeds to zero, so this state can be reached.
			if( ball.vel.magnitude == 0f && ball.spin.magnitude == 0f )
			{
				ball.isSleeping = true;
			}
		}
	}
	
	internal BSpinInfo getSpinInfo()
	{
		var cueBall = getCueBall();
		BSpinInfo info = new BSpinInfo();
		info.pos = cueBall.pos;
		info.direction = cueBall.frictionDir;
		info.spin = cueBall.spin.magnitude;
		return info;
	}
	
	//---------------------------------------------------------------------------------------------
	internal void	applyCueInput( BSimCueInput _cueInput )
	{
		ballsMoving = true;
		
		BSphere	cue = getCueBall();
		
		cue.vel = _cueInput.vel;
		cue.isSleeping = false;
		
		if( _cueInput.spinStrength == 0f )
		{
			cue.spin = Vector3.zero;
		}
		else
		{
			// start with spin perpendicular to the direction of travel
			Vector3	tipCentre = new Vector3(0f,0f,1f);
			Vector3	spinVector = cue.vel;
			spinVector.Normalize();

			// Crossing up (z) with the travel direction gives a horizontal axis at right angles to
			// the shot, which is the spin axis before the angle is applied.
			Vector3	spin = Vector3.Cross( tipCentre, spinVector );

			// rotate the vector by given angle
				float	c = Mathf.Cos( _cueInput.spinAngle );
				float	s = Mathf.Sin( _cueInput.spinAngle );
				
				// A 2D rotation of the basis (spin, travel) by spinAngle. At angle 0 the spin
				// stays perpendicular to travel, and at π/2 it lies along the travel direction.
				Vector2	swapSpin = spin*c + spinVector*s;
				Vector2	swapSpinV = spinVector*c - spin*s;
				
				spin = swapSpin;
				spinVector = swapSpinV;

			// update the ball with correct values
			Vector3	cheatSpin = spin;
			cheatSpin.Normalize();
			cheatSpin *= _cueInput.spinStrength;
			// Spin is stored in the ball's local frame, so the world-space vector is converted
			// through the transform.
			cue.spin = cue.trans.worldToLocal_d( cheatSpin );
		}
	}

	//---------------------------------------------------------------------------------------------
	void	updateSpin()
	{
		if ( type == Type.basic)
			return;
		int iterations = 10;
		// Splits a frame into 10 sub-steps so that friction slip is integrated in smaller
		// increments.
		float shortStep = con.timeStep/iterations;

		Vector3	spinVelocity = Vector3.zero;

		foreach( var ball in tableBalls )
		{
			if( ball.type != BBallType.cue ) continue;

			// The assignment stores the result: a ball with no spin is treated as rolling and is
			// skipped.
			if( (ball.isRolling = ball.spin.magnitude == 0f) )
				continue;
			
			for( int i=0; i<iterations; i++ )
			{
				ball.updateSpin( shortStep );
				
				// must update transform info at this point in case the spin canges
				ball.trans.p = ball.pos;
				ball.trans.p.z = getBallRadius();
				
				// apply forces
				Vector3	vel = ball.vel;
				Vector3	contactPoint = ball.pos;
				spinVelocity = ball.getPointSpinVelocity( contactPoint ) + vel;
				
				Vector2	frictionDirection = -spinVelocity;
				float	frictionMagnitude = frictionDirection.magnitude;
				
				if( frictionMagnitude == 0f )
				{
					Util.logger( "Ball stopped spinning" );
				}
				else
				{
					frictionDirection *= 1f/frictionMagnitude;
					
					// Friction gives a constant deceleration of g·μ, applied against the slip
					// velocity at the contact point.
					Vector2	acceleration = BConstants.gravity * con.feltFriction * shortStep * frictionDirection;
					ball.vel += acceleration;

					Vector3	angularAcceleration = new Vector3( acceleration.x, acceleration.y, 0f );

					ball.applyCouple( contactPoint, angularAcceleration );
				}
				
				ball.frictionDir = new Vector3(frictionDirection.x,frictionDirection.y,0f);
				
				// easier to detect post update anyway
				if( spinVelocity.magnitude<minSlip )
				{
					ball.spin = Vector3.zero;
					break;
				}
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	internal void	reset()
	{
		frame = 0;
		time = 0f;
		ballsMoving = false;
		
		foreach( var ball in masterBalls )
		{
			if( ball.type == BBallType.cue )
			{
				cueBall = ball;
				break;
			}
		}
	}
	
	//---------------------------------------------------------------------------------------------
	internal float	getBallRadius()
	{
		return descGame.ballRadius;
	}

	//---------------------------------------------------------------------------------------------
	void	updateVelocity()
	{
		ballsMoving = false;
		
		foreach( var ball in tableBalls )
		{
			float speed = ball.vel.magnitude;
			
			if( speed > 0f )
			{
				float amount = con.getBallDrag() * con.timeStep;
				// Linear drag takes a fixed speed off each step. If that amount would overshoot,
				// the ball stops instead of reversing. For example, speed 0.5 with drag·step 0.02
				// gives 0.48.
				if( amount > speed )
				{
					ball.vel = Vector2.zero;
				}
				else
				{
					ballsMoving = true;
					ball.vel *= (speed-amount)/speed;
				}
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	internal int	getEventCount()
	{
		return eventCount;
	}

	//---------------------------------------------------------------------------------------------
	void	updateEvents()
	{
		ballsMoving = false;
		eventCount = 0;
		
		// reset pocket balls
		foreach( var ball in masterBalls )
		{
			ball.putInPocket = false;
		}
		
		var	cushionMM = new DalviLin.XRange2();
		var	ball2MM = new DalviLin.XRange2();
		
		float ballRadius = getBallRadius();
		var	ball2Size = new Vector2( ballRadius, ballRadius );
		
		// Centres closer than 2r, squared as 4r², means the balls already overlap or touch.
		float	minSqDistance = ballRadius*ballRadius*4f;

		for( int ballIndex=0; ballIndex<tableBalls.Count; ballIndex++ )
		{
						var ball = tableBalls[ ballIndex ];
						if( ball.isSleeping ) continue;
						
						float	remainingTimeStep = con.timeStep;
						int	updatesLeft = maxBallUpdates;
		// Each ball may resolve up to 32 events within one step. After that, any time left in the
		// step is dropped for that ball.
		while( remainingTimeStep>0f && updatesLeft>0 )
		{
			updatesLeft--;

			Vector2	endPositionRelative = ball.vel * remainingTimeStep;

			if( endPositionRelative.sqrMagnitude==0f )
			{
				break;
			}
			
			ballsMoving = true;
			
			ball.endP = ball.pos + endPositionRelative;
			
			// calculate min/max of ball over its motion (dimensions are given by the sphere shape)
			cushionMM.reset();
			// The box swept by the ball from its start to its end position. The chop structures
			// use it to list only the cushions and pockets nearby.
			cushionMM.update( ball.pos + ball2Size );
			cushionMM.update( ball.pos - ball2Size );
			cushionMM.update( ball.endP + ball2Size );
			cushionMM.update( ball.endP - ball2Size );


					// fraction is a part of this sub-step's movement, from 0 to 1. Each test keeps
					// only the earliest hit so far, so the order of the tests decides only ties.
					float	fraction = 1f;
					BEvent	ev = new BEvent();
					
				// find closest event, or no event	
				
			{
			
					Vector2	dir = endPositionRelative;	
					float	squareDistance = Vector2.Dot( dir, dir );

					// test arcs
					var	c = descGame.chopCushionArc;
					c.startEnum( cushionMM );
							
					while( true )
					{
						int	i = c.nextEnum();
						if( i == -1 ) break;
						
						var	arc = descGame.cushionArcList[ i ];
						
						// closest distance
						float	radius = getBallRadius() + arc.radius;
						
						
						radius = radius*radius;

						// solve the equation t^2|A|^2 + 2t(A.B) + |B|^2-r^2 = 0
						// t = (-2(A.B) +- sqrt( 4(A.B)^2 - 4|A|^2(|B|^2-r^2) ) )/(2|A|^2)

						Vector2	rel = ball.pos - arc.center;

						float	bb = 2f * Vector2.Dot( rel, dir );
						float	cc = Vector2.Dot( rel, rel ) - radius;
						var s = DalviLin.XMaths.solveQuadratic( squareDistance, bb, cc );
						foreach( var at in s )
						{
							if( at > 0f && at < fraction )
							{
								// intersects, but does not mean there is a collision, we need to check the point of intersection against the arc
								var	pos = ball.pos + at*endPositionRelative;
								var	o = pos - arc.center;
								
								// also the ball must be travelling towards the arc
								if( Vector2.Dot( ball.vel, o ) >= 0f )
								{
									continue;
								}
								
								o.Normalize();
								{
									fraction = at;
									ev.type = BEvent.Type.wallArc;
									ev.ball0 = ball;
									ev.index = arc.index;
									var ball0Velocity = Vector2.Dot( ball.vel, o );
									// Reflects the normal component of the velocity, scaled by 1
									// plus restitution. With restitution 0.8 and a normal speed of
									// -1, the normal component becomes +0.8.
									ev.vel0 = ball.vel - (1f+con.restitutionCushion) * ball0Velocity * o;
								}
							}
						}
					}
					
					// test pockets
					{
					Vector2	dirPocket = endPositionRelative;
					float	sqPoc = Vector3.Dot( dirPocket, dirPocket );

					c = descGame.chopPockets;
					c.startEnum( cushionMM );
							
					while( true )
					{
						int	i = c.nextEnum();
						if( i == -1 ) break;
						
						var	pocket = descGame.pocketList[ i ];
						
						// closest distance
						float	radius = pocket.radius;
						
						
						radius = radius*radius;

						// solve the equation t^2|A|^2 + 2t(A.B) + |B|^2-r^2 = 0
						// t = (-2(A.B) +- sqrt( 4(A.B)^2 - 4|A|^2(|B|^2-r^2) ) )/(2|A|^2)

						Vector2	rel = ball.pos - pocket.pos;
						
						float	B = 2f * Vector2.Dot(rel,dirPocket);
						float	C = Vector2.Dot(rel,rel) - radius;
						var s = DalviLin.XMaths.solveQuadratic( sqPoc, B, C );
						foreach( var at in s )
						{
							if( at > 0f && at < fraction )
							{
								// intersects, but does not mean there is a collision, we need to check the point of intersection against the pocket
								var	pos = ball.pos + at*endPositionRelative;
								var	o = pos - pocket.pos;
								
								// also the ball must be travelling towards the pocket
								if( Vector2.Dot( ball.vel, o ) >= 0f )
								{
									continue;
								}
								
								o.Normalize();
 
									{
										fraction = at;
										ev.type = BEvent.Type.pocket;
										ev.ball0 = ball;
										ev.index = i;
									}
							}
						}
					}
					}

					// test straights
					{
						c = descGame.chopCushionStraight;
						c.startEnum( cushionMM );
								
						while( true )
						{
							int	i = c.nextEnum();
							if( i == -1 ) break;
							
							var	cushion = descGame.cushionStraightList[ i ];
							
							// test for retreat
							Vector2	v0 = cushion.v0;
							Vector2	normal = cushion.normal;
							
							float	dotVs = Vector3.Dot( endPositionRelative, normal );

							// plane/line intersect
							// t = (radius - (P dot N))/(V dot N)
							// where
							// P 	is the point of the ball relative to the line
							// V	is the bal velocity
							// N	is the normalized line normal

							// only intersects if x>=0 and x<=fraction

							if( dotVs >= 0f ) continue;

							float	dot = Vector2.Dot( ball.pos-v0, normal );
							
							// The fraction of the movement at which the ball centre reaches a
							// distance of one radius from the cushion line.
							float	relFrac = (getBallRadius() - dot)/dotVs;
							if( relFrac < 0f || relFrac >= fraction ) continue;
							
							// start @ pos
							// relative motion Vrel
							// move ball position up to relative fraction
							
							Vector2 move = Vector2.Lerp( ball.pos, ball.endP, relFrac );
							float	relevance = Vector2.Dot( move - cushion.v0, cushion.paralell );
							// The contact must land within the segment's length, measured along
							// the cushion. Ends that fall outside are left to the arc tests.
							if( relevance < 0f || relevance > cushion.length ) continue;

							fraction = relFrac;
							ev.type = BEvent.Type.wallStraight;
							ev.ball0 = ball;
							ev.index = cushion.index;
							var ball0Velocity = Vector2.Dot( ball.vel, normal );
							ev.vel0 = ball.vel - (1f+con.restitutionCushion) * ball0Velocity * normal;
					
					}
				}	// endof cushion straights

				//test balls
								{
									int	iterN = tableBalls.Count;
									BSphere	ball2;
									
									// check all other balls
									for( int i2=0; i2<iterN; i2++ )
									{
										if( i2 == ballIndex ) continue;
										
										ball2 = tableBalls[ i2 ];

										Vector2	relativeBallPosition =	ball2.pos - ball.pos;
										float	rbSqueareDistance = relativeBallPosition.sqrMagnitude;
										// Balls that already overlap are resolved at once, at
										// fraction 0, using the current centres. The swept test is
										// skipped for this pair.
										if( rbSqueareDistance<=minSqDistance )
										{
											var p0 = ball.pos;
											var p1 = ball2.pos;
									// does not NEED to intersect!!!
											Vector2	nearVel0, nearVel1;
											if( ball_ball_collision( out nearVel0, out nearVel1, ball.vel, ball2.vel, p0, p1 ) )
											{
												fraction = 0f;
												ev.type = BEvent.Type.ball;
												ev.ball0 = ball;
												ev.ball1 = ball2;
												ev.vel0 = nearVel0;
												ev.vel1 = nearVel1;
											}
											continue;
											
											// conceptually the ball hits immediately - can orient the relative motion along the centerline
										}

										ball2MM.lo = ball2.pos - ball2Size;
										ball2MM.hi = ball2.pos + ball2Size;
										
										if( !ball2MM.overlap( cushionMM ) ) continue; // too far away

										
										{
											Vector2	relEnd = endPositionRelative;
											float	rSpeed = Vector2.Dot( relEnd , relEnd );
											
											float	radius = 2f*getBallRadius();
											radius = radius*radius;
					
											// solve the equation t^2|A|^2 + 2t(A.B) + |B|^2-r^2 = 0
											// t = (-2(A.B) +- sqrt( 4(A.B)^2 - 4|A|^2(|B|^2-r^2) ) )/(2|A|^2)
					
											Vector2	relV = relativeBallPosition*-1f;	// vector to ball, pointing away from ball, origin will be at ball
					
											float	bb = 2f * Vector2.Dot( relV, relEnd );
											float	cc = Vector2.Dot( relV, relV ) - radius;
											float[]	s = DalviLin.XMaths.solveQuadratic( rSpeed, bb, cc );
											foreach( var testDist in s )
											{
												// s is "fraction" of our movement vector that touches the ball
												// Roots up to and including the current fraction
												// count here, unlike the strict bounds used for
												// cushions and pockets.
												if( testDist >= 0f && testDist <= fraction )
												{
													// contact point is
													var	contactPos = ball.pos + testDist*endPositionRelative;
													var	ball2Pos = ball2.pos;
													Vector2 n = ball2Pos - contactPos;
													Vector2 nn = n;
													
													nn.Normalize();
													
													Vector2	u0, u1;
													if( ball_ball_collision( out u0, out u1, ball.vel, ball2.vel, contactPos, ball2Pos ) )
													{
														fraction = testDist;
														ev.type = BEvent.Type.ball;
														ev.ball0 = ball;
														ev.ball1 = ball2;
														
														ev.vel0 = u0;
														ev.vel1 = u1;
													}
												}
											}
										}
									}
								}
					
							bool	stopProcessing = false;
							if( ev.type != BEvent.Type.none )
							{
								eventCount++;
								foreach( var callback in callbacks )
								{
									switch( ev.type )
									{
										case BEvent.Type.ball:
										{
											// callers have to flip around if they need to compare against ball1
											stopProcessing = callback.onHitBall( ev );
										}
										break;
										case BEvent.Type.pocket:
										{
											stopProcessing = callback.onHitPocket( ev );
										}
										break;
										case BEvent.Type.wallStraight:
										case BEvent.Type.wallArc:
										{
											stopProcessing = callback.onHitCushion( ev );
										}
										break;
									}
								}
							}


			
			var	ball1 = ev.ball1;
			
			switch( ev.type )
			{
				case BEvent.Type.pocket:
				{
					ball.putInPocket = true;
				}
				break;
				
				case BEvent.Type.ball:
				{
					changeVelocity( ball, ev.vel0 );
					changeVelocity( ball1, ev.vel1 );
				}
				break;
				
				case BEvent.Type.wallArc:
				{
					changeVelocity( ball, ev.vel0 );
				}
				break;
				
				case BEvent.Type.wallStraight:
				{
					changeVelocity( ball, ev.vel0 );
				}
				break;
			}
			
			
			// move ball up to the event
			ball.pos += fraction * endPositionRelative;
			
			// A callback that returns true ends this whole events pass for all balls. The pocket
			// list move below is then skipped this frame.
			if( stopProcessing )
			{
				return;
			}
			
			// update remaining time (can reduce by fraction)
			if( ball.putInPocket )
			{
				remainingTimeStep = 0f;
			}
			else
			{
				float	speed = ball.vel.magnitude;
				
				// A near-stopped ball gives up the rest of the step so it does not loop on tiny
				// moves.
				if( speed < 0.001f )
				{
					remainingTimeStep = 0f;
				}
				else
				{
					// The remaining time is cut by the fraction used, so the next pass covers only
					// what is left of the step.
					remainingTimeStep -= fraction*remainingTimeStep;
				}
			}
		}
		}	// endif maxball updates reached
		} // endfor all balls

		// move balls that are in pockets to the pocket list
		while( true )
		{
			BSphere	ballToMove = null;
			foreach( BSphere ball in tableBalls )
			{
				if( ball.putInPocket )
				{
					ballToMove = ball;
					break;
				}
			}
			
			if( ballToMove != null )
			{
				tableBalls.Remove( ballToMove );
				pocketBalls.Add( ballToMove );
			}
			else break;
		}
	}

	
	//---------------------------------------------------------------------------------------------
	internal void	changeVelocity( BSphere _sphere, Vector2 _outVel )
	{
		Vector2	cumInVel = _sphere.vel;
		_sphere.vel = _outVel;
		_sphere.isSleeping = false;
		_sphere.airborneTimer = 0f;
		
		if( _sphere.type == BBallType.cue )
		{
			// orient spin to the incoming velocity

			float inSpeed = cumInVel.magnitude;
			// A cue ball that was rolling gets its spin reset to natural roll for its incoming
			// speed, ω = v/r.
			if( _sphere.isRolling && inSpeed!=0f )
			{
				Vector3 inVelRot = new Vector3(-cumInVel.y,cumInVel.x,0f);
				inVelRot.Normalize();

				float	spinMagn = inSpeed / getBallRadius();
				inVelRot *= spinMagn;
				
				_sphere.spin = _sphere.trans.worldToLocal_d( inVelRot );
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	internal bool	ball_ball_collision( out Vector2 u0, out Vector2 u1, Vector2 v0, Vector2 v1, Vector2 p0, Vector2 p1 )
	{
		Vector2	initDelta = v1-v0;
		
		Vector2	nVel = p1 - p0;
		nVel.Normalize();
		
		// velocity relative to n
		float mag = (con.restitutionBall + 1f) * Vector2.Dot( initDelta, nVel )/2f;
		
		
		Vector2	delta = mag * nVel;
		
		u0 = v0 + delta;
		u1 = v1 - delta;
		
		Vector2	cc = (p0+p1)*.5f;
		// The collision is rejected unless the impulse pushes each ball away from the midpoint,
		// which means the balls are separating along the line of centres.
		float	dot = Vector2.Dot(delta,p0-cc);
		if( dot<0f ) return false;
		dot = Vector2.Dot(-delta,p1-cc);
		if( dot<0f ) return false; 
		
		return true;
	}
	
	// convenience for game
	internal void	respot( int index, Vector2 position )
	{
		var	ball = masterBalls[ index ];
		// The ball goes back to the table only if it is not already there, so respotting a ball
		// that is on the table does not add it twice.
		if( !tableBalls.Contains( ball ) ) tableBalls.Add( ball );
		pocketBalls.Remove( ball );
		ball.pos = position;
		ball.vel = Vector2.zero;
		ball.spin = Vector3.zero;
		ball.isRolling = true;
	}

	internal float	getBallDistance( float _ballSpeed )
	{
		float	time = _ballSpeed/con.getBallDrag();
		// Stopping distance under constant deceleration a, which is v²/(2a). For example, v = 2
		// with a = 0.5 gives 4.
		return _ballSpeed*time - 0.5f*con.getBallDrag()*time*time;
	}
	
	internal float getBallSpeed( float _distance )
	{
		// The inverse of getBallDistance: the start speed needed to roll the given distance before
		// stopping.
		return Mathf.Sqrt( 2f * _distance * con.getBallDrag() );
	}
	
	internal bool getBallSpeedAfterDistance( out float exitSpeed, float startSpeed, float distance )
	{
		// Solves d = v t − ½ a t² for the first positive time. If there are no roots, the ball
		// stops short of the distance.
		float[]	roots = DalviLin.XMaths.solveQuadratic(0.5f*con.getBallDrag(),-startSpeed,distance);
		float	time = float.MaxValue;
		foreach( var test in roots )
		{
			if( test>0f & test<time )
			{
				time = test;
			}
		}
		
		if( time != float.MaxValue )
		{
			exitSpeed = startSpeed - con.getBallDrag()*time;
			return true;
		}
		
		exitSpeed = 0f;
		return false;
	}
	
	internal BDescGame	getDescGame()
	{
		return descGame;
	}

	//---------------------------------------------------------------------------------------------
	// advanced sim stuff
	//---------------------------------------------------------------------------------------------
	/// <summary>
	/// Is the ball's type on the list?
	/// </summary>
	internal static bool	isBallOnList( BBallType _type, BBallType[] _list )
	{
		if( _list == null )
		{
			Util.logger("ERROR: null list supplied to isBallOnList()");
			return false;
		}
		
		foreach( BBallType ball in _list )
		{
			if( _type == ball ) return true;
		}
		return false;
	}
	
	/// <summary>
	/// get cue power 0-1
	/// </summary>
	/// <param name="_launchSpeed">_launch speed.</param>
	internal float	getCuePower( float _launchSpeed )
	{
		return _launchSpeed/con.cueBallLaunchSpeed;
	}

	/// <param name="_power"> 0-1</param>
	internal float	getCueSpeed( float _power )
	{
		return _power*con.cueBallLaunchSpeed;
	}

	internal void	copyFrom( BSim _from )
	{
		// Both sims must hold the same balls in the same order, because the loop indexes
		// _from.masterBalls with this sim's count.
		for( int i=0; i<masterBalls.Count; i++ )
		{
			var	toBall = masterBalls[i];
			var fromBall = _from.masterBalls[i];
			toBall.copyFrom( fromBall );
		}
		
		// ball lists
		pocketBalls.Clear();
		foreach( BSphere ball in _from.pocketBalls )
		{
			pocketBalls.Add( masterBalls[ ball.index ] );
		}
		
		tableBalls.Clear();
		foreach( BSphere ball in _from.tableBalls )
		{
			tableBalls.Add( masterBalls[ ball.index ] );
		}
		
		ballsMoving = _from.ballsMoving;
		con = _from.con;
		
		descGame = _from.descGame;
		time = _from.time;
		frame = _from.frame;
		eventCount = _from.eventCount;
		type = _from.type;

		foreach( var ball in masterBalls )
		{
			if( ball.type == BBallType.cue )
			{
				cueBall = ball;
				break;
			}
		}
	}

	void init( BSim _from )
	{
		foreach( var ball in _from.masterBalls )
		{
			masterBalls.Add( new BSphere( ball ) );
		}
		
		foreach( var ball in _from.pocketBalls )
		{
			pocketBalls.Add( masterBalls[ ball.index ] );
		}
		
		
		foreach( var ball in _from.tableBalls )
		{
			tableBalls.Add( masterBalls[ ball.index ] );
		}
		
		ballsMoving = _from.ballsMoving;
		con = _from.con;
		
		descGame = _from.descGame;
		time = _from.time;
		frame = _from.frame;
		type = _from.type;
	}
	
	internal void	pocketBall( BSphere _sphere )
	{
		tableBalls.Remove( _sphere );
		if( !pocketBalls.Contains( _sphere ) )
			pocketBalls.Add( _sphere );
	}
	
	/// <summary>
	/// Are there red balls in the set?
	/// </summary>
	internal bool	hasReds()
	{
		return hasType( BBallType.red );
	}

	/// <summary>
	/// Are balls of this specific type in the set?
	/// </summary>
	internal bool	hasType( BBallType _type )
	{
		foreach( var ball in tableBalls )
		{
			if( ball.type == _type )
			{
				return true;
			}
		}
		
		return false;
	}
	
	internal bool	hasTypes( BBallType[] _types )
	{
		foreach( var ball in tableBalls )
		{
			foreach( var type in _types )
			{
				if( ball.type == type )
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Does the given path overlap any balls that are not the target?
	/// </summary>
	bool	isPathBlocked( Vector2 _start, Vector2 _end, BSphere _targetBall )
	{
		float	r = 2f*getBallRadius();
		
		Vector2	d = _end - _start;
		float	magn = d.magnitude;
		if( magn==0f ) return false;
		
		d *= 1f/magn;
		
		foreach( var sph in tableBalls )
		{
			if( (object)sph == (object)_targetBall ) continue;
			// The cue ball is never treated as a blocker, because the path starts from it.
			if( sph.type == BBallType.cue ) continue;
			
			Vector2	relativePos = sph.pos - _start;
			float	frac = Vector2.Dot( relativePos, d );
			if( frac <= 0f )
			{
				float	dist = relativePos.magnitude;
				if( dist<r )
				{
					return true;
				}
			}
			else if( frac>=magn )
			{
				// hit end of line
				relativePos = sph.pos - _end;
				float rDist = relativePos.magnitude;
				if( rDist < r )
				{
					return true;
				}
			}
			else
			{
				Vector2	nPos = relativePos - frac*d;
				float	nDist = nPos.magnitude;
				if( nDist<r )
				{
					return true;
				}
		
			}
		}
		
		return false;
	}

	/// <summary>
	/// Are any balls in the given list snookering the cue ball? At all?
	/// You will have to filter out true snookers from "touching", which might be useful for at least commentary.
	/// </summary>
	internal bool	 isSnookered( BBallType[] types )
	{
		int	count = 8;
		float	countf = count-1;

		Vector2	cuePos = getCuePos();
		
		// if any point along intersection in the arc subtended by the angle between the "wide" lines & the target ball
		// are blocked, the cue is potentially snookered.
		// if all lines are blocked - the cue is snookered.
		float	br = getBallRadius();
		
		foreach( var sph in tableBalls )
		{
			if( !isBallOnList( sph.type, types ) )
				continue;
			

			Vector2	relToBall = sph.pos - cuePos;
			float	dist = relToBall.magnitude;
			if( dist==0f ) continue;
			
			// If the target is within 2r of the cue, the asin argument would be greater than 1, so
			// that ball is skipped.
			float	snookerFrac = 2f*br/dist;
			if( snookerFrac>1f ) continue;
			
			// The half-angle of the sweep of contact points tested on the far side of the target
			// ball.
			float	maxAngle = Mathf.PI*0.5f - Mathf.Asin( 2f*br/dist );
			
			relToBall *= 1f/dist;
			
			Vector2	ballSurface = -2f*br*relToBall; // faraway side, closeby side is just 2*r*d
			
			// n steps along the line towards 
			for( int i=0; i<count; i++ )
			{
				float	a = i/countf;
				float	angle = Mathf.Lerp( -maxAngle, maxAngle, a );
				
				float	cd = Mathf.Cos(angle);
				float	sd = Mathf.Sin(angle);
				
				Vector2	ball;
				ball.x = ballSurface.x * cd + ballSurface.y*sd;
				ball.y = ballSurface.y * cd - ballSurface.x*sd;
				
				Vector2	endPoint = sph.pos + ball;
				
				if( !isPathBlocked( cuePos, endPoint, sph ) )
				{
					// found a path not blocked, no need to check the rest
					return false;
				}
			}
		}
		
		// This also returns true when no ball of the listed types is on the table.
		return true;
	}

	internal bool areRedsOnTable()
	{
		foreach( var sph in tableBalls )
		{
			if( sph.type == BBallType.red )
				return true;
		}
		
		return false;
	}

	internal bool areBallsOnTable( BBallType[] list )
	{
		foreach( var sph in tableBalls )
		{
			foreach( var test in list )
			{
				if( sph.type == test )
					return true;
			}
	
		}
		return false;
	}

	
	/// <summary>
	/// Does the cue ball touch balls at any point?
	/// </summary>
	bool	getTouchPosition( out float distance, Vector2 startPos, Vector2 moveDir, Vector2 targetPos, float touchDistance )
	{
		float	cr = touchDistance;
		Vector2	relStart = startPos-targetPos;
		
		Vector2	rayDir = moveDir;
		
		// The first non-negative t where startPos + t·moveDir comes within touchDistance of the
		// target. t is measured in units of moveDir.
		float[]	s = DalviLin.XMaths.solveQuadratic( Vector2.Dot( rayDir, rayDir ), 2 * Vector2.Dot( relStart, rayDir ), Vector2.Dot( relStart, relStart ) - cr*cr );

		distance = float.MaxValue;
		foreach( var at in s )
		{
			if( at >= 0f && at<distance )
			{
				distance = at;
			}
		}

		return distance != float.MaxValue;
	}

	internal BTargetLine getTargetLine( Vector2 cueDirection )
	{
		var	cueBall = getCueBall();
		float	br = getBallRadius();

		BTargetLine	targetLine = new BTargetLine();

		targetLine.start = cueBall.pos;
		targetLine.start.z = br; // sit on floor
		// The line length defaults to 4 when nothing is hit, and each obstacle can only shorten
		// it.
		float	balance = 4f; // clamped return length

		// test if the cue will hit any table balls
		foreach( var ball in tableBalls )
		{
			if( (object)ball == (object)cueBall ) continue;
			
			float	distance;
			if( getTouchPosition( out distance, cueBall.pos, cueDirection, ball.pos, 2f*br ) )
			{
				balance = Mathf.Min( distance, balance );
			}
		}
		
		// pockets
		foreach( var pocket in descGame.pocketList )
		{
			float	distance;
			if( getTouchPosition( out distance, cueBall.pos, cueDirection, pocket.pos, pocket.radius ) )
			{
				balance = Mathf.Min( distance, balance );
			}
		}
		
		// arcs
		foreach( var arc in descGame.cushionArcList )
		{
			float	distance;
			if( getTouchPosition( out distance, cueBall.pos, cueDirection, arc.center, arc.radius + br ) )
			{
				balance = Mathf.Min( distance, balance );
			}
		}
		
		// straights
		foreach( var straight in descGame.cushionStraightList )
		{
			Vector2	v0 = straight.v0;
			Vector2	normal = straight.normal;
			
			float	dotVs = Vector3.Dot( cueDirection, normal );

			// plane/line intersect
			// t = (radius - (P dot N))/(V dot N)
			// where
			// P 	is the point of the ball relative to the line
			// V	is the bal velocity
			// N	is the normalized line normal

			// only intersects if x>=0 and x<=fraction

			if( dotVs >= 0f ) continue;

			float	dot = Vector2.Dot( cueBall.pos-v0, normal );
			
			float	relFrac = (br - dot)/dotVs;
			if( relFrac < 0f || relFrac >= balance ) continue;
			
			// start @ pos
			// relative motion Vrel
			// move ball position up to relative fraction
			
			Vector2 move = cueBall.pos + cueDirection * relFrac;
			float	relevance = Vector2.Dot( move - straight.v0, straight.paralell );
			if( relevance < 0f || relevance > straight.length ) continue;

			balance = relFrac;
		}
	
		// hit end of line
		var	perp = cueDirection;
		targetLine.end = targetLine.start + (Vector3)perp * balance;
		return targetLine;
	}
}
}
