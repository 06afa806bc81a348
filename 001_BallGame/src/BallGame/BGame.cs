/*
 * Runs one table's game on top of a physics simulation, keeping logical balls, render balls,
 * pockets and cameras in step with it. The constructor builds pockets, balls and cameras from a
 * table description and registers itself for the simulation's collision callbacks, which queue
 * sound events and start the exit animation of pocketed balls. Each update clears the sounds,
 * applies player input (shooting, aiming, zoom, camera changes, dragging a ball), steps the
 * simulation, advances pocketed balls at a fixed time step, tells the referee when motion stops,
 * and then refreshes render balls and cameras. A shot takes two calls: input sets the cue input
 * and raises the animation flag, and only onCueAnimationFinished applies it to the simulation. A
 * second simulation, copied from the main one on demand, predicts the cue ball path without
 * touching play, and the referee must be assigned before update runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BallGame
{

// A representation of a specific instance of the table
// The win/lose state is managed by the referee
internal class BGame : BIEventCallback
{


/// <summary>
/// Set in the constructor to the last master ball whose description type is cue; the cue camera,
/// aiming and path prediction all read it.
/// </summary>
internal BBall cueBall = null;
internal BReferee referee = null;

/// <summary>
/// Indexed like sim.masterBalls, since each ball's index is its position in that list; each ball
/// sits in exactly one of the two lists below, moved by startPocketMotion and moved back by
/// updateRenderBalls.
/// </summary>
internal List<BBall> ballList = new List<BBall>();
internal List<BBall> ballsOnTable = new List<BBall>();
internal List<BBall> ballsInPockets = new List<BBall>();

const int maxBallUpdates = 32;
/// <summary>
/// True while the player holds a grabbed ball, so the grab start position is recorded only on the
/// first held frame.
/// </summary>
bool isMovingBall = false;

internal BInput input = new BInput();

List<BRenderBall> renderBalls = new List<BRenderBall>();
/// <summary>
/// Camera target while a ball is dragged or balls are moving, set when a grab starts and when a
/// shot is fired.
/// </summary>
private Vector3 startBallMovePosition = Vector3.zero;

List<BCamera> cameraList = new List<BCamera>();

internal BShape tableArea = new BShape();

// the simulation is a tool to make the logic work

private BDescGame descGame;
/// <summary>
/// Main simulation that play and the pocket callbacks run on.
/// </summary>
internal BSim sim;
/// <summary>
/// Scratch copy used only by getCueBallPath to predict the shot.
/// </summary>
internal BSim pathSim;

    internal BGame()
    {
    }

    /// <summary>
    /// Order matters: pockets come first so callback indexes match, the cue ball must be known
    /// before setCamera(0), and pathSim is copied last from the reset simulation.
    /// </summary>
    internal BGame(
		BDescGame _descGame, 
		List<DalviLin.XTransform> _fixedCameras, 
		DalviLin.XDice _dice,
		BSim.Type _simType)
	{
        // Built in the same order as the description's pocket list, so the pocket index carried by
        // a pocket event picks the right BPocket.
        foreach(BDescPocket p in _descGame.pocketList) {
            BPocket pocket = new BPocket();
            pocket.desc = p;
            pocketList.Add(pocket);
        }

        BPlan.calls = 0;
		// Static, so every instance shares the constants read here.
		con = BDescGame.con;
		fixedCameras = _fixedCameras;
		descGame = _descGame;
		sim = new BSim(_descGame, _simType);
		sim.callbacks.Add(this);
		// The loop index links a BBall, its render ball and sim.masterBalls[i].
		for(int i = 0; i < sim.masterBalls.Count; i++) {
			BSphere simSphere = sim.masterBalls[i];
			BBall ball = new BBall();
			ballList.Add(ball);
			ball.index = i;
			ball.desc = simSphere.slot.descBall;
			ball.slot = simSphere.slot;

			if(ball.desc.type == BBallType.cue) {
                cueBall = ball;
			}

		}

		foreach(BBall ball in  ballList) {
			ballsOnTable.Add(ball);
			BRenderBall renderBall = new BRenderBall();
			renderBall.ball = ball;
			renderBall.desc = ball.desc;
			renderBall.transform.randomOrientation(_dice);
			// Gives updateRenderBalls a valid previous transform on its first call.
			renderBall.lastTransform = new DalviLin.XTransform(renderBall.transform);
			ball.renderBall = renderBall;
			renderBalls.Add(renderBall);
		}

		sim.reset();


		// Cameras 0, 1 and 3 are driven by updateCameras; slot 2 is created but receives no update
		// there. A zoom of -4 scales the cue view radius by 2^4 = 16.
		for(int i = 0; i < 4; i++) {
			BCamera cam = new BCamera();
			cameraList.Add(cam);
			cam.zoom = -4f;
		}

        // Needs cueBall set, since it makes the cue ball the zoom ball.
        setCamera(0);

        makeTableArea();

        pathSim = new BSim(sim);

    }

    internal BallLayout getLayout() {
        return sim.getLayout();
    }
    internal void setLayout(BallLayout layout) {
        sim.setLayout(layout);
    }

	public bool onHitCushion(BEvent fEvent) {
		// no change to velocity
		return false;
	}

	public bool onHitBall(BEvent fEvent) {

		// introduces a sound

		if(soundEventList.Count < maxSoundEvents) {
			// Volume grows with the change between ball0's velocity and the event's vel0, relative
			// to full launch speed; with launch speed 4, a change of 2 gives 0.5 and a change of 6
			// is clamped to 1.
			Vector2 velDiff = fEvent.ball0.vel - fEvent.vel0;
			float velDiffMag = velDiff.magnitude;
			float volume = velDiffMag / con.cueBallLaunchSpeed;
			volume = Mathf.Clamp01(volume);

			BSoundEvent cueEvent = new BSoundEvent(BSoundEvent.Type.ballBall, volume);
			soundEventList.Add(cueEvent);
		}
		// no change to velocity
		return false;
	}
	public bool onHitPocket(BEvent fEvent) {
		// introduces a sound
		if(soundEventList.Count < maxSoundEvents) {
			// At most maxSoundEvents sounds are queued per update, because update clears the list
			// each frame.
			BSoundEvent cueEvent = new BSoundEvent(BSoundEvent.Type.ballPocket, 1.0f);
			soundEventList.Add(cueEvent);
		}

		// The sphere index maps to ballList and the event index to pocketList; the ball's current
		// position and speed seed its exit animation.
		BSphere s = fEvent.ball0;
		BBall b = ballList[s.index];
		BPocket p = pocketList[fEvent.index];
		startPocketMotion(b, p, s.pos, s.vel);
		return false;
	}

	/// <summary>
	/// Moves each straight cushion out along its normal by one ball radius and chains the results
	/// into a closed loop; it reads edgeList[0], so the cushion list must not be empty.
	/// </summary>
	void makeTableArea() {

		List<EdgeData> edgeList = new List<EdgeData>();
		foreach (BCushionStraight c in descGame.cushionStraightList)
		{
			EdgeData edge = new EdgeData();
			edge.v[0] = c.v0 + c.normal * getBallRadius();
			edge.v[1] = c.v1 + c.normal * getBallRadius();
			edgeList.Add(edge);
		}

		BShapeLine shape = new BShapeLine();
		shape.loop = true;
		tableArea.lineList.Add(shape);
		shape.points.Add(edgeList[0].v[0]);
		shape.points.Add(edgeList[0].v[1]);
		edgeList.RemoveAt(0);
		// Greedy walk: among the remaining edges, find the endpoint nearest the last point, append
		// it unless it coincides exactly, then append that edge's other end, so an edge matched at
		// v[1] is walked reversed.
		while(edgeList.Count > 0) {
			Vector2 last = shape.points[shape.points.Count-1];
			// find the edge end closest to the last point
			int bestEdge = -1;
			int bestIndex = -1;
			float closest = float.MaxValue;
			for(int i = 0; i < edgeList.Count; i++) {
				for(int j = 0; j < 2; j++) {
					Vector2 d = last-edgeList[i].v[j];
					float dst = d.magnitude;
					if(dst < closest) {
						closest = dst;
						bestEdge = i;
						bestIndex = j;
					}
				}
			}
			if(closest != 0.0f) {
				shape.points.Add(edgeList[bestEdge].v[bestIndex]);
			}
			shape.points.Add(edgeList[bestEdge].v[1-bestIndex]);
			edgeList.RemoveAt(bestEdge);

		}
	}

	internal float getBallRadius()
	{
		return descGame.ballRadius;
	}

	/// <summary>
	/// Counts a pocketed ball whose exit animation has not finished as moving, so the referee is
	/// not told play stopped while balls still roll into a pocket.
	/// </summary>
	internal bool areBallsMoving() {
		// need to scan pocket also
		foreach(BBall ball in ballsInPockets) {
			if(!ball.exit.done) {
				return true;
			}
		}

		return sim.areBallsMoving();
	}

	bool needCueSound = false;
	internal void setScreenSize(BScreen _screen) {
		screen = _screen;
	}


	internal BDescGame getDescGame() {
		return descGame;
	}

    static BConstants con;

    const int maxSoundEvents = 4;
    List<BSoundEvent> soundEventList = new List<BSoundEvent>(maxSoundEvents);
    float time = 0.0f;
    int frame = 0;
    bool ballsMoving = false;
    bool ballsLaunched = false;

	internal void update(float _time) {
		// Cleared first, so sounds queued by callbacks during this frame's sim.update stay
		// readable until the next update.
		soundEventList.Clear();
		time += _time;

		if(needCueSound) {
			needCueSound = false;
			BSoundEvent cueEvent = new BSoundEvent(
				BSoundEvent.Type.cueBall,
				input.power);
			soundEventList.Add(cueEvent);

		}

		// Input is applied before the simulation steps, so a ball dragged this frame is simulated
		// from its new position.
		updateInput(_time);
		sim.update(_time);

		// Pocket motion uses a fixed step: with timeStep 0.25 and accumulated time 1.0,
		// targetFrame is 4, and if frame was 2, two pocket steps run.
		int targetFrame = (int)(time / con.timeStep);
		while(frame < targetFrame) {
			updateBallsInPockets();
			frame++;
		}

		bool wasMoving = ballsMoving;
		ballsMoving = areBallsMoving();
		// Only the change from moving to stopped acts: launch state clears, the cue camera returns
		// and the referee is told.
		if(ballsMoving != wasMoving) {

			if(!ballsMoving) {
				ballsLaunched = false;
				setCamera(0);
				referee.onStopMoving();
			}
		}
		updateRenderBalls();
		updateCameras();
	}

	internal List<BRenderBall> getRenderBalls() {
		return renderBalls;
	}

	internal List<BRenderBall> updateRenderBalls() {
		// copy from simulation to renderBall
		// all changes to the simulation must have been completed at this point
		BBall pocketBall = null;
		// Pocketed balls whose sphere is back among the simulation's table balls return to the
		// table; the search restarts after each move because the list cannot change inside its
		// foreach.
		do {
			pocketBall = null;
			foreach(BBall ball in ballsInPockets) {
				BSphere bSphere = sim.masterBalls[ball.index];
				if(sim.tableBalls.Contains(bSphere)) {
					pocketBall = ball;
					break;
				}
			}
			if(pocketBall != null) {
				pocketBall.pocket.ballList.Remove(pocketBall);
				pocketBall.pocket = null;
				ballsInPockets.Remove(pocketBall);
				ballsOnTable.Add(pocketBall);
			}
		} while(pocketBall != null);
		foreach(BBall ball in ballsOnTable) {
			BRenderBall renderBall = ball.renderBall;
			BSphere sphere = sim.masterBalls[ball.index];
			renderBall.dead = false;
			renderBall.lastTransform.copyFrom(renderBall.transform);
			// Height equals the radius, so the ball rests on the table plane.
			renderBall.transform.p.Set(sphere.pos.x, sphere.pos.y, getBallRadius());
			Vector3 rot;
			// A rolling sphere turns with its travel; otherwise it is marked spinning and gets no
			// visual rotation this frame.
			if(sphere.isRolling) {
				renderBall.spinning = false;
				rot = renderBall.transform.p - renderBall.lastTransform.p;
			} else {
				renderBall.spinning = true;
				rot = Vector3.zero;
			}

			renderBall.vel = sphere.vel;
			renderBall.moving = sphere.vel.magnitude > 0.0f;

			// Rotation axis is travel crossed with up and the angle is distance over radius in
			// radians; radius 0.0375 and travel 0.075 turn the ball 2 radians.
			float theta = rot.magnitude;
			if(theta > 0.0f) {
				Vector3 rolling = Vector3.Cross(rot, worldUp);
				rolling.Normalize();
				float dist = theta / getBallRadius();
				renderBall.transform.y = DalviLin.XMaths.rotateAboutAxis(renderBall.transform.y, rolling, dist);
				renderBall.transform.z = DalviLin.XMaths.rotateAboutAxis(renderBall.transform.z, rolling, dist);
				renderBall.transform.normalize();
			}


		}
		// Pocketed balls are placed by interpolating inside exit segment iPath; with segment ends
		// at distance 0.2 and 0.3 and 0.25 travelled, w is 0.5, the segment midpoint.
		foreach(BBall ball in ballsInPockets) {
			BRenderBall renderBall = ball.renderBall;
			renderBall.dead = false;
			renderBall.moving = false;

			BBall.Exit e = ball.exit;
			Vector3 a = e.path[e.iPath];
			Vector3 b = e.path[e.iPath+1];
			float w = (e.distanceTravelled-e.distance[e.iPath])/(e.distance[e.iPath+1]-e.distance[e.iPath]);
			Vector3 c = Vector3.Lerp(a, b, w);
			renderBall.transform.p = c;

		}

		// update onTable status
		foreach(BBall ball in ballList) {
			ball.renderBall.onTable = false;
		}
		foreach(BBall ball in ballsOnTable) {
			ball.renderBall.onTable = true;
		}

		return renderBalls;
	}

	static Vector3 worldUp = new Vector3(0.0f, 0.0f, 1.0f);

	// cue transform for drawing
	internal bool getCueTransform(out DalviLin.XTransform trans) {
		// No cue is drawn while anything moves.
		if(areBallsMoving()) {
			trans = null;
			return false;
		}
		// Cue frame: z along the cue ball's view direction, y up, tilted down by getTilt about its
		// x axis, then placed at the cue position lifted one radius and pulled back one radius
		// along z.
		Vector2 rayVector = cueBall.viewDirection;
		trans = new DalviLin.XTransform();
		trans.z.Set(rayVector.x, rayVector.y, 0.0f);
		trans.y.Set(0.0f, 0.0f, 1.0f);
		Vector3 position = sim.getCuePos();
		position.z = getBallRadius();
		float angle = getTilt(position, trans.z);
		Vector3 axis = trans.getX();
		trans.y = DalviLin.XMaths.rotateAboutAxis(trans.y, axis, -angle);
		trans.z = DalviLin.XMaths.rotateAboutAxis(trans.z, axis, -angle);
		trans.p = sim.getCuePos();
		trans.p.z += getBallRadius();
		trans.p -= trans.z*getBallRadius();

		return true;
	}

	float getTilt(Vector3 pos, Vector3 direction) {
		// Fixed 5 degree tilt; both arguments are ignored.
		return 5.0f*Mathf.Deg2Rad;
	}

	internal void setInput(BInput _input)
	{
		input = _input;
	}

	public int getCameraType() {
		return iCameraList;
	}

	internal BCamera getUserCamera() {
		// While balls move or a launch is pending, the frozen shot camera is used; if any moving
		// table ball leaves its view, it is reset from the table camera and the scan stops.
		if(areBallsMoving() || ballsLaunched) {
			foreach(BSphere s in sim.tableBalls) {
				if(s.vel.magnitude == 0.0) {
					continue;
				}
				Vector3 pos = s.pos;
				pos.z = getBallRadius();
				if(!isInCameraRange(shootCamera, pos)) {
					shootCamera.copyFrom(cameraList[1]);
					break;
				}
			}
			return shootCamera;
		} else {
			return cameraList[iCameraList];
		}
	}
	internal BCamera getCamera() {
		return cameraList[iCameraList];
	}

	BCamera shootCamera = new BCamera();
	private BScreen screen = new BScreen();
	/// <summary>
	/// Type 0 follows the cue ball and type 1 resets table zoom and clears the zoom ball; other
	/// types keep the current zoom ball.
	/// </summary>
	internal void setCamera(int _type) {
		iCameraList = _type;
		switch(_type) {
		case 0:
			zoomBall = cueBall;
			break;
		case 1:
			// reset the table camera zoom
			cameraList[1].zoom = 0.0f;
			zoomBall = null;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Box around all cushion endpoints, raised by two ball radii so the camera fit also covers
	/// balls standing on the table.
	/// </summary>
	internal DalviLin.XRange3 getTableRange() {
		DalviLin.XRange3 range = new DalviLin.XRange3();
		foreach(BCushionStraight c in descGame.cushionStraightList) {
			Vector3 p = c.v0;
			range.update(p);
			p.z += 2.0f*getBallRadius();
			range.update(p);

			p = c.v1;
			range.update(p);
			p.z += 2.0f*getBallRadius();
			range.update(p);
		}
		return range;
	}

	bool needCueAnimation = false;
	/// <summary>
	/// Polled by the caller after a shot request; the shot leaves only when onCueAnimationFinished
	/// is called.
	/// </summary>
	internal bool doShootAnim() {
		return needCueAnimation;
	}
	internal void onCueAnimationFinished() {

		needCueAnimation = false;
		referee.onShoot();

		// The cue ball's pre-shot position stays the cue camera target while balls move.
		startBallMovePosition = sim.getCueBall().pos;
		startBallMovePosition.z = getBallRadius();

		zoomBall = null;
        // Marked moving here so the next update sees moving turn to stopped when the shot ends.
        ballsMoving = true;
		needCueSound = true;
        // Uses the cue input prepared by setCueBallInput when shooting was requested.
        applyCueInput(sim);
	}

    /// <summary>
    /// Shared by the real shot and by path prediction, so both launch the same cue input.
    /// </summary>
    void applyCueInput(BSim _sim) {
        _sim.applyCueInput(cueInput);
        _sim.ballsMoving = true;
    }

    public BInput getCurrentInput() {
        return input;
    }

    /// <summary>
    /// Power scales the launch speed linearly. Spin is kept only for a masse shot, and any other
    /// shot type gives a shot with no spin.
    /// </summary>
    void setCueBallInput() {
        // With power 0.5 and launch speed 4, the velocity is the view direction times 2.
        cueInput.vel =
            cueBall.viewDirection * 
            input.power * con.cueBallLaunchSpeed;

		switch(input.shotType) {
		case BShotType.masse:
            cueInput.spinStrength = input.spinStrength * con.maxSpin;
            cueInput.spinAngle = input.spinAngle;

			break;
		default:
            cueInput.spinStrength = 0.0f;
            cueInput.spinAngle = 0.0f;
			break;
		}
    }

	/// <summary>
	/// In GUI mode only requestor buttons are passed to the referee; otherwise this handles
	/// shooting, aim, zoom, camera changes and dragging.
	/// </summary>
	void updateInput(float _time) {

		if(input.ballViewDirection.magnitude == 0) {
			Util.logger("ERROR: bad view direction");
		}
		if(referee.usingGui()) {
			if(input.requestorOkay) {
				referee.onRequestorOkay();
			}
			if(input.requestorCancel) {
				referee.onRequestorCancel();
			}
		} else {
            if(input.shoot & referee.canShootCueBall()) {


                shootCamera.copyFrom(getUserCamera());
                ballsLaunched = true;

                needCueAnimation = true;

                setCueBallInput();


            }

			Vector2 ballViewDirection = input.ballViewDirection;
			// Tilt limits are stored in degrees and converted to radians here.
			float ballViewTilt = Mathf.Clamp(input.ballViewTilt, con.minCueTilt*Mathf.Deg2Rad, con.maxCueTilt*Mathf.Deg2Rad);
			getCamera().zoom = Mathf.Clamp(input.zoom, con.zoomMin, con.zoomMax);
			if(input.zoomBall != null) {
				zoomBall = input.zoomBall;
			}

			// In cue view, aim goes to the zoom ball, which may differ from the cue ball; in any
			// other view it goes to the cue ball.
			if(isInCueView()) {
				if(zoomBall != null) {
					zoomBall.viewDirection = ballViewDirection;
					zoomBall.viewTilt = ballViewTilt;
				} else {
					cueBall.viewDirection = ballViewDirection;
					cueBall.viewTilt = ballViewTilt;
				}
			} else {
				cueBall.viewDirection = ballViewDirection;
				cueBall.viewTilt = ballViewTilt;
			}
			// -1 means no change; choosing 3 again cycles fixed cameras, so with three cameras
			// index 2 wraps to 0.
			if(input.changeCamera != -1) {
				if(input.changeCamera == 3) {
					iFixedCamera = (iFixedCamera+1)%fixedCameras.Count;
				}
				setCamera(input.changeCamera);
			}

			BCamera cam = getCamera();

			if(input.moveBall != null && referee.canMoveBall(input.moveBall.desc.type)) {
				Vector3 camRight = cam.transform.getX();
				Vector2 camRight2D = new Vector2(camRight.x, camRight.y);
				camRight2D.Normalize();
				Vector3 camDirection = cam.transform.z;
				Vector2 camDirection2D = new Vector2(camDirection.x, camDirection.y);
				camDirection2D.Normalize();

                // The start position is taken once per grab; a proposed position is applied only
                // if the referee accepts it, otherwise the ball stays put.
                BSphere fBall = sim.masterBalls[input.moveBall.index];
				if(input.ballGrab) {
					if(!isMovingBall) {
						isMovingBall = true;

						startBallMovePosition = fBall.pos;
						startBallMovePosition.z = getBallRadius();
					}
                    if(referee.isValidBallPosition(input.moveBallPos, fBall)) {

                        fBall.pos = input.moveBallPos;
                    }
				} else {
					isMovingBall = false;
				}
			} else {
				isMovingBall = false;
			}
		}
	}

	int iCameraList = 0;
	BBall zoomBall = null;
	List<DalviLin.XTransform> fixedCameras;
	int iFixedCamera = 0;
	/// <summary>
	/// Every camera is recomputed each frame, not just the active one, so switching views shows
	/// current settings.
	/// </summary>
	void updateCameras() {
		for(int i = 0; i < cameraList.Count; i++) {
			BCamera cam = cameraList[i];
			float cameraZoom = cam.zoom;
			DalviLin.XTransform transform = cam.transform;
			switch(i) {
			case 0: // cue ball as target

					// While balls move or the cue ball is dragged, the view holds on the recorded
					// start position instead of following the ball.
					Vector3 target;
					if(isMovingBall && zoomBall == cueBall) {
						target = startBallMovePosition;
					} else if(areBallsMoving()) {
						target = startBallMovePosition;
					} else {
						target = zoomBall == null ? cueBall.renderBall.transform.p : zoomBall.renderBall.transform.p;
					}
					float ballRadiusCam = getBallRadius();
					float cueBallRadius = ballRadiusCam;
					// Field is atan2(radius * 2^-zoom, cueDistance), so each zoom step halves the
					// framed size; zoom 0 frames one ball radius.
					cueBallRadius *= Mathf.Pow(2, -cameraZoom);
					cam.field = Mathf.Atan2(cueBallRadius, con.cueDistance);
					transform.z.Set(1.0f, 0.0f, 0.0f);
					if(zoomBall != null) {
						transform.z = zoomBall.viewDirection;
					}
					transform.y.Set(0.0f, 0.0f, 1.0f);
					Vector3 rightVec = transform.getX();
					float theta = zoomBall == null ? 0.0f : zoomBall.viewTilt;
					transform.y = DalviLin.XMaths.rotateAboutAxis(transform.y, rightVec, -theta);
					transform.z = DalviLin.XMaths.rotateAboutAxis(transform.z, rightVec, -theta);
					// The camera sits cueDistance behind the target along its tilted view, then is
					// lifted along its own up axis.
					transform.p = target-transform.z*con.cueDistance;
					float lift = 0.75f;
					transform.p += transform.y*(cueBallRadius*0.5f*lift*0.75f+1.0f*ballRadiusCam);

					break;
			case 1: // table
				{

					DalviLin.XRange3 range = getTableRange();
					// 10 percent margin around the table box.
					range.scaleAboutMiddle(1.1f);

					Vector3 middle = range.getMiddle();
					cam.field = 20.0f*Mathf.Deg2Rad;
					transform.z.Set(0.0f, 0.0f, -1.0f);
					// With z pointing straight down this makes y = (0, 1, 0).
					transform.y.Set(0.0f, -transform.z.z, transform.z.y);
					// Starts 10 units above the middle; dollyToShowRange then slides it along the
					// view until the whole box fits.
					transform.p = middle-transform.z*10.0f;
					dollyToShowRange(cam, range);

					float focal = Mathf.Tan(cam.field);
					// Zoom is ignored while balls move so the whole table stays in view.
					if(!areBallsMoving()) {
						focal *= Mathf.Pow(2, -cameraZoom);
					}
					cam.field = Mathf.Atan(focal);
					// With a zoom ball the camera keeps its height but centres over that ball.
					if(zoomBall != null) {
						Vector3 pos = transform.p;
						Vector2 ballPosition2D;
						if(isMovingBall && zoomBall == cueBall) {
							ballPosition2D = startBallMovePosition;
						} else {
							ballPosition2D = zoomBall.renderBall.transform.p;
						}
						pos.x = ballPosition2D.x;
						pos.y = ballPosition2D.y;
						transform.p = pos;
					}
					break;
				}
			case 3: // fixed camera
				{
					transform.copyFrom(fixedCameras[iFixedCamera]);
					float viewHeight = 2.0f;
					float viewDistance = 10.0f;
					// Field is atan2(2 * 2^-zoom, 10); zoom 0 gives atan(0.2).
					viewHeight *= Mathf.Pow(2, -cameraZoom);
					cam.field = Mathf.Atan2(viewHeight, viewDistance);
					break;
				}
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Each i from 0 to 7 picks one box corner, bits 1, 2 and 4 choosing hi or lo for x, y and z;
	/// the smallest allowed move keeps all eight visible, and a negative amount moves the camera
	/// back.
	/// </summary>
	void dollyToShowRange(BCamera cam, DalviLin.XRange3 range)
	{
		float amount = float.MaxValue;
		for(int i = 0; i < 8; i++)
		{
			Vector3 p = Vector3.zero;
			p.x = (i & 1) != 0 ? range.hi.x : range.lo.x;
			p.y = (i & 2) != 0 ? range.hi.y : range.lo.y;
			p.z = (i & 4) != 0 ? range.hi.z : range.lo.z;
			float t = dollyTillVisible(cam, p);
			amount = Mathf.Min(t, amount);
		}
		cam.transform.p += cam.transform.z*amount;
	}

	/// <summary>
	/// Vertically, a point at local height dy needs depth dy / tan(field/2); horizontally the half
	/// angle is widened by the screen aspect. The result is how far the camera can move forward and
	/// still see the point in both directions.
	/// </summary>
	float dollyTillVisible(BCamera cam, Vector3 p)
	{
		Vector3 localPos = cam.transform.worldToLocal(p);
		float dy = Mathf.Abs(localPos.y);
		float dx = Mathf.Abs(localPos.x);
		float focal = cam.field;
		float dist = dy/Mathf.Tan(focal*0.5f);
		float amount0 = localPos.z-dist;

		float below = Mathf.Tan(focal*0.5f);
		float below2 = (screen.size.x/screen.size.y)*below;
		float focal2 = Mathf.Atan(below2)*2;

		dist = dx/Mathf.Tan(focal2*0.5f);
		float x = Mathf.Min(localPos.z-dist, amount0);
		return x;
	}

	void copyCameraSettings(BCamera toCamera, BCamera fromCamera)
	{
		toCamera.transform.copyFrom(fromCamera.transform);
		toCamera.field = fromCamera.field;
	}

	/// <summary>
	/// A point must lie in front of the camera and inside the vertical half angle and the
	/// aspect-scaled width at its depth.
	/// </summary>
	bool isInCameraRange(BCamera cam, Vector3 position) {
		Vector3 localPosition = cam.transform.worldToLocal(position);
		if(localPosition.z <= 0.0f) {
			return false;
		}
		float distanceY = Mathf.Tan(cam.field*0.5f)*localPosition.z;
		float width = distanceY*(screen.size.x/screen.size.y);
		if(Mathf.Abs(localPosition.x) > width) {
			return false;
		}
		if(Mathf.Abs(localPosition.y) > distanceY) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Moves the ball to the pocket lists, then builds an exit curve: the first handle at the ball
	/// with tangents half the distance toward the pocket, then the pocket's own exit path with its
	/// first left tangent cut to length 0.1.
	/// </summary>
	void startPocketMotion(BBall _ball, BPocket _pocket, Vector2 _pos, Vector2 _vel) {
		ballsOnTable.Remove(_ball);
		if(!ballsInPockets.Contains(_ball)) {
			ballsInPockets.Add(_ball);
		}
		_ball.pocket = _pocket;
		if(!_pocket.ballList.Contains(_ball)) {
			_pocket.ballList.Add(_ball);
		}
		BSphere sphere = sim.masterBalls[_ball.index];
		Vector2 start = sphere.pos;
		_ball.exit.done = false;

		DalviLin.BezPath bez = new DalviLin.BezPath();

		DalviLin.BezHandle h0 = new DalviLin.BezHandle();
		h0.middle = start;
		h0.middle.z = getBallRadius();

		// initial segment
		Vector2 vec = _pocket.desc.pos-start;
		float d = vec.magnitude;
		// A ball exactly on the pocket position has no direction, so no path is built.
		if(d == 0.0f) {
			Util.logger("ERROR: Exit badness");
			return;
		}
		vec *= 1.0f/d;
		Vector3 vec3 = new Vector3(vec.x, vec.y, 0.0f);
		h0.left = h0.middle-vec3*d*0.5f;
		h0.right = h0.middle+vec3*d*0.5f;
		bez.bezHandleList.Add(h0);

		h0 = new DalviLin.BezHandle(_pocket.desc.exitPath.bezHandleList[0]);
		Vector3 tan = h0.left-h0.middle;
		float tanLeft = tan.magnitude;
		tan *= 0.1f/tanLeft;
		h0.left = h0.middle+tan;
		bez.bezHandleList.Add(h0);
		for(int i = 1; i < _pocket.desc.exitPath.bezHandleList.Count; i++) {
			bez.bezHandleList.Add(new DalviLin.BezHandle(_pocket.desc.exitPath.bezHandleList[i]));
		}

		BBall.Exit exit = _ball.exit;
		int count = exit.path.Length;
		for(int i = 0; i < count; i++) {
			// Even samples of t: with 5 points, 0, 0.25, 0.5, 0.75 and 1.
			float t = (float)i/(count-1);
			exit.path[i] = bez.getPosition(t);
		}

		// calculate total distance
		float totalD = 0;
		// Cumulative arc length per sample, used for interpolation and for the stop distance.
		for(int i = 0; i < count; i++) {
			exit.distance[i] = totalD;
			if(i != count-1) {
				Vector3 pathVec = exit.path[i+1]-exit.path[i];
				totalD += pathVec.magnitude;
			}
		}
		exit.distanceTravelled = 0.0f;
		exit.iPath = 0;
		// The exit starts at the speed the ball entered the pocket.
		exit.speed = _vel.magnitude;

		vec.Normalize();
	}

	/// <summary>
	/// Stop point along the exit path: the full length less one radius, less a diameter for each
	/// ball pocketed earlier in the same pocket, less one more radius; with length 0.5 and radius
	/// 0.0375 the first ball stops at 0.425 and the second at 0.35, never below 0.
	/// </summary>
	float getExitDistance(BBall _ball) {
		BPocket p = _ball.pocket;
		if(p == null) {
			return 0.0f;
		}

		float d =_ball.exit.distance[_ball.exit.path.Length-1]; 
		d -= getBallRadius();
		foreach(BBall b in p.ballList) {
			if(b == _ball) {
				d -= getBallRadius();
				break;
			}
			d -= getBallRadius()*2.0f;
		}
		return Mathf.Max(d, 0.0f);
	}

	public bool ballsInPocketMoving() {
		foreach(BBall b in ballsInPockets) {
			BBall.Exit e = b.exit;
			if(!e.done) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// One fixed step: advance by speed, cap at the stop distance, move the segment index past
	/// passed samples, and mark done on arrival.
	/// </summary>
	void updateBallsInPockets() {
		foreach(BBall b in ballsInPockets) {
			BBall.Exit e = b.exit;
			e.distanceTravelled += e.speed*con.timeStep;
			float d = getExitDistance(b);
			e.distanceTravelled = Mathf.Min(e.distanceTravelled, d);
			while(e.distanceTravelled >= e.distance[e.iPath+1]) {
				e.iPath++;
			}
			e.done = e.distanceTravelled >= d;
			if(e.done) {
				e.distanceTravelled = d;
				e.speed = 0.0f;
			} else {
				Vector3 a = e.path[e.iPath];
				Vector3 c = e.path[e.iPath+1];
				Vector3 vec = c-a;
				vec.Normalize();
				// Gravity along the segment speeds a descending ball and slows a rising one; a 45
				// degree drop adds about 6.94 per unit time.
				float gravity = Vector3.Dot(vec, new Vector3(0.0f, 0.0f, -9.81f));
				e.speed += gravity*con.timeStep;
			}
		}
	}
	internal float getCurrentZoom() {
		return getCamera().zoom;
	}
	public bool isInCueView() {
		return iCameraList == 0;
	}
	internal Vector2 getViewDirection() {
		return isInCueView() ? (zoomBall == null ? cueBall.viewDirection : zoomBall.viewDirection) : cueBall.viewDirection;
	}

	/// <summary>
	/// In cue view without a zoom ball the tilt reads as 0.
	/// </summary>
	internal float getViewTilt() {
		return isInCueView() ? (zoomBall == null ? 0 : zoomBall.viewTilt) : cueBall.viewTilt;
	}

	internal int getViewType()
	{
		return iCameraList;
	}

    BSimCueInput cueInput = new BSimCueInput();

	/// <summary>
	/// Picks the table ball closest to the line through o along d; the projection is exact when d
	/// has unit length, points behind o count too, and with no balls on the table it returns null.
	/// </summary>
	internal BBall getNearestBall(Vector3 o, Vector3 d) {
		float best = float.MaxValue;
		BBall bestBall = null;
		foreach(BBall ball in ballsOnTable) {
			Vector3 b = ball.renderBall.transform.p;
			Vector3 delta = b-o;
			float fT = Vector3.Dot(delta, d);
			Vector3 point = o+d*fT;
			float fDist = (point-b).magnitude;
			if(best > fDist) {
				best = fDist;
				bestBall = ball;
			}
		}
		return bestBall;
	}

	internal BInputArrows getInputArrows() {
		return null;
	}

	class EdgeData {
		public int[] index = new int[] { -1, -1 };
		public Vector2[] v = new Vector2[] { Vector2.zero, Vector2.zero };
		public EdgeData() {
		}
	}

	/// <summary>
	/// Ends a prediction at the first ball or pocket contact; cushion contacts let it continue.
	/// </summary>
	class PathCallback : BIEventCallback {
		bool finished = false;
		public PathCallback() {
		}
		public bool onHitCushion(BEvent _event) {
			finished = false;
			return false;
		}
		public bool onHitBall(BEvent _event) {
			finished = true;
			return true;
		}
		public bool onHitPocket(BEvent _event) {
			finished = true;
			return true;
		}
		internal void reset() {
			finished = false;
		}
		internal bool isFinished() {
			return finished;
		}
	}
	PathCallback pathCallback = new PathCallback();

	/// <summary>
	/// Copies the live simulation into pathSim, swaps in the path callback, launches the current
	/// input and steps until a contact or a stop, keeping cue positions that changed; the result is
	/// resampled to _steps points evenly spaced by arc length.
	/// </summary>
	internal List<Vector2> getCueBallPath(int _steps) {
		List<Vector2> pts = new List<Vector2>();
		pathCallback.reset();
		pathSim.copyFrom(sim);
		pathSim.callbacks.Clear();
		pathSim.callbacks.Add(pathCallback);
        setCueBallInput();
        applyCueInput(pathSim);
		pts.Add(pathSim.getCuePos());
		while(!pathCallback.isFinished() && pathSim.areBallsMoving()) {
			pathSim.updateFrame();
			Vector2 p = pathSim.getCuePos();
			Vector2 d = p-pts[pts.Count-1];
			float dSq = d.sqrMagnitude;
			if(dSq > 0.0f) {
				pts.Add(p);
			}
		}
		float len = 0;
		for(int i = 1; i < pts.Count; i++) {
			len += (pts[i]-pts[i-1]).magnitude;
		}
		// A cue ball that never moves gets a straight stub 0.1 long along the view direction: the
		// start point plus _steps - 1 points.
		if(len == 0) {
			Vector2 v = cueBall.viewDirection;
			v.Normalize();
			const float common = 0.1f;
			for(int i = 1; i < _steps; i++) {
				float t = (float)i/(_steps-1);
				pts.Add(pts[0]+v*common*t);
			}
			return pts;
		}
		List<Vector2> res = new List<Vector2>();
		float currentD = 0;
		int steps2 = 0;
		// Each segment emits every sample distance it covers; with _steps 5 and length 2 the
		// samples fall at 0, 0.5, 1, 1.5 and 2.
		for(int i = 0; i < pts.Count-1; i++) {
			float d2 = (pts[i+1]-pts[i]).magnitude;
			float newD = currentD+d2;
			while(steps2 < _steps) {
				float t = (float)steps2/(_steps-1);
				t *= len;
				if(t > newD) {
					break;
				}
				float t2 = (t-currentD)/d2;
				res.Add(Vector3.Lerp(pts[i], pts[i+1], t2));
				steps2++;
			}
			currentD = newD;
		}
		return res;
	}

    /// <summary>
    /// Same order as the description's pocket list.
    /// </summary>
    List<BPocket> pocketList = new List<BPocket>();

    internal List<BSoundEvent> getSoundEvents() {
        return soundEventList;
    }
    internal List<BDescPocket> getPocketList() {
        return descGame.pocketList;
    }

}
}
