/*
 * Chooses a cue shot for a computer player by trying candidate shots in copies of the table
 * simulation. getShot makes one copy of the root sim per look-ahead level and restarts a shared
 * stopwatch. getBestShot then recurses: each level simulates pots in the next level's copy, and
 * that copy becomes the starting table for the follow-up search. A level with no pot falls back to
 * a simulated safety, then to a snooker escape aimed through mirrored cushion images. Every level
 * shares one FoulCheckCallback, the iSimLevel counter and the sticky outOfTime flag, so each trial
 * resets the callback first.
 */
using DalviLin;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BallGame
{
	/// <summary>
	/// Subclasses can override getSimAfterPot, getNextTypes, getOpponentTypes and ballScore to set
	/// which balls are legal next, whose balls count for a snooker and what each pot is worth. The
	/// defaults treat every ball as anyColor and score every pot 1.
	/// </summary>
	internal class BPlan
	{
		/// <summary>
		/// A straight cushion moved one ball radius along its normal, so a ball centre touching the
		/// cushion lies on this line. position is one end, direction runs along it for length, and
		/// inwardNormal is the cushion normal. The reflections below are exact only when
		/// inwardNormal has unit length.
		/// </summary>
		internal class Mirror
		{
			internal Vector2 position;

			internal Vector2 direction;

			internal Vector2 inwardNormal;

			internal float length;

			internal Vector2 applyPosition(Vector2 _pos)
			{
				// offset·normal is the signed distance from the line, and subtracting it twice
				// puts the point the same distance on the other side. Example: position (0,0),
				// normal (0,1) and point (3,2) give distance 2 and image (3,-2).
				Vector2 offset = _pos - this.position;
				float distance = Vector2.Dot(offset, this.inwardNormal);
				return _pos - 2f * distance * this.inwardNormal;
			}

			internal Vector2 applyDirection(Vector2 _dir)
			{
				// Only the normal component flips, as in a cushion bounce: (1,1) against normal
				// (0,1) becomes (1,-1).
				float component = Vector2.Dot(_dir, this.inwardNormal);
				return _dir - 2f * component * this.inwardNormal;
			}
		}

		/// <summary>
		/// Lists cushion orders for bank shots, shortest first. index works as an odometer with
		/// index[0] turning fastest, and any order that uses the same mirror twice in a row is
		/// skipped. With two mirrors and maxBounces 4, next returns [], [0], [1], [1,0], [0,1],
		/// [0,1,0] and [1,0,1], so the longest order has maxBounces − 1 entries.
		/// </summary>
		internal class MirrorEnum
		{
			/// <summary>
			/// The current order's mirror indices, held in the first bounces entries. Sized
			/// maxBounces, which is one more than any order uses.
			/// </summary>
			private int[] index;

			private int maxBounces;

			private List<Mirror> allMirrors;

			/// <summary>
			/// Set once the odometer would need maxBounces entries; after that, next returns null.
			/// </summary>
			private bool done = false;

			/// <summary>
			/// Length of the current order; 0 is the direct shot with no cushion.
			/// </summary>
			private int bounces;

			internal bool isFinished()
			{
				return this.done;
			}

			/// <summary>
			/// Must be called before isFinished or next. It resets the enumeration to the empty
			/// order, so one instance can serve every escape search.
			/// </summary>
			internal void start(List<Mirror> _allMirrors, int _maxBounces)
			{
				this.done = false;
				this.allMirrors = _allMirrors;
				this.maxBounces = _maxBounces;
				this.index = new int[this.maxBounces];
				this.bounces = 0;
			}

			/// <summary>
			/// Returns the order that was current at call time and then advances past it. So even
			/// the call that sets done still returns a real order.
			/// </summary>
			internal List<Mirror> next()
			{
				if (this.done)
				{
					return null;
				}
				List<Mirror> list = new List<Mirror>();
				for (int i = 0; i < this.bounces; i++)
				{
					list.Add(this.allMirrors[this.index[i]]);
				}
				// Advances again until an order with no back-to-back repeat comes up or the
				// enumeration ends. A ball leaving a straight line moves away from it, so two
				// bounces in a row off the same cushion cannot happen.
				do
				{
					this.findNextSequence();
				}
				while (!this.done && this.hasRepeats());

				return list;
			}

			/// <summary>
			/// Only neighbouring entries are compared, so [0,1,0] is allowed.
			/// </summary>
			private bool hasRepeats()
			{
				for (int i = 1; i < this.bounces; i++)
				{
					if (this.index[i] == this.index[i - 1])
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Adds one to the odometer. When every digit is at the last mirror, it grows the order
			/// by one and resets all digits to 0; if the order would reach maxBounces, it sets done
			/// instead.
			/// </summary>
			private void findNextSequence()
			{
				bool allAtLast = true;
				// With bounces == 0 the loop does not run, so allAtLast stays true. The first step
				// after the empty sequence therefore moves to length 1.
				for (int i = 0; i < this.bounces; i++)
				{
					if (this.index[i] != this.allMirrors.Count - 1)
					{
						allAtLast = false;
						break;
					}
				}
				if (allAtLast)
				{
					this.bounces++;
					if (this.bounces == this.maxBounces)
					{
						this.done = true;
						return;
					}
					for (int i = 0; i < this.bounces; i++)
					{
						this.index[i] = 0;
					}
					return;
				}
				// Carry: a digit that reaches Count rolls over to 0 and the next digit goes up,
				// and the loop stops at the first digit that does not roll. Example with 2
				// mirrors: [1,0] becomes [0,1].
				for (int i = 0; i < this.bounces; i++)
				{
					this.index[i]++;
					if (this.index[i] != this.allMirrors.Count)
					{
						break;
					}
					this.index[i] = 0;
				}
			}
		}

		/// <summary>
		/// Result of getShot: a power taken from rootSim.getCuePower and a unit aiming direction.
		/// </summary>
		internal class CueInput
		{
			internal float power;

			internal Vector2 direction;
		}


		/// <summary>
		/// Geometry of one candidate shot: where the cue ball starts and with what velocity, the
		/// point and velocity it has on reaching the target contact (cueExit), and a chance score.
		/// </summary>
		protected class ShotInfo
		{
			internal BSphere targetBall;

			internal Vector2 cueStartVel;

			internal Vector2 cueStartPos;

			internal Vector2 cueExitVel;

			internal Vector2 cueExitPos;

			/// <summary>
			/// getPocketShot sets this to the cut cosine over the total travel; touch shots set it
			/// to 1.
			/// </summary>
			internal float chance;
		}

		/// <summary>
		/// A planned shot plus the best follow-up found for the table it leaves, linked through
		/// followShot.
		/// </summary>
		protected class Shot
		{
			internal enum Type
			{
				pot,
				safety,
				snookerEscape,
				random
			}

			/// <summary>
			/// Stays random when a search level finds no pot, safety or escape; getBestShot tests
			/// it to decide whether to fall back.
			/// </summary>
			internal Shot.Type type = Shot.Type.random;

			internal BSphere ball;

			/// <summary>
			/// For a pot, this is its own score plus its follow-up's merit, so merit adds up along
			/// the followShot chain.
			/// </summary>
			internal float merit;

			internal Vector2 cueVel;

			internal Shot followShot;
		}

		/// <summary>
		/// The cue-ball centre position from which striking sphere sends it toward pocket: the
		/// ghost-ball spot two radii behind sphere.
		/// </summary>
		private class PotPosition
		{
			internal BDescPocket pocket;

			internal BSphere sphere;

			internal Vector2 position;
		}

		/// <summary>
		/// For one sweep direction, the closest approach of the cue ball's centre track to each pot
		/// position. It is indexed like the potPositions list.
		/// </summary>
		private class ContactInfo
		{
			internal Encounter[] encounter;

			internal ContactInfo(int nPosition)
			{
				this.encounter = new Encounter[nPosition];
				for (int i = 0; i < nPosition; i++)
				{
					this.encounter[i] = default(Encounter);
					this.encounter[i].touch = false;
					// Starting at float.MaxValue lets the first Mathf.Min in getSweepShot take the
					// first measured distance.
					this.encounter[i].closestSq = float.MaxValue;
				}
			}
		}

		private struct Encounter
		{
			internal bool touch;

			internal float closestSq;
		}

		/// <summary>
		/// Records what happens during one safety trial: each cushion contact, every pocketed ball
		/// in order, and each ball that takes part in a ball contact, listed once. All its handlers
		/// return false.
		/// </summary>
		private class SimEventListener : BIEventCallback
		{
			private int ballHits;

			public int cushionHits;

			public List<BSphere> pocketList = new List<BSphere> ();

			public List<BSphere> hitList = new List<BSphere> ();

			/// <summary>
			/// Must be called between trials, because getSafetyShot reuses one listener for every
			/// sampled shot.
			/// </summary>
			public void reset ()
			{
				pocketList.Clear ();
				hitList.Clear ();
				ballHits = 0;
				cushionHits = 0;
			}

			public bool onHitCushion (BEvent _event)
			{
				cushionHits++;
				return false;
			}

			public bool onHitBall (BEvent _event)
			{
				ballHits++;
				if (!hitList.Contains (_event.ball0))
				{
					hitList.Add (_event.ball0);
				}
				if (!hitList.Contains (_event.ball1))
				{
					hitList.Add (_event.ball1);
				}
				return false;
			}

			public bool onHitPocket (BEvent _event)
			{
				pocketList.Add (_event.ball0);
				return false;
			}
		}

		/// <summary>
		/// Judges one simulated shot against targetTypes. The first ball contact must involve a
		/// target type, and every pocketed ball must be a target type. One instance serves every
		/// simulation level, so reset must come before each trial, and results must be read before
		/// a recursive search resets it again.
		/// </summary>
		public class FoulCheckCallback : BIEventCallback
		{
			private bool firstHit;

			private bool foul;

			private BBallType[] targetTypes;

			private BBallType pottedType;

			public bool onHitCushion (BEvent _event)
			{
				return false;
			}

			/// <summary>
			/// Only the first ball contact is judged. The contacted type is ball0's, unless ball0
			/// is the cue ball, in which case it is ball1's. The handler returns true only when it
			/// marks a foul.
			/// </summary>
			public bool onHitBall (BEvent _event)
			{
				if (!firstHit)
				{
					return false;
				}
				firstHit = false;
				BBallType hitType = _event.ball0.type;
				if (hitType == BBallType.cue)
				{
					hitType = _event.ball1.type;
				}
				if (isOnTargetList (hitType))
				{
					return false;
				}
				foul = true;
				return true;
			}

			private bool isOnTargetList (BBallType type)
			{
				foreach (BBallType targetType in targetTypes)
				{
					if (type == targetType)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Any pocketed ball that is not on the target list is a foul, including the cue ball
			/// unless its type is listed. For legal pots, the type of the last one is kept.
			/// </summary>
			public bool onHitPocket (BEvent _event)
			{
				BBallType pocketedType = _event.ball0.type;
				if (isOnTargetList (pocketedType))
				{
					pottedType = pocketedType;
					return false;
				}
				foul = true;
				return true;
			}

			/// <summary>
			/// Reads the same flag as committedFoul; getBestShot uses it to stop stepping the
			/// simulation as soon as a foul happens.
			/// </summary>
			internal bool isFinished ()
			{
				return foul;
			}

			internal void reset (BBallType[] nextTypes)
			{
				targetTypes = nextTypes;
				firstHit = true;
				// didPocketTarget reads other as "nothing potted", so this value must be restored
				// for each trial.
				pottedType = BBallType.other;
				foul = false;
			}

			internal bool committedFoul ()
			{
				return foul;
			}

			internal bool didPocketTarget ()
			{
				return pottedType != BBallType.other;
			}

			internal BBallType getPottedType ()
			{
				return pottedType;
			}
		}

		/// <summary>
		/// Reports which non-cue ball the cue ball touches first. isFinished turns true on the
		/// first contact that includes a non-cue ball, and getSweepShot uses that to stop
		/// simulating.
		/// </summary>
		public class FirstHitCallback : BIEventCallback
		{
			private BSphere ballHit;

			public void reset ()
			{
				ballHit = null;
			}

			public bool isFinished ()
			{
				return ballHit != null;
			}

			public bool onHitCushion (BEvent _event)
			{
				return false;
			}

			/// <summary>
			/// Takes whichever of the two balls is not the cue ball, checking ball0 first.
			/// </summary>
			public bool onHitBall (BEvent _event)
			{
				if (_event.ball0.type != BBallType.cue)
				{
					ballHit = _event.ball0;
				}
				else if (_event.ball1.type != BBallType.cue)
				{
					ballHit = _event.ball1;
				}
				return true;
			}

			public bool onHitPocket (BEvent _event)
			{
				return false;
			}

			internal BSphere getBallHit ()
			{
				return ballHit;
			}
		}

		/// <summary>
		/// Counts getShot calls across all planners; the count is only logged.
		/// </summary>
		public static int calls;

		/// <summary>
		/// Set by getShot. It picks how many speeds getBestShot samples and scales the aim error in
		/// getAngleError.
		/// </summary>
		protected int skillLevel;

		/// <summary>
		/// Copy of the table made in the constructor. Every planning sim is copied from it, and it
		/// also answers the speed, distance and power conversions.
		/// </summary>
		private BSim rootSim;

		private List<BCushionStraight> straightList;

		private List<BDescPocket> pocketList;

		private BConstants con;

		/// <summary>
		/// One Mirror per straight cushion, built once in the constructor and reused by every
		/// snooker escape search.
		/// </summary>
		private List<Mirror> mirrorList;

		private MirrorEnum mirrorEnum = new MirrorEnum();

		/// <summary>
		/// When true, a safety that touches no cushion scores 0.
		/// </summary>
		protected bool mustRail;

		private Util.Stopwatch stopwatch = new Util.Stopwatch();

		/// <summary>
		/// Sticky: once timeCheck sees maxTime exceeded, every later check in the same getShot
		/// returns true without reading the stopwatch. getShot clears it.
		/// </summary>
		private bool outOfTime;

		/// <summary>
		/// Number of directions getSweepShot samples around the full circle, 2π/100 apart.
		/// </summary>
		private const int turnSteps = 100;

		/// <summary>
		/// Largest random aim rotation, in radians, at skill 0; getAngleError scales it down to
		/// none at skill 100.
		/// </summary>
		private const float shotAngleError = 0.002f;

		/// <summary>
		/// Speeds tried at each safety aim point, spread evenly from the minimum to the maximum
		/// with both ends included.
		/// </summary>
		private const int safetyShotSteps = 8;

		private const int nExitPathSteps = 4;

		/// <summary>
		/// Aim angles tried per target and per cushion order in a snooker escape.
		/// </summary>
		private const int nTouchShotSteps = 4;

		/// <summary>
		/// Passed to MirrorEnum, so escape paths use at most three cushions.
		/// </summary>
		private const int maxBounces = 4;

		/// <summary>
		/// simLevel gets shotsAhead + 1 copies, and getBestShot returns an empty Shot at the last
		/// one. So pots are planned for the current shot and one follow-up.
		/// </summary>
		private const int shotsAhead = 2;

		/// <summary>
		/// Compared with stopwatch.click(false), in whatever units click returns.
		/// </summary>
		private const float maxTime = 5000f;

		private DalviLin.XDice dice;

		private FoulCheckCallback foulCheckCallback = new FoulCheckCallback();

		/// <summary>
		/// getPath stops after this many points, which allows three straight legs.
		/// </summary>
		private const int maxPathPoints = 4;

		/// <summary>
		/// Index of the next free simLevel entry. getBestShot plays on simLevel[iSimLevel] and uses
		/// the following entry as scratch.
		/// </summary>
		private int iSimLevel;

		private BSim[] simLevel;

		internal BPlan()
		{
		}

		/// <summary>
		/// Keeps a copy of _sim and builds one mirror per straight cushion of its game description,
		/// each moved one ball radius along the cushion normal.
		/// </summary>
		internal BPlan(BSim _sim, DalviLin.XDice _dice)
		{
			this.dice = _dice;
			this.con = BDescGame.con;
			this.rootSim = new BSim(_sim);
			this.straightList = this.rootSim.getDescGame().cushionStraightList;
			this.pocketList = this.rootSim.getDescGame().pocketList;
			this.mirrorList = new List<Mirror>();
			foreach (BCushionStraight cs in this.straightList)
			{
				Mirror m = new Mirror
				{
					position = cs.v0 + cs.normal * this.rootSim.getBallRadius(),
					direction = cs.paralell,
					inwardNormal = cs.normal,
					length = cs.length
				};
				this.mirrorList.Add(m);
			}
		}

		/// <summary>
		/// Runs the search against copies of the root sim, one a level. The copies are driven only by
		/// foulCheckCallback, so recursion is limited to shotsAhead levels and no other listeners
		/// fire during planning.
		/// </summary>
		internal CueInput getShot(BBallType[] nextTypes, int _skillLevel)
		{
			Util.logger ("*****START getShot*****");

			skillLevel = _skillLevel;
			// New copies are made on every call, so trials start from rootSim's table.
			simLevel = new BSim[shotsAhead + 1];

			for (int i = 0; i < simLevel.Length; i++)
			{
				simLevel [i] = new BSim (rootSim);
				simLevel [i].callbacks.Clear ();
				simLevel [i].callbacks.Add (foulCheckCallback);
			}

			this.iSimLevel = 0;
			this.outOfTime = false;
			// Restarts the stopwatch. timeCheck measures the maxTime limit from this point, in the
			// units click returns.
			this.stopwatch.click(true);

			// The returned Shot's cueVel already includes the skill-based aim error; its
			// followShot chain is only logged.
			Shot bestShot = this.getBestShot(nextTypes);

			float time = stopwatch.click (true);
			Util.logger ("getBestShot(): " + time + " secs");

			string s = "Shot: ";
			// Logs each planned shot's type and ball along the chain, with "-" where no ball was
			// set.
			for (Shot sh = bestShot; sh != null; sh = sh.followShot)
			{
				s += sh.type + " " + (sh.ball != null ? sh.ball.type.ToString () : "-") + ", ";
			}
			s += "\n";
			Util.logger (s);
			calls++;

			CueInput cueInput = new CueInput();
			cueInput.direction = bestShot.cueVel;
			float mag = bestShot.cueVel.magnitude;

			// A zero velocity is what an empty Shot carries, so a soft shot along +x is played
			// instead.
			if (mag == 0)
			{
				cueInput.power = 0.2f;
				cueInput.direction = new Vector2 (1f, 0);
			}
			else
			{
				// Power is derived from the speed, and the direction is scaled to unit length.
				cueInput.power = this.rootSim.getCuePower (mag);
				cueInput.direction *= 1 / mag;
			}
			return cueInput;
		}

		/// <summary>
		/// Reads the stopwatch without restarting it, so time is counted from getShot's restart.
		/// </summary>
		private bool timeCheck()
		{
			if (this.outOfTime)
			{
				return true;
			}

			float time = stopwatch.click (false);

			this.outOfTime = time > maxTime;
			if (this.outOfTime)
			{
				Util.logger ("Aborting as time = " + time);
			}
			return this.outOfTime;
		}

		/// <summary>
		/// The default result is a new copy of _sim on which pocketBall is called for ballToPot.
		/// </summary>
		protected virtual BSim getSimAfterPot (BBallType[] nextTypes, BSim _sim, BSphere ballToPot)
		{
			BSim result = new BSim(_sim);
			result.pocketBall(ballToPot);
			return result;
		}

		/// <summary>
		/// The default ignores the potted type and makes any colour legal next.
		/// </summary>
		protected virtual BBallType[] getNextTypes (BBallType[] currentTypes, BSim _sim, BBallType typePotted)
		{
			return BBallList.anyColor;
		}

		/// <summary>
		/// Types the opponent may hit; getSafetyShot checks for a snooker against these.
		/// </summary>
		protected virtual BBallType[] getOpponentTypes (BSim _sim)
		{
			return BBallList.anyColor;
		}

		/// <summary>
		/// Tries thin contacts on each side of every target ball at a range of speeds, simulating
		/// each one to rest in a single scratch copy, and keeps the highest merit. A snooker on the
		/// opponent scores 1; a pot, or no cushion when mustRail is set, scores 0; otherwise the
		/// score falls as the other balls move further. Returns null only when no trial ran: no
		/// targets, or every aim point blocked or on the cue ball.
		/// </summary>
		private ShotInfo getSafetyShot (BBallType[] targetTypes, BBallType[] opponentTypes, BSim _sim)
		{
			ShotInfo bestShotInfo = new ShotInfo ();
			float bestMerit = float.MinValue;
			BSim sim = new BSim (_sim);
			List<BSphere> targetList = getTargetList (targetTypes, sim);
			SimEventListener listener = new SimEventListener ();
			sim.callbacks.Add (listener);

			// Start positions are stored in masterBalls order, so the displacement loop can pair
			// sim.masterBalls[j] with startPositionList[j].
			List<Vector2> startPositionList = new List<Vector2> ();
			foreach (BSphere testBall in sim.masterBalls)
			{
				startPositionList.Add(testBall.pos);
			}

			BSphere cue = sim.getCueBall ();
			Vector2 start = cue.pos;
			XRange2 tableArea = sim.getDescGame().getTableArea ();
			float tableMag = tableArea.getSize ().magnitude;
			float ballSize = sim.getBallRadius();

			foreach (BSphere target in targetList)
			{
				Vector2 toTargetDir = target.pos - cue.pos;
				float dis = toTargetDir.magnitude;
				// alpha is the angle at which a line from the cue centre passes 1.8 radii from the
				// target centre, and deltaAngle = π/2 − alpha turns the offset sideways. Example:
				// dis of 10 radii gives alpha ≈ 0.181 and deltaAngle ≈ 1.39 radians. Below 1.8
				// radii the Asin argument exceeds 1 and the result is NaN.
				float alpha = Mathf.Asin (2 * ballSize * 0.9f / dis);
				float deltaAngle = XConstants.HALF_PI - alpha;
				Vector2 pos = target.pos;
				toTargetDir.Normalize ();
				// An offset of 1.9 radii from the target centre, pointing back toward the cue
				// ball. Rotated by ±deltaAngle, it gives aim points just inside contact distance
				// to the left and right of the target.
				toTargetDir *= -1.9f * ballSize;

				for (int left = 0; left < 2; left++, deltaAngle *= -1)
				{
					float cos = Mathf.Cos (deltaAngle);
					float sin = Mathf.Sin (deltaAngle);
					Vector2 posOffet;
					// This form rotates by −deltaAngle; because the loop flips the sign, both
					// sides are covered.
					posOffet.x = toTargetDir.x * cos + toTargetDir.y * sin;
					posOffet.y = toTargetDir.y * cos - toTargetDir.x * sin;
					Vector2 tp = pos + posOffet;
					if (isPathBlocked (start, tp, sim, target)) {
						continue;
					}
					Vector2 dir = tp - start;
					float mag = dir.magnitude;

					if (mag == 0)
					{
						continue;
					}
					dir *= 1 / mag;
					// Uses the speeds getBallSpeed gives for the aim distance plus half the table
					// diagonal, and plus the whole diagonal.
					float minSpeed = rootSim.getBallSpeed(mag + tableMag * 0.5f);
					float maxSpeed = rootSim.getBallSpeed(mag + tableMag);

					for (int i = 0; i < safetyShotSteps; i++)
					{
						// f runs 0, 1/7, …, 1, so both end speeds are tried.
						float f = (float)i / (safetyShotSteps - 1);
						float speed = Mathf.Lerp(minSpeed, maxSpeed, f);
						Vector2 cueStartVel = dir * speed;
						
						BSimCueInput input = new BSimCueInput();
						input.vel = cueStartVel;
						sim.applyCueInput(input);
						// Steps in fixed 0.1 increments until everything stops, while the listener
						// collects events.
						do
						{
							sim.update(0.100f);
						} while(sim.areBallsMoving());

						float merit = 0.0f;

						// A pot, or no cushion with mustRail set, scores 0. Such a shot can still
						// be chosen if nothing scores higher, because bestMerit starts below every
						// score.
						if (listener.pocketList.Count != 0 || (listener.cushionHits == 0 && mustRail))
						{
							merit = 0.0f;
						}
						else if (sim.isSnookered (opponentTypes))
						{
							Util.logger("Snooker found!!!!");
							merit = 1.0f;
						}
						else
						{
							float ballDispacement = 0;
							for (int j = 0; j < startPositionList.Count; j++)
							{
								BSphere testBall = sim.masterBalls[j];
								if (testBall.type == BBallType.cue)
								{
									continue;
								}

								Vector2 startPos = startPositionList[j];
								ballDispacement += (testBall.pos - startPos).magnitude;
							}

							// Disturbance is the total straight-line movement of the non-cue
							// balls. Above 0.1 the merit is 0.05/total, so a total of 0.5 gives
							// 0.1; at or below 0.1 it is 0.5, the value the formula gives at
							// exactly 0.1.
							if (ballDispacement > 0.1f)
							{
								merit = 0.05f / ballDispacement;
							}
							else
							{
								merit = 0.5f;
							}

						}
							

						// The comparison is strict, so among equal merits the first shot is kept.
						if (merit > bestMerit)
						{
							bestMerit = merit;
							bestShotInfo.targetBall = target;
							bestShotInfo.cueStartVel = cueStartVel;
							bestShotInfo.cueStartPos = start;
						}

						// copy back
						for (int k = 0; k < _sim.masterBalls.Count; k++)
						{
							// Restores each ball from _sim by index, which needs both sims to list
							// masterBalls in the same order.
							BSphere testBall = _sim.masterBalls [k];
							BSphere masterBall = sim.masterBalls [k];
							masterBall.copyFrom (testBall);
						}
						sim.tableBalls.Clear ();
						foreach (BSphere tableBall in _sim.tableBalls)
						{
							// Rebuilds the lists from sim's own ball objects, looked up by index,
							// so the scratch sim keeps referring to its own spheres.
							sim.tableBalls.Add (sim.masterBalls[tableBall.index]);
						}
						sim.pocketBalls.Clear ();
						foreach (BSphere pocketBall in _sim.pocketBalls)
						{
							sim.pocketBalls.Add (sim.masterBalls[pocketBall.index]);
						}

						listener.reset ();
						// The listener is cleared so its counts do not carry into the next trial.
						sim.reset ();
					}
				}
			}
			if (bestMerit == float.MinValue)
			{
				return null;
			}
			return bestShotInfo;
		}

		/// <summary>
		/// Plans the best pot at this level by simulating each legal pot at several speeds and
		/// recursing from the table it leaves, adding the follow-up's merit. With no pot it plays a
		/// safety, and with no safety a snooker escape. The chosen velocity then gets a random
		/// rotation. It returns an empty Shot (merit 0, zero velocity) at the deepest level or once
		/// time has run out.
		/// </summary>
		private Shot getBestShot (BBallType[] wantedTypes)
		{
			Shot bestShot = new Shot ();

			if (iSimLevel + 1 >= simLevel.Length)
			{
				return bestShot;
			}

			// This level plays on sim and tries each shot in testSim. The recursive call then uses
			// testSim, which holds the table after a clean pot, as its own sim.
			BSim sim = simLevel [iSimLevel++];
			BSim testSim = simLevel [iSimLevel];	// sim at level deeper than this
			BSimCueInput input = new BSimCueInput ();
			Vector2 start = sim.getCuePos ();

			List<BSphere> targetList = this.getTargetList (wantedTypes, sim);


			if (timeCheck ())
			{
				return bestShot;
			}

			bestShot.merit = 0;

			// Returns only pot positions whose ghost spot is free of balls and cushions and whose
			// object-ball path to the pocket is clear.
			List<PotPosition>	potPositions	= this.getPotPositions (sim, targetList);

			foreach (PotPosition pp in potPositions)
			{
				// The cue ball's path to the ghost spot must also be clear; the target itself is
				// ignored.
				if (isPathBlocked (start, pp.position, sim, pp.sphere))
				{
					continue;
				}

				Vector2 comboDir;

				if (!pp.pocket.getAimPosition (out comboDir, pp.sphere.pos, sim.getBallRadius ()))
				{
					continue;
				}
				
				// dirToTarget is the unit direction the object ball must travel to the pocket's
				// aim point; dirForAim is the cue ball's unit direction to the ghost spot.
				Vector2 dirToTarget = comboDir - pp.sphere.pos;
				float dTarget = dirToTarget.magnitude;
				dirToTarget *= 1/dTarget;

				Vector2 dirForAim = pp.position - start;
				float dStart = dirForAim.magnitude;
				dirForAim *= 1/dStart;

				// The object ball needs the speed for its distance to the aim point plus 0.2.
				float cueMinSpeed = sim.getBallSpeed (dTarget + 0.2f);
				float dot = Vector2.Dot (dirToTarget, dirForAim);
				// A dot at or below zero means a cut of 90° or more, which cannot send the object
				// ball that way.
				if (dot <= 0)
				{
					continue;
				}

				// On contact the object ball takes the cue velocity's component along the line of
				// centres, so the cue needs cueMinSpeed / dot at contact; a dot of 0.5 doubles it.
				// Treating drag as a constant deceleration, v0² = v² + 2·drag·distance gives the
				// launch speed: drag 1, dStart 2 and speed 3 at contact give √13 ≈ 3.61.
				float maxCueVel = cueMinSpeed / dot;
				float approxCueVel = Mathf.Sqrt (2f * this.con.getBallDrag () * dStart + maxCueVel * maxCueVel);

				// Pots that would need more than the maximum launch speed are dropped.
				if (approxCueVel > this.con.cueBallLaunchSpeed)
				{
					continue;
				}
					
				// The cut cosine divided by the total travel, times ballScore, favours full, short
				// pots. Example: dot 0.8, dStart 1 and dTarget 0.6 give 0.5 for a ball scoring 1.
				dot = Vector2.Dot (dirToTarget, dirForAim);
				float d0 = dStart + dTarget;
				dot *= 1 / d0;

				float avgScore = dot * ballScore (pp.sphere.type);

				// Speeds range from the estimate up to 20% above it, capped at the launch limit.
				float nMinCueVel = approxCueVel;
				float nMaxCueVel = approxCueVel * 1.2f;
				nMaxCueVel = Mathf.Min (nMaxCueVel,this.con.cueBallLaunchSpeed);

				// Higher skill samples more speeds: 1 at skill 0, 2 below 10, 4 below 20, 8 below
				// 80, otherwise 16. Each sample runs a full simulation and, if it pots, a full
				// recursive search.
				int test;
				if (skillLevel == 0)
				{
					test = 1;
				}
				else if (skillLevel < 10)
				{
					test = 2;
				}
				else if (skillLevel < 20)
				{
					test = 4;
				}
				else if (skillLevel < 80)
				{
					test = 8;
				}
				else
				{
					test = 16;
				}

				BController.debugCount++;

				float velOpt = 0;
				Shot bestFollowShot = null;
				for (int i = 0; i < test; i++)
				{
					float f = Util.getLoopFraction (i, test);
					float cueVel = Mathf.Lerp (nMinCueVel, nMaxCueVel, f);

					// Reset before every trial, because the recursive search below reuses the same
					// callback.
					this.foulCheckCallback.reset (wantedTypes);
					testSim.copyFrom (sim);
					input.vel = dirForAim * cueVel;
					testSim.applyCueInput (input);
					// Stops early once a foul is seen instead of waiting for the balls to stop.
					while (testSim.areBallsMoving () && !this.foulCheckCallback.isFinished ())
					{
						testSim.updateFrame ();
					}

					// Only trials that pot a wanted ball without a foul count. The callback is
					// read here, before the recursion resets it.
					if (this.foulCheckCallback.committedFoul () || !this.foulCheckCallback.didPocketTarget ())
					{
						continue;
					}

					BBallType[] types = getNextTypes (wantedTypes, testSim, foulCheckCallback.getPottedType());

					// Searches from testSim's table; the next trial copies sim over testSim before
					// reusing it.
					Shot followShot = getBestShot(types);
					// Keeps the speed whose follow-up has the most merit; on a tie the earlier
					// speed stays.
					if (bestFollowShot == null || followShot.merit > bestFollowShot.merit)
					{
						velOpt = cueVel;
						bestFollowShot = followShot;
					}
				}

				// No sampled speed gave a clean pot, so this pocket position is skipped.
				if (bestFollowShot == null)
				{
					Util.logger ("No follow shot for (" + pp.sphere.type + ")");
					continue;
				}

				float merit = avgScore + bestFollowShot.merit;

				// bestShot.merit starts at 0, so a pot is chosen only when its total merit is
				// positive.
				if (merit > bestShot.merit)
				{
					bestShot.type = Shot.Type.pot;
					bestShot.merit = merit;
					bestShot.cueVel = velOpt * dirForAim;
					bestShot.ball = pp.sphere;
					bestShot.followShot = bestFollowShot;
				}
			}

			// A type that is still random means no pot was chosen at this level.
			if (bestShot.type == Shot.Type.random)
			{
				ShotInfo safetyShot = this.getSafetyShot(wantedTypes, getOpponentTypes(sim), sim);

				if (safetyShot != null)
				{
					bestShot.type = Shot.Type.safety;
					// A safety counts as merit 1 to the level above, whatever its internal score
					// was.
					bestShot.merit = 1.0f;

					float mag = safetyShot.cueStartVel.magnitude;
					// nadj/mag is 1, so the safety's velocity is kept as it is.
					float nadj = mag * 1.0f;
					bestShot.cueVel = safetyShot.cueStartVel * (nadj/mag);
				}
				else
				{
					// The escape searches from the cue-ball position read at the start of this
					// level.
					ShotInfo escapeShot = this.getSnookerEscapeShot (start, wantedTypes, sim);

					if (escapeShot != null)
					{
						bestShot.type = Shot.Type.snookerEscape;
						bestShot.merit = 0;
						bestShot.cueVel = escapeShot.cueStartVel;
						// For one draw in five (range includes both ends), the escape speed
						// goes up by 20%.
						if (dice.range(0, 4) < 1)
						{
							bestShot.cueVel *= 1.2f;
						} 
						bestShot.ball = escapeShot.targetBall;
					}
				}
			}

			// Each level's chosen velocity is rotated by a random angle in [−err, err], including
			// follow-ups that are only stored. A zero velocity stays zero.
			float err = getAngleError (skillLevel);
			float angle = this.dice.range (-err, err);
			float cos = Mathf.Cos (angle);
			float sin = Mathf.Sin (angle);
			Vector2 cueError;
			cueError.x = bestShot.cueVel.x * cos + bestShot.cueVel.y * sin;
			cueError.y = bestShot.cueVel.y * cos - bestShot.cueVel.x * sin;
			bestShot.cueVel = cueError;


			// Hands the sim slot back, so the caller's next trial recurses into the same level.
			iSimLevel--;

			return bestShot;
		}

		/// <summary>
		/// Skill 0 gives the full shotAngleError, skill 50 half of it (0.001), and skill 100 none.
		/// </summary>
		private float getAngleError(int skill)
		{
			float errRange = (100 - skill) / 100.0f;
			return shotAngleError * errRange;
		}

		/// <summary>
		/// Looks for any legal first contact, direct or off up to three cushions. It tries cushion
		/// orders from MirrorEnum shortest first and, within each order, targets in table order,
		/// returning the first touch shot that works. If time runs out it returns an empty
		/// ShotInfo, whose zero cueStartVel becomes a zero-velocity escape. Returns null when every
		/// order and target fails.
		/// </summary>
		private ShotInfo getSnookerEscapeShot (Vector2 _cuePos, BBallType[] _nextTypes, BSim _sim)
		{
			// mirrorEnum is a shared field, so start resets it for this search.
			this.mirrorEnum.start(this.mirrorList, maxBounces);
			BSim testSim = new BSim(_sim);

			List<BSphere> targetList = getTargetList(_nextTypes, testSim);
				
			ShotInfo bestInfo = new ShotInfo();
			while (!this.mirrorEnum.isFinished())
			{
				List<Mirror> mirrors	= this.mirrorEnum.next();

				if (mirrors == null)
				{
					break;
				}

				foreach (BSphere target in targetList)
				{
					// Time is checked for every target, because each touch test runs blocking
					// checks over all ball images.
					if (timeCheck())
					{
						return bestInfo;
					}

					ShotInfo test = getTouchShot(_cuePos, target, testSim, mirrors);

					if (test != null)
					{
						return test;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Considers only balls in _sim.tableBalls and keeps their order.
		/// </summary>
		private List<BSphere> getTargetList (BBallType[] types, BSim _sim)
		{
			List<BSphere> targets = new List<BSphere> ();
			foreach (BSphere target in _sim.tableBalls)
			{
				if (BSim.isBallOnList (target.type, types))
				{
					targets.Add (target);
				}
			}
			return targets;
		}

		/// <summary>
		/// Builds a direct pot of _targetBall into _pocket: the ghost contact point, clear paths
		/// for both balls, the cue speed at contact that lets the object ball reach the pocket
		/// centre, the cue ball's deflected velocity, and the launch velocity. Returns null when
		/// there is no aim position, a distance is zero, a path is blocked, the target centre
		/// projects onto the cue line nearer than the ghost spot, or the cut is exactly 90°.
		/// </summary>
		private ShotInfo getPocketShot (Vector2 _cuePos, BSphere _targetBall, BDescPocket _pocket, BSim _sim)
		{
			ShotInfo si = new ShotInfo ();
			si.targetBall = _targetBall;
			si.cueStartPos = _cuePos;

			Vector2 comboDir;

			if (!_pocket.getAimPosition (out comboDir, _targetBall.pos, _sim.getBallRadius ()))
			{
				return null;
			}

			Vector2 dir = comboDir - _targetBall.pos;
			float dTarget = dir.magnitude;

			if (dTarget == 0)
			{
				return null;
			}
			dir *= 1 / dTarget;

			// first exit point
			si.cueExitPos = _targetBall.pos - dir * 2 * _sim.getBallRadius ();

			Vector2 dirCueToTarget = si.cueExitPos - _cuePos;
			float dCueToTarget = dirCueToTarget.magnitude;

			if (dCueToTarget == 0)
			{
				return null;
			}
			dirCueToTarget *= 1 / dCueToTarget;

			// blockages
			if (isPathBlocked (_targetBall.pos, comboDir, _sim, _targetBall))
			{
				return null;
			}
			if (isPathBlocked (_cuePos, si.cueExitPos, _sim, _targetBall))
			{
				return null;
			}
			Vector2 toTarget = _targetBall.pos - _cuePos;

			float dot = Vector2.Dot (toTarget, dirCueToTarget);
			float dCue;
			Vector2 to_cue_exit = si.cueExitPos	- _cuePos;
			dCue = to_cue_exit.magnitude;
			// Example: cue at (0,0) and ghost at (4,0). A target at (5,0) gives dot 5 ≥ 4 and
			// passes; a target at (3,0) gives 3 < 4 and fails.
			if (dot < dCue)
			{
				return null;
			}

			float exitSpeed;

			Vector2 to_target = _pocket.pos - _targetBall.pos;
			float to_target_mag = to_target.magnitude;
			exitSpeed = _sim.getBallSpeed (to_target_mag);

			dot = Vector2.Dot (dir, dirCueToTarget);
			if (dot == 0)
			{
				return null;
			}

			// The object ball takes the cue velocity's component along dir, so the cue ball must
			// arrive at exitSpeed / cos; a cosine of 0.5 doubles it.
			float cueVel = exitSpeed / dot;

			Vector2 postVel = dirCueToTarget * cueVel;
			dot = Vector2.Dot (postVel, dir);
			// Removing the component along dir leaves the tangent-line velocity the cue ball keeps
			// after contact.
			si.cueExitVel = postVel - dot * dir;
			float cueMag = (si.cueExitPos - _cuePos).magnitude;
			// v0² = v² + 2·drag·distance turns the speed at contact into a launch speed.
			float cueVel2Sq = 2 * this.con.getBallDrag () * cueMag + cueVel * cueVel;
			float cueVel2 = Mathf.Sqrt (cueVel2Sq);
			si.cueStartVel = dirCueToTarget * cueVel2;

			// Cut cosine over total travel, the same score getBestShot uses as avgScore.
			si.chance = Vector2.Dot (dirCueToTarget, dir) / (cueMag + dTarget);
			return si;
		}
		 
		/// <summary>
		/// A ball nearer than 2.05 radii to the segment blocks it. The cue ball and _targetBall are
		/// ignored. Past either end of the segment, the distance is taken to that endpoint.
		/// </summary>
		private bool isPathBlocked(Vector2 _start, Vector2 _end, BSim _sim, BSphere _targetBall)
		{
			// 2.05 radii leaves a small margin over the two radii at which balls touch. Example
			// with radius 1: a ball 2 from the middle of the segment blocks it, and a ball 2.1
			// away does not.
			float clearance = 2.05f * _sim.getBallRadius ();

			Vector2 dir = _end - _start;
			float mag = dir.magnitude;
			// A path of zero length is never blocked.
			if (mag == 0)
			{
				return false;
			}
			dir *= 1 / mag;

			foreach (BSphere b in _sim.tableBalls)
			{
				if (b == _targetBall)
				{
					continue;
				}
				if (b.type == BBallType.cue)
				{
					continue;
				}
				Vector2 to_ball = b.pos - _start;
				float proj = Vector2.Dot (to_ball, dir);
				if (proj <= 0)
				{
					float d = to_ball.magnitude;
					if (d < clearance)
					{
						return true;
					}	
					continue;
				}

				if (proj >= mag)
				{
					to_ball = b.pos - _end;
					float d = to_ball.magnitude;
					if (d < clearance)
					{
						return true;
					}	
					continue;
				}

				// The perpendicular offset from the segment, used when the ball projects between
				// its ends.
				Vector2 to_line = to_ball - proj * dir;	// shortest track from (p to line)
				float ld = to_line.magnitude;
				if (ld < clearance)
				{
					return true;
				}	
			}
			return false;
		}

		/// <summary>
		/// Weight for potting a ball of _type; the default makes every pot worth the same.
		/// </summary>
		virtual protected int ballScore (BBallType _type)
		{
			return 1;
		}
			
		/// <summary>
		/// Finds a direct shot that touches _targetBall. Exit points lie two radii from its centre,
		/// swept over ±gamma around the side facing the cue ball, and the first one with a clear
		/// path is returned with the speed for that distance. Returns null if the cue ball is
		/// within two radii of the target or every exit point is blocked.
		/// </summary>
		private ShotInfo getTouchShot (Vector2 _cuePos, BSphere _targetBall, BSim _sim, int _nSteps)
		{
			ShotInfo result = new ShotInfo ();
			result.cueStartPos = _cuePos;
			result.targetBall = _targetBall;

			Vector2 toTargetDir = _targetBall.pos	- _cuePos;
			float toTargetMag = toTargetDir.magnitude;

			if (toTargetMag == 0)
			{
				return null;
			}

			toTargetDir *= 1/toTargetMag;

			float d = 2 * rootSim.getBallRadius ();
			float f = d / toTargetMag;

			if (f > 1)
			{
				return null;
			}
			// Example: a target 10 radii away gives alpha = asin(0.2) ≈ 0.201, and gamma = 0.9 ×
			// (π/2 − 0.201) ≈ 1.232 radians.
			float alpha	 = Mathf.Asin (f);
			float gamma	 = XConstants.HALF_PI - alpha;
			gamma *= 0.9f;

			Vector2 perP = new Vector2 (toTargetDir.y, -toTargetDir.x);

			// With _nSteps of 4 the angles are −gamma, −gamma/3, gamma/3 and gamma.
			float n = _nSteps - 1;

			for (int k = 0; k < _nSteps; k++)
			{
				float f1 = k / n;
				float c = Mathf.Lerp (-gamma, gamma, f1);

				float cosC = Mathf.Cos (c);
				float sinC = Mathf.Sin (c);

				// Rotates the offset that points back toward the cue by c, toward perP when c is
				// positive; c = 0 gives the full-ball spot.
				Vector2 to_exit = _targetBall.pos - d * (cosC * toTargetDir
					+ sinC * perP);

				result.cueExitPos = to_exit;

				if (!this.isPathBlocked (_cuePos, to_exit, _sim, _targetBall))
				{
					Vector2 cueDir = to_exit - _cuePos;
					float mag = cueDir.magnitude;
					if (mag == 0)
					{
						continue;
					}
					cueDir *= 1/mag;

					float speed =  rootSim.getBallSpeed (mag);
					result.cueStartVel = cueDir * speed;
					result.cueExitPos = to_exit;
					result.cueExitVel = Vector2.zero;
					result.chance = 1;
					return result;
				
				}
			}
			return null;
		}

		/// <summary>
		/// Reflects pos through mirrors[count−1] first and mirrors[0] last. A straight line from
		/// the cue ball to the result then stands for a path that bounces off mirrors[0] first.
		/// count −1 means all mirrors, and count 0 returns pos unchanged. Example with [A,B]: the
		/// result is A(B(pos)).
		/// </summary>
		private Vector2 getMirroredPosition (Vector2 pos, List<Mirror> mirrors, int count = -1)
		{
			count = count != -1 ? count : mirrors.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Mirror m = mirrors [i];
				pos = m.applyPosition (pos);
			}
			return pos;
		}

		/// <summary>
		/// Same order as getMirroredPosition, but applied to directions, flipping only the normal
		/// component.
		/// </summary>
		private Vector2 getMirroredDirection (Vector2 dir, List<Mirror> mirrors, int count = -1)
		{
			count = count != -1 ? count : mirrors.Count;

			for (int i = count - 1; i >= 0; i--)
			{
				Mirror m = mirrors [i];
				dir = m.applyDirection (dir);
			}
			return dir;
		}

		/// <summary>
		/// Blocking test for an unfolded bank shot. Each non-cue, non-target ball is checked, along
		/// with its images through the first 1, 2, … mirrors, against the single straight segment
		/// in unfolded space, using the 2.05-radius rule of the direct version.
		/// </summary>
		private bool isPathBlocked (Vector2 _start, Vector2 _end, BSim _sim, List<Mirror> _mirrorList, BSphere _targetBall)
		{
			Vector2 dir	 = _end	- _start;
			float mag = dir.magnitude;
			dir *= 1/mag;
			float clearance = rootSim.getBallRadius () * 2.05f;

			// mCount 0 tests the real ball positions; mCount equal to Count tests their images
			// through every mirror.
			for (int mCount = 0; mCount <= _mirrorList.Count; mCount++)
			{
				foreach (BSphere masterBall in _sim.tableBalls)
				{
					if (masterBall.type == BBallType.cue)
					{
						continue;
					}
					if (masterBall == _targetBall)
					{
						continue;
					}

					Vector2 b = getMirroredPosition (masterBall.pos, _mirrorList, mCount);

					Vector2 to_ball = b - _start;
					float proj = Vector2.Dot (to_ball, dir);
					if (proj <= 0)
					{
						float d = to_ball.magnitude;
						if (d < clearance)
						{
							return true;
						}	
						continue;
					}

					if (proj >= mag)
					{
						to_ball = b - _end;
						float d = to_ball.magnitude;
						if (d < clearance)
						{
							return true;
						}	
						continue;
					}

					Vector2 to_line = to_ball - proj * dir;	// shortest track from (p to line)
					float ld = to_line.magnitude;
					if (ld < clearance)
					{
						return true;
					}	
				}
			}
			return false;
		}

		/// <summary>
		/// Strict crossing test: each segment's ends must lie on opposite sides of the other
		/// segment's line. A touching end or collinear segments give a product of zero and count as
		/// not crossing. Example: (0,0)–(2,0) against (1,−1)–(1,1) gives products −4 and −4, so the
		/// result is true.
		/// </summary>
		private bool doLinesCross (Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1)
		{
			// is b crossing a?

			Vector2 da = a1 - a0;
			Vector2 db = new Vector2 (da.y, -da.x);	// perp
			float dotA = Vector2.Dot (b0 - a0, db);
			float dotB = Vector2.Dot (b1 - a0, db);
			if (dotA * dotB >= 0)
			{
				return false;
			}

			// is a crossing b?

			Vector2 dab = b1 - b0;
			Vector2 dba = new Vector2 (dab.y, -dab.x);	// perp
			dotA = Vector2.Dot (a0 - b0, dba);
			dotB = Vector2.Dot (a1 - b0, dba);
			if (dotA * dotB >= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Each mirror, imaged through the mirrors before it, must be crossed within its length by
		/// the unfolded line; otherwise the ball would miss that cushion. An empty list always
		/// passes.
		/// </summary>
		private bool arePathBouncesPossible (Vector2 start, Vector2 end, List<Mirror> mirrors)
		{
			for (int i = 0; i < mirrors.Count; i++)
			{
				Mirror m = mirrors[i];
				Vector2 v0 = getMirroredPosition (m.position, mirrors, i);
				Vector2 v1 = getMirroredPosition (m.position + m.direction * m.length, mirrors, i);
				if (!doLinesCross (start, end, v0, v1))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Aims at the target's image through the cushion order and returns the first of the
		/// sampled aims that is clear and meets each cushion within its length, with the speed for
		/// the unfolded distance. Returns null if none works.
		/// </summary>
		private ShotInfo getTouchShot (Vector2 cuePos, BSphere target, BSim _sim, List<Mirror> mirrors)
		{
			ShotInfo result = new ShotInfo ();

			// target pos as bounced by current mirrors
			Vector2 targetPos = getMirroredPosition (target.pos, mirrors);

			Vector2 toTarget = targetPos - cuePos;
			float distance = toTarget.magnitude;

			// Samples nTouchShotSteps aims across ±asin(r/distance) around the mirrored target. If
			// distance is below one radius, Asin returns NaN.
			float theta = Mathf.Asin (_sim.getBallRadius () / distance);
			toTarget.Normalize ();

			float scale = nTouchShotSteps - 1;
			for (int i  = 0; i < nTouchShotSteps; i++)
			{
				float f = i / scale;
				// With 4 steps the offsets are −θ, −θ/3, θ/3 and θ. At offset θ the line passes
				// one radius from the image's centre.
				float adjust = Mathf.Lerp (-theta, theta, f);

				float cos = Mathf.Cos (adjust);
				float sin = Mathf.Sin (adjust);
				Vector2 testTargetDir;

				testTargetDir.x = toTarget.x * cos + toTarget.y * sin;
				testTargetDir.y =  toTarget.y * cos - toTarget.x * sin;

				// The test segment has the full unfolded length, so the blocking and cushion
				// checks cover the whole path to the image.
				Vector2 cueExit = cuePos + testTargetDir * distance;

				if (isPathBlocked (cuePos, cueExit, _sim, mirrors, target))
				{
					continue;
				}
				if (!arePathBouncesPossible (cuePos, cueExit, mirrors))
				{
					continue;
				}

				result.targetBall = target;
				result.chance = 1f;
				// cueExitPos holds the image position, not the target's real position.
				result.cueExitPos = targetPos;
				result.cueExitVel = Vector2.zero;
				result.cueStartPos = cuePos;

				float speed = rootSim.getBallSpeed (distance);
				result.cueStartVel = testTargetDir * speed;

				return result;
			}

			return null;
		}

		/// <summary>
		/// Distance along dir until the moving centre comes within touchDistance of targetPos,
		/// solving |d + t·dir|² = touchDistance²; the coefficient a = 1 needs dir of unit length.
		/// Returns false when the ball moves away or no non-negative root comes back. Example: pos
		/// (0,0), dir (1,0), target (5,0), touchDistance 2 give t² − 10t + 21 = 0, with roots 3 and
		/// 7, so the answer is 3.
		/// </summary>
		private bool getMoveTouchBall (out float best, Vector2 pos, Vector2 dir, Vector2 targetPos, float touchDistance)
		{
			Vector2 disp = pos - targetPos;
			// A non-negative dot means the ball is not approaching, so no contact is reported even
			// if the balls already overlap.
			if (Vector2.Dot (dir, disp) >= 0)
			{
				best = 0;
				return false;
			}

			Vector2 distance = pos - targetPos;
			float a = 1;
			float b = 2 * Vector2.Dot (distance, dir);
			float c = Vector2.Dot (distance, distance) - touchDistance * touchDistance;

			float[] sol = XMaths.solveQuadratic (a, b, c);

			best = float.MaxValue;
			foreach (float t in sol)
			{
				if (t < 0)
				{
					continue;
				}

				if (t < best)
				{
					best = t;
				}
			}
			return best != float.MaxValue;
		}

		/// <summary>
		/// Distance along dir until the ball centre is one radius from the cushion line. The
		/// cushion's length is not checked. Only movement toward the cushion, dirDotNormal &lt; 0,
		/// counts.
		/// </summary>
		private bool getMoveTouchCushion (out float t, Vector2 pos, Vector2 dir, BCushionStraight cushion)
		{
			t = 0;
			float dirDotNormal = Vector2.Dot (dir, cushion.normal);
			if (dirDotNormal >= 0)
			{
				return false;
			}
			float offsetRadius = rootSim.getBallRadius ();

			// Example: a cushion through (0,0) with normal (0,1), pos (0,5), dir (0,−1) and radius
			// 1 give t = (1 − 5) / −1 = 4, which leaves the centre at height 1.
			t = (offsetRadius - Vector2.Dot (pos - cushion.v0, cushion.normal)) / dirDotNormal;
			return t > 0;
		}

		/// <summary>
		/// Predicts a ball's straight track from pos, bouncing off straight cushions, over the
		/// distance rootSim.getBallDistance gives for its speed. Each leg ends at the nearest ball
		/// contact (2.05 radii), pocket or cushion within the distance left. Only a cushion
		/// continues the path, with a reflected direction. endInPot is true when a pocket was the
		/// nearest stop of the final leg.
		/// </summary>
		private List<Vector2> getPath (out bool endInPot, Vector2 pos, Vector2 vel, BSim _sim, BSphere _ignoreBall)
		{
			List<Vector2> path	 = new List<Vector2>();
			endInPot = false;
			path.Add (pos);

			float speed = vel.magnitude;

			if (speed == 0)
			{
				return path;
			}

			Vector2 dir = vel * (1 /speed);
			Vector2 bounceDir = new Vector2 (1, 0);

			float offsetRadius = 2.05f * rootSim.getBallRadius ();
			float ballDis_0 = rootSim.getBallDistance (speed);
			float ballDis = ballDis_0;

			BCushionStraight prevCushionStraight = null;
			// At most maxPathPoints points, counting the start.
			while (ballDis  > 0 && path.Count < maxPathPoints)
			{
				float testDis = ballDis;
				bool hardStop = false;

				foreach (BSphere s in _sim.tableBalls)
				{
					if (s == _ignoreBall)
					{
						continue;
					}

					float d;
					if (!this.getMoveTouchBall (out d, pos, dir, s.pos, offsetRadius))
					{
						continue;
					}
					if (d >= testDis)
					{
						continue;
					}

					testDis = d;
					hardStop = false;
				}

				foreach (BDescPocket pocket in pocketList)
				{
					float d;
					if (!this.getMoveTouchBall (out d, pos, dir, pocket.pos, pocket.radius))
					{
						continue;
					}
					if (d >= testDis)
					{
						continue;
					}

					testDis = d;
					hardStop = false;
					endInPot = true;
				}

				{
					BCushionStraight minCushion = null;
					foreach (BCushionStraight testCushion in straightList)
					{
						// The cushion just bounced off is skipped, so the ball is not stopped
						// again at t ≈ 0 on the line it is leaving.
						if (testCushion == prevCushionStraight)
						{
							continue;
						}
						
						float d;
						if (!this.getMoveTouchCushion (out d, pos, dir, testCushion))
						{
							continue;
						}
						if (d >= testDis)
						{
							continue;
						}

						testDis = d;

						this.getMoveTouchCushion (out d, pos, dir, testCushion);

						minCushion = testCushion;
						hardStop = false;
						endInPot = false;
					}
					
					float deltaBallLeft = testDis;
					if (minCushion != null)
					{
						float cos = Vector2.Dot (dir, minCushion.normal);
						bounceDir = dir - 2 * cos * minCushion.normal;
					}
					
					// Adds this leg's end point. With no cushion hit, the path ends here: at a
					// ball, at a pocket, or where the remaining distance runs out.
					pos += dir * testDis;
					path.Add (pos);

					ballDis -= deltaBallLeft;
					if (minCushion == null)
					{
						break;
					}
					dir = bounceDir;
					prevCushionStraight = minCushion;
				}
			}

			return path;
		}

		/// <summary>
		/// Sum of the segment lengths; 0 for fewer than two points.
		/// </summary>
		private float getPathLength(List<Vector2> _path)
		{
			float m = 0;
			for (int i = 0; i < _path.Count - 1; i++)
			{
				m += (_path [i + 1] - _path [i]).magnitude;
			}
			return m;
		}

		/// <summary>
		/// Walks the segments until the running length reaches _distance, then interpolates within
		/// that segment; past the end it returns the last point. Example: (0,0),(3,0),(3,4) at
		/// distance 5 gives (3,2).
		/// </summary>
		private Vector2 getPathPosition(List<Vector2> _path, float _distance)
		{
			float d0 = 0;
			for (int i = 0; i < _path.Count - 1; i++)
			{
				Vector2 p0 = _path [i];
				Vector2 p1 = _path [i + 1];
				Vector2 disp = p1 - p0;
				float d1 = disp.magnitude;
				if ((d0 + d1) >= _distance)
				{
					if (d1 == 0)
					{
						return p1;
					}	
					float f = (_distance - d0) / d1;
					return Vector2.Lerp (p0, p1, f);
				}
				d0 += d1;
			}
			return _path [_path.Count - 1];
		}

		/// <summary>
		/// Scales the launch so the speed along si.cueExitVel's direction after contact is
		/// rootSim.getBallSpeed(exitDistance). That speed is divided by the cosine between the
		/// launch and exit directions, then raised by v0² = v² + 2·drag·distance over the
		/// start-to-exit distance. A zero cosine, as when cueExitVel is zero, returns cueStartVel
		/// unchanged.
		/// </summary>
		private Vector2 getCueVelocity(ShotInfo si, float exitDistance)
		{
			float vel2ExitMax = rootSim.getBallSpeed (exitDistance);

			Vector2 cueDir = si.cueStartVel;
			cueDir.Normalize ();
			Vector2 exitDir = si.cueExitVel;
			exitDir.Normalize ();
			float dot = Vector2.Dot (cueDir, exitDir);
			if (dot == 0)
			{
				return si.cueStartVel;
			}

			float cuePadded = vel2ExitMax / dot;

			float drag = this.con.getBallDrag ();
			float mag = (si.cueExitPos	- si.cueStartPos).magnitude;

			float post =cuePadded * cuePadded + 2 * drag * mag;

			float postSqrt = Mathf.Sqrt (post);

			return cueDir * postSqrt;
		}

		/// <summary>
		/// minDis is the distance the planned exit speed carries. maxDis uses the speed that
		/// getCueSpeed(1) falls to over the start-to-exit distance, projected on the exit
		/// direction. When getBallSpeedAfterDistance fails, maxDis equals minDis.
		/// </summary>
		private void getExitDistanceRange(out float minDis, out float maxDis, ShotInfo si)
		{
			minDis = rootSim.getBallDistance (si.cueExitVel.magnitude);
			float startCue = rootSim.getCueSpeed (1);
			Vector2 disp = si.cueStartPos - si.cueExitPos;
			float startCuetoExitDistance = disp.magnitude;

			float speedAfterDis;

			if (!rootSim.getBallSpeedAfterDistance (out speedAfterDis, startCue, startCuetoExitDistance))
			{
				maxDis = minDis;
			}
			else
			{
				Vector2 startCueDir = si.cueStartVel;
				startCueDir.Normalize ();
				Vector2 exitCueDir = si.cueExitVel;
				exitCueDir.Normalize ();
				float alpha	 = Vector2.Dot (startCueDir, exitCueDir);
				float maxExitVel2 = speedAfterDis * alpha;
				
				maxDis = rootSim.getBallDistance (maxExitVel2);
			}
		}

		/// <summary>
		/// Direction angle from Atan2, passed through fixAngleRad.
		/// </summary>
		private float getAngle (Vector2 v)
		{
			return DalviLin.XMaths.fixAngleRad (Mathf.Atan2 (v.y, v.x));
		}

		/// <summary>
		/// For each target and each pocket, finds the ghost spot two radii behind the ball,
		/// opposite the pocket's aim direction. The spot is kept only if no other non-cue ball
		/// overlaps it, it is clear of straight and arc cushions, and the ball's path to the aim
		/// position is clear. Results are ordered by target, then by pocket.
		/// </summary>
		private List<PotPosition>	getPotPositions (BSim sim, List<BSphere> targetList)
		{
			List<PotPosition> pips = new List<PotPosition>();
			float r2 = sim.getBallRadius () * 2;
			float r = sim.getBallRadius ();

			foreach (BSphere sphere in targetList)
			{
				foreach (BDescPocket pocket in sim.getDescGame ().pocketList)
				{
					Vector2 aimDir;
					if (!pocket.getAimDirection (out aimDir, sphere.pos, sim.getBallRadius (),0))
					{
						continue;
					}

					Vector2 v = sphere.pos - aimDir * r2;
					bool check = false;

					foreach (BSphere otherSphere in sim.tableBalls)
					{
						if (otherSphere == sphere || otherSphere.type == BBallType.cue)
						{
							continue;
						}
						// Centres within two radii mean the balls would overlap at the ghost spot.
						check = (otherSphere.pos - v).magnitude <= r2;
						if (check)
						{
							break;
						}
					}
					if (check)
					{
						continue;
					}

					foreach (BCushionStraight cushion in sim.getDescGame ().cushionStraightList)
					{
						Vector2 vcc = v - cushion.v0;
						float proj = Vector2.Dot (vcc, cushion.normal);
						// A spot more than one radius in front of the cushion line is clear. A
						// spot behind the line has a negative proj and is rejected if it lies
						// within the cushion's length.
						if (proj > r)
						{
							continue;
						}

						float proj2 = Vector2.Dot (vcc, cushion.paralell);
						if (proj2 < 0 || proj2 > cushion.length)
						{
							continue;
						}
						check = true;
						break;
					}
					if (check)
					{
						continue;
					}

					foreach (BCushionArc cushion in sim.getDescGame ().cushionArcList)
					{
						Vector2 vcc = v - cushion.center;
						if (vcc.magnitude <= r + cushion.radius)
						{
							check = true;
							break;
						}
					}
					if (check)
					{
						continue;
					}

					Vector2 aimPos;
					if (!pocket.getAimPosition (out aimPos, sphere.pos, r))
					{
						continue;
					}

					if (isPathBlocked (sphere.pos, aimPos, sim, sphere))
					{
						continue;
					}

					PotPosition pp = new PotPosition ();
					pp.pocket = pocket;
					pp.sphere = sphere;
					pp.position = v;

					pips.Add (pp);
				}
			}
			return pips;
		}

		/// <summary>
		/// Brute-force aim search. It fires the cue ball in turnSteps directions at the speed for
		/// four table diagonals and records how close its centre comes to each ghost spot before
		/// the first ball contact. It then refines the local minima and returns a Shot toward the
		/// spot reached most closely. Unless that distance is under 0.005, the Shot it returns has
		/// zero velocity.
		/// </summary>
		private Shot getSweepShot(Vector2 _cuePos, BBallType[] _nextTypes, BSim _sim, int _depth)
		{
			string	s = "*************************";
			s	 += "\ngetSweepShot (" + calls + ")";


			BSim testSim = new BSim(_sim);
			testSim.callbacks.Clear ();
			FirstHitCallback cb	 = new FirstHitCallback();
			testSim.callbacks.Add(cb);
			List<BSphere> targetList	 = getTargetList(_nextTypes, testSim);
			List<PotPosition> potPositions	 = this.getPotPositions (testSim, targetList);
			s	 += "\ncan hit (" + potPositions.Count + ") target balls";

			BSimCueInput cueInput = new BSimCueInput ();

			XRange2 tableArea	 = testSim.getDescGame().getTableArea ();
			float cueSpeed	 = testSim.getBallSpeed (tableArea.getSize ().magnitude * 4);

			ContactInfo[] contactInfos = new ContactInfo[turnSteps];

			float spacing = 2*XConstants.PI/turnSteps;

			for (int i = 0; i < turnSteps; i++)
			{
				float turnAngle = i * spacing;
				cueInput.vel.x = Mathf.Cos(turnAngle);
				cueInput.vel.y = Mathf.Sin(turnAngle);
				cueInput.vel *= cueSpeed;

				testSim.copyFrom(_sim);
				testSim.applyCueInput(cueInput);
				cb.reset();

				ContactInfo closest = new ContactInfo(potPositions.Count);
				Vector2 pos	 = testSim.getCuePos();

				// Simulation stops at the first ball contact, so only the approach before that
				// contact counts; cushion bounces before it are included.
				while (testSim.areBallsMoving() && !cb.isFinished())
				{
					testSim.updateFrame();
					Vector2 pos1 = testSim.getCuePos();

					for (int j = 0; j < closest.encounter.Length; j++)
					{
						PotPosition pp = potPositions [j];
						// Measures the distance from the ghost spot to the segment the cue centre
						// covered this frame, so a fast frame cannot skip past the spot.
						float distSq = XMaths.getSegmentDistanceSq(pp.position, pos, pos1);

						closest.encounter[j].closestSq = Mathf.Min (closest.encounter[j].closestSq, distSq);
					}
					pos	 = pos1;
				}
				contactInfos[i] = closest;
			}

			Shot	 bestShot	 = new Shot();
			float mins	 = float.MaxValue;
			for (int j1 = 0; j1 < potPositions.Count; j1++)
			{
				PotPosition pp = potPositions [j1];

				for (int i = 0; i < turnSteps; i++)
				{
					Encounter closest = contactInfos[i].encounter[j1];
					float closestSq = closest.closestSq;

					// Only directions that pass within 0.01 of the spot (0.0001 squared) are
					// refined.
					if (closestSq > 0.0001f)
					{
						continue;
					}

					// Neighbours wrap around the circle, so step 0's previous step is step 99.
					Encounter previousClosest = contactInfos[(i - 1 + turnSteps) % turnSteps].encounter[j1];
					Encounter nextClosest = contactInfos[(i + 1) % turnSteps].encounter[j1];
					float s0	 = previousClosest.closestSq;
					float s2	 = nextClosest.closestSq;

					{
						// Refines only local minima. Equality counts, so each step in a flat run
						// is refined.
						if (closestSq <= s0 && closestSq <= s2)
						{
							float angle = i * spacing;

							// pull back
							float newAngle = angle + spacing * 0.1f;
							cueInput.vel.x = Mathf.Cos(newAngle);
							cueInput.vel.y = Mathf.Sin(newAngle);
							cueInput.vel *= cueSpeed;

							testSim.copyFrom(_sim);
							testSim.applyCueInput(cueInput);
							cb.reset();

							float newS	 = float.MaxValue;
							Vector2 pos = testSim.getCuePos();
							while (testSim.areBallsMoving() && !cb.isFinished())
							{
								testSim.updateFrame();
								Vector2 pos1 = testSim.getCuePos();
								float distSq = XMaths.getSegmentDistanceSq(pp.position, pos, pos1);
								newS	 = Mathf.Min (distSq, newS);
								pos	 = pos1;
							}

							float fixFactor = 0;
							float bestAngle = 0;
							float bestS = 0;
							// Tries 0.1 spacing ahead. If that is closer, the search keeps going
							// forward; otherwise it steps backward from the original angle.
							if (newS < closestSq)
							{
								fixFactor = spacing * 0.1f;
								bestAngle = newAngle;
								bestS = newS;
							}
							else
							{
								fixFactor = -spacing * 0.1f;
								bestAngle = angle;
								bestS = closestSq;
							}

							// move up until d increases
							for (int k = 0; k < 8; k++)
							{
								// Up to 8 more steps of 0.1 spacing, stopping at the first step
								// that does not get closer.
								newAngle = bestAngle + fixFactor;

								cueInput.vel.x = Mathf.Cos(newAngle);
								cueInput.vel.y = Mathf.Sin(newAngle);
								cueInput.vel *= cueSpeed;

								testSim.copyFrom(_sim);
								testSim.applyCueInput(cueInput);
								cb.reset();

								newS	 = float.MaxValue;
								pos = testSim.getCuePos();
								while (testSim.areBallsMoving() && !cb.isFinished())
								{
									testSim.updateFrame();
									Vector2 pos1 = testSim.getCuePos();
									float distSq = XMaths.getSegmentDistanceSq(pp.position, pos, pos1);
									newS	 = Mathf.Min (distSq, newS);
									pos	 = pos1;
								}
								if (newS < bestS)
								{
									bestS	 = newS;
									bestAngle	 = newAngle;
								}
								else
								{
									break;
								}
							}
							float neard = Mathf.Sqrt (bestS);

							// Keeps the closest approach over all spots and minima; the shot's
							// type stays random.
							if (neard < mins)
							{
								mins = neard;
								bestShot.ball = pp.sphere;
								bestShot.cueVel.x = Mathf.Cos(bestAngle);
								bestShot.cueVel.y = Mathf.Sin(bestAngle);
								bestShot.cueVel *= cueSpeed;
							}
						}
					}
				}
			}
			Util.logger ("Nearest = " + mins);

			// Only a refined approach under 0.005 counts as reaching the ghost spot.
			if (mins < 0.005f)
			{
				return bestShot;
			}
			return new Shot ();
		}
	}
}
