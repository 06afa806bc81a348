/*
 * Builds a table-game description: ball start slots, pockets, straight and arc cushions, marking
 * lines and arcs, named areas, and lookup grids over pockets and cushions. There are two ways to
 * fill it. The import constructor copies cushion edges, pockets, corner arcs and balls from a
 * BImportTable, picks or makes an exit path for each pocket, and then builds the BChop grids. The
 * static factories instead lay out corners and balls in inches and scale them to metres. For
 * corner-based layouts, makeExtraData then derives cushions, pockets, the slate mesh, the dee area
 * and exit paths using the static constants that init stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalviLin;

namespace BallGame
{
	public class BDescGame
	{
		/// <summary>
		/// Per-corner geometry used only inside makeCushions. Index 0 entries belong to the
		/// incoming edge and index 1 entries to the outgoing edge. For a plain corner both
		/// cushionEnd entries are the corner itself. For a pocket corner the [1] entries are
		/// XMaths.mirror images of the [0] entries, taken with mirrorPt and mirrorN.
		/// </summary>
		internal class Junction
		{
			internal bool isPocket;
			/// <summary>
			/// Where the straight cushion meets this junction: [0] ends the incoming cushion and
			/// [1] starts the outgoing one.
			/// </summary>
			internal Vector2[] cushionEnd = new Vector2[2];
			/// <summary>
			/// Pocket mouth edge points, each one pocketEdgeRadius from the matching centerArc
			/// along the junction tangent.
			/// </summary>
			internal Vector2[] pocketStart = new Vector2[2];
			/// <summary>
			/// Centres of the rounded cushion noses on either side of a pocket.
			/// </summary>
			internal Vector2[] centerArc = new Vector2[2];

			/// <summary>
			/// Set only for pockets: the corner point and the tangent used to mirror side 0 onto
			/// side 1, reused for the second arc.
			/// </summary>
			internal Vector2 mirrorPt;
			internal Vector2 mirrorN;
			/// <summary>
			/// Normalised sum of the right-hand normals of the two edges meeting at the corner, so
			/// it bisects them; used to push edge-segment tails back behind the cushion.
			/// </summary>
			internal Vector2 pocketDir;
		}

		/// <summary>
		/// Orders arcs by ascending distance of their centre from a fixed point, so after sorting
		/// the first entries are the nearest arcs. Equal distances compare as 0.
		/// </summary>
		private class CushionArcSorter : IComparer<BCushionArc>
		{
			Vector2 center;

			public CushionArcSorter(Vector2 _center)
			{
				center = _center;
			}

			public int Compare(BCushionArc x, BCushionArc y)
			{
				float xMag = (x.center - center).magnitude;
				float yMag = (y.center - center).magnitude;
				float diff = xMag - yMag;
				if (diff > 0.0f) return 1;
				if (diff < 0.0f) return -1;
				return 0;
			}
		}

		/// <summary>
		/// Set by init; makeSlate and makeCushions read widths and radii from it, so init must run
		/// before makeExtraData.
		/// </summary>
		public static BConstants con = null;
		/// <summary>
		/// Number of points in the dee outline; both arc ends are included, giving 15 steps.
		/// </summary>
		const int deeAccuracy = 16;

		//-----------------------
		// serialisation
		//-----------------------
		public static BConstants conOriginal;
		public string meshName;

		//-----------------------
		// extra
		//-----------------------
		public String name = "?";
		public int rules = BRules.none;
		public List<BCorner> cornerList = new List<BCorner>();
		public List<BSlot> slotList = new List<BSlot>();
		public List<BMarkArc> markArcList = new List<BMarkArc>();
		public List<BMarkLine> markLineList = new List<BMarkLine>();
		public float ballRadius = 0.0009525f;

		//-----------------------
		// for making
		//-----------------------
		public List<BCushionStraight> cushionStraightList = new List<BCushionStraight>();
		public List<BCushionArc> cushionArcList = new List<BCushionArc>();
		public List<BDescPocket> pocketList = new List<BDescPocket>();
		public BMesh slate;
		public BChop chopPockets;
		public BChop chopCushionStraight;
		public BChop chopCushionArc;
		public BTableEdge tableEdge = new BTableEdge();
		public List<BShape> areaList = new List<BShape>();

		//-----------------------
		// static house
		//-----------------------
		static List<BDescGame> gameList = new List<BDescGame>();
		/// <summary>
		/// Passed to every BChop constructor together with the bounds and the item count.
		/// </summary>
		const float squareSize = 0.1f;


		//===============================================================================================================
		public BDescGame(BImportTable _table)
		{
			// Import path: geometry arrives already in final units, so scaleGame is not applied
			// here.
			ballRadius = _table.ballRadius;
			meshName = _table.meshName;
			name = getName(_table.rules);
			rules = _table.rules;

			// areas
			foreach (BShape area in _table.areaList)
			{
				areaList.Add(area);
			}

			BSlot slot = new BSlot();
			// One slot per imported ball, each with its own BDescBall whose type is looked up from
			// the ball's name.
			foreach (BImportBall b in _table.ballList)
			{
				slot = new BSlot();
				slot.descBall = new BDescBall(BDescBall.getBallType(b.name));

				slot.p = b.p;
				slotList.Add(slot);
			}

			foreach(BImportCircle bIn in _table.pocketList)
			{
				BDescPocket dPocket = new BDescPocket();
				pocketList.Add (dPocket);
				dPocket.pos = bIn.center;
				dPocket.radius = bIn.radius;

			}

			// make cushions
			foreach (BShapeLine line in _table.shape.lineList)
			{
				// A looped polyline also gets the closing edge from its last point back to the
				// first. For example, 4 looped points give 4 cushions and 4 open points give 3.
				int nPt = (line.loop ? line.points.Count : line.points.Count - 1);
				for (int i = 0; i < nPt; i++)
				{
					BCushionStraight cushion = new BCushionStraight();
					cushionStraightList.Add(cushion);
					cushion.index = cushionStraightList.Count - 1;
					cushion.v0 = line.points[i];
					// The modulo only wraps on the closing edge of a loop.
					cushion.v1 = line.points[(i + 1) % line.points.Count];
					cushion.paralell = cushion.v1 - cushion.v0;
					cushion.length = cushion.paralell.magnitude;
					// A zero-length edge is logged and keeps its default paralell and normal,
					// which avoids dividing by zero.
					if (cushion.length == 0.0f)
					{
						Util.logger("ERROR: Zero length edge (" + meshName + ")");
					}
					else
					{

						cushion.paralell *= (1.0f / cushion.length);
						// The normal is the right-hand perpendicular of the unit direction: (1,0)
						// gives (0,-1).
						cushion.normal.x = cushion.paralell.y;
						cushion.normal.y = -cushion.paralell.x;
					}
				}
			}

			foreach(BImportCircle ic in _table.cornerList)
			{
				BCushionArc arc = new BCushionArc();
				cushionArcList.Add(arc);
				arc.index = cushionArcList.Count - 1;
				arc.center = ic.center;
				arc.radius = ic.radius;
			}


			// A separate list is sorted, so cushionArcList keeps its import order and indices.
			List<BCushionArc> sorterList = new List<BCushionArc>();
			foreach (BCushionArc ca in cushionArcList)
			{
				sorterList.Add(ca);
			}

			foreach (BDescPocket pocket in pocketList)
			{
				// Re-sorted for each pocket so the two arcs nearest that pocket come first and are
				// taken as its corner arcs. This needs at least two imported corner arcs whenever
				// there are pockets.
				sorterList.Sort(new CushionArcSorter(pocket.pos));
				for (int i = 0; i < 2; i++)
				{
					pocket.cornerCenter[i] = sorterList[i].center;
					pocket.cornerRadius[i] = sorterList[i].radius;
				}
			}

			// Without imported splines each pocket gets a generated two-handle path, which uses
			// the cornerCenter values set just above.
			if(_table.exitSplines == null)
			{
				makeTestExitPaths();
			}
			else
			{
				foreach (BDescPocket pocket in pocketList)
				{
					float distBest = float.MaxValue;

					// Picks the spline whose first handle's middle is nearest the pocket. The
					// strict comparison keeps the earliest spline on a tie.
					foreach (BezPath path in _table.exitSplines.bezPathList)
					{
						Vector2 bezPos = path.bezHandleList[0].middle;
						float dist = (bezPos - pocket.pos).magnitude;
						if (dist < distBest)
						{
							distBest = dist;
							pocket.exitPath = path;
							pocket.exitPathLength = path.getLength(32);
						}
					}
				}
			}

			// Built last because it reads the finished pocket, arc and straight cushion lists.
			makeChopData();
		}

		//---------------------------------------------------------------------------------------------------------------
		public BDescGame()
		{
		}

		//---------------------------------------------------------------------------------------------------------------
		public XRange2 getTableArea()
		{
			// Grows the range with both endpoints of every straight cushion, giving the bounds of
			// the cushion outline.
			XRange2 tableArea = new XRange2();

			foreach(BCushionStraight cushion in cushionStraightList)
			{
				tableArea.update(cushion.v0);
				tableArea.update (cushion.v1);
			}

			return tableArea;
		}

		//---------------------------------------------------------------------------------------------------------------
		public BShape findArea(string _name)
		{
			foreach(BShape shape in areaList)
			{
				if (shape.name == _name) return shape;
			}
			return null;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public int getRules(string _name)
		{
			// An unrecognised name is logged and falls back to snooker rules.
			if (_name == "NINE_BALL") return BRules.nineBall;
			if (_name == "POOL") return BRules.pool;
			if (_name == "SNOOKER") return BRules.snooker;
			Debug.Log ("ERROR: rules not found(" + _name + ")");
			return BRules.snooker;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public String getName(int _rules)
		{
			// Reverse of getRules; any value not listed gives "?".
			switch(_rules)
			{
				case BRules.snooker: return "SNOOKER";
				case BRules.pool: return "POOL";
				case BRules.nineBall: return "NINE_BALL";
			}
			return "?";
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeChopData()
		{
			// Builds three grids the same way: first a range covering every item, used as the grid
			// bounds, then each item's own box added under its list index. The range r is reset
			// before each item box.
			XRange2 r = new XRange2();

			foreach (BDescPocket pocket in pocketList)
			{
				// Each circle is boxed as centre ± radius. For example, a pocket at (1, 0.5) with
				// radius 0.05 covers (0.95, 0.45) to (1.05, 0.55).
				Vector2 ptRad = new Vector2(pocket.radius, pocket.radius);
				r.update(pocket.pos - ptRad);
				r.update(pocket.pos + ptRad);
			}

			chopPockets = new BChop(r, squareSize, pocketList.Count);

			for (int i = 0; i < pocketList.Count; i++)
			{
				BDescPocket pocket = pocketList[i];
				r.reset();
				Vector2 ptRad = new Vector2(pocket.radius, pocket.radius);
				r.update(pocket.pos - ptRad);
				r.update(pocket.pos + ptRad);
				chopPockets.addItem(i, r);
			}

			r.reset();

			foreach (BCushionArc arc in cushionArcList)
			{
				Vector2 ptRad = new Vector2(arc.radius, arc.radius);
				r.update(arc.center - ptRad);
				r.update(arc.center + ptRad);
			}

			chopCushionArc = new BChop(r, squareSize, cushionArcList.Count);

			for (int i = 0; i < cushionArcList.Count; i++)
			{
				BCushionArc arc = cushionArcList[i];
				r.reset();
				Vector2 ptRad = new Vector2(arc.radius, arc.radius);
				r.update(arc.center - ptRad);
				r.update(arc.center + ptRad);
				chopCushionArc.addItem(i, r);
			}

			// cushion straight
			r.reset();

			foreach (BCushionStraight cs in cushionStraightList)
			{
				r.update(cs.v0);
				r.update(cs.v1);
			}

			// Straight cushions are boxed by their two endpoints only, with no thickness.
			chopCushionStraight = new BChop(r, squareSize, cushionStraightList.Count);

			for (int i = 0; i < cushionStraightList.Count; i++)
			{
				BCushionStraight cs = cushionStraightList[i];
				r.reset ();
				r.update (cs.v0);
				r.update (cs.v1);
				chopCushionStraight.addItem(i, r);
			}

		}
			

		//---------------------------------------------------------------------------------------------------------------
		void makeTestExitPaths()
		{
			// Generated path: the first handle sits on the pocket at z -0.3, with side handles at
			// z 0.2 and -0.8. The second sits 0.3 out from the pocket at z -0.8, with side handles
			// 0.5 either way along the exit direction.
			float zDown = 0.8f;
			float zUp = 0.3f;
			float len = 0.3f;
			foreach (BDescPocket pocket in pocketList)
			{
				BezPath p = new BezPath();
				pocket.exitPath = p;
				p.loop = false;
				p.name = "pocketExit";
				p.bezHandleList = new List<BezHandle>();
				BezHandle h;

				h = new BezHandle();
				h.left = pocket.pos;
				h.middle = pocket.pos;
				h.right = pocket.pos;
				h.left.z = -zUp + 0.5f;
				h.middle.z = -zUp;
				h.right.z = -zUp - 0.5f;
				p.bezHandleList.Add(h);

				// The exit direction points from the midpoint of the two corner arc centres toward
				// the pocket.
				Vector2 m = (pocket.cornerCenter [0] + pocket.cornerCenter [1]) * 0.5f;
				Vector2 n = pocket.pos - m;
				n.Normalize ();

				h = new BezHandle();
				h.left = pocket.pos + n * (len - 0.5f);
				h.middle = pocket.pos + n * (len);
				h.right = pocket.pos + n * (len + 0.5f);
				h.left.z = -zDown;
				h.right.z = -zDown;
				h.middle.z = -zDown;
				p.bezHandleList.Add(h);

				// Path length is cached on the pocket, measured with the same argument used for
				// imported splines.
				pocket.exitPathLength = p.getLength(32);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		static public void init(BConstants _constants)
		{
			// Stores the constants and builds conOriginal from them, then empties the imported
			// game list.
			con = _constants;
			conOriginal = new BConstants(con);
			gameList.Clear();

			foreach (BDescGame d in gameList)
			{
				d.makeExtraData();
			}

		}

		//---------------------------------------------------------------------------------------------------------------
		static public void importGame(BImportTable _import)
		{
			// Each import is converted immediately and appended to the shared static list returned
			// by getGameList.
			gameList.Add(new BDescGame(_import));
		}

		//---------------------------------------------------------------------------------------------------------------
		static public List<BDescGame> getGameList()
		{
			return gameList;
		}

		//---------------------------------------------------------------------------------------------------------------
		public BMarkLine findLine(string _name)
		{
			// Linear search by name that returns the first match, or null if none matches.
			foreach (BMarkLine line in markLineList)
			{
				if (line.name == _name) return line;
			}
			return null;
		}

		//---------------------------------------------------------------------------------------------------------------
		public BMarkArc findArc(string _name)
		{
			foreach (BMarkArc a in markArcList)
			{
				if (a.name == _name) return a;
			}
			return null;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame squareSnooker()
		{
			// Each factory creates an empty description and fills it with one layout method.
			BDescGame gameDesc = new BDescGame();
			gameDesc.makeSquareSnooker();
			return gameDesc;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame polySnooker(int sides)
		{
			BDescGame gameDesc = new BDescGame();
			gameDesc.makePolySnooker(sides);
			return gameDesc;
		}


		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame snooker()
		{
			BDescGame gameDesc = new BDescGame();
			gameDesc.makeSnooker(false);
			return gameDesc;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame snookerMini()
		{
			BDescGame gameDesc = new BDescGame();
			gameDesc.makeSnooker(true);
			return gameDesc;
		}


		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame snookerHex()
		{
			BDescGame gameDesc = new BDescGame();
			gameDesc.makeSnookerHex();
			return gameDesc;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame pool()
		{
			BDescGame gameDesc = new BDescGame();
			gameDesc.makePool(false);
			return gameDesc;
		}

		//---------------------------------------------------------------------------------------------------------------
		static public BDescGame poolMini()
		{
			BDescGame gameDesc = new BDescGame();
			gameDesc.makePool(true);
			return gameDesc;
		}

		//---------------------------------------------------------------------------------------------------------------
		void makePolySnooker(int sides)
		{
			// Unscaled unit-radius layout: every corner is a pocket, placed clockwise from (1,0).
			// For sides = 4 this gives (1,0), (0,-1), (-1,0) and (0,1).
			name = "Poly Snooker (" + sides + ")";

			float radius = 1.0f;

			for (int i = 0; i < sides; i++)
			{
				float angle = i * Mathf.PI * 2.0f / sides;
				BCorner corner = new BCorner();
				cornerList.Add(corner);
				corner.type = BCorner.Type.pocket;
				corner.p.x = radius * Mathf.Cos(-angle);
				corner.p.y = radius * Mathf.Sin(-angle);
			}

			BSlot slot;

			BDescBall ballCue = new BDescBall (BBallType.cue);
			BDescBall ballRed = new BDescBall (BBallType.red);

			slot = new BSlot();
			slot.descBall = ballRed;
			slot.p = new Vector2(0, 0);
			slotList.Add(slot);


			slot = new BSlot();
			slot.descBall = ballCue;
			slot.p = new Vector2(0f, -0.5f);
			slotList.Add(slot);
		}

		//---------------------------------------------------------------------------------------------------------------
		BSlot addBall(BBallType _type, bool _mark, Vector2 _position)
		{
			// Each call makes a new BDescBall and appends its slot. The slot is returned so
			// callers can collect reds for pyramid.
			BDescBall ballCue = new BDescBall (_type);

			BSlot slot;
			slot = new BSlot();
			slot.mark = _mark;
			slot.descBall = ballCue;
			slot.p = _position;
			slotList.Add(slot);
			return slot;
		}

		//---------------------------------------------------------------------------------------------------------------
		void pyramid(List<BSlot> slots, Vector2 startRowPos, float spacing)
		{
			// Places the slots in rows of 1, 2, 3 and so on. Each row starts half a spacing
			// further left and spacing·sin 60° lower.
			const float angle = 60.0f * (Mathf.PI / 180.0f);
			int targetRow = 1;
			Vector2 pt = startRowPos;
			int stepRow = 1;
			int nSlots = slots.Count;

			for (int i = 0; i < nSlots; i++)
			{
				BSlot slot = slots[i];
				slot.p = pt;

				// Trace: slot 0 fills row 1 and targetRow becomes 3. Slots 1 and 2 fill row 2 and
				// targetRow becomes 6. So 15 slots form 5 rows, extending toward −y.
				if (i + 1 == targetRow)
				{
					startRowPos.x -= spacing * 0.5f;
					startRowPos.y -= spacing * Mathf.Sin(angle);
					pt = startRowPos;
					stepRow++;
					targetRow += stepRow;
				}
				else
				{
					pt.x += spacing;
				}
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeSnooker(bool _mini)
		{
			name = _mini ? "Mini-Snooker" : "Snooker";
			rules = BRules.snooker;
			ballRadius = 1.476378f;

			// Dimensions are in inches and are converted at the end by scaleGame(0.0254). The
			// baulk line sits at h/2 − D = 70.25 − 29 = 41.25.
			float w = 70.0f;
			float h = 10.0f * 14.05f;

			float D = 29.0f		;
			float spotPink = 35.0f;
			float spotBlack = 12.5f;
			float deeRadius = 11.5f;


			BMarkLine line = new BMarkLine();
			line.name = "baulk";
			line.v0.Set(-w * 0.5f, h * 0.5f - D);
			line.v1.Set(w * 0.5f, h * 0.5f - D);
			markLineList.Add(line);

			BMarkArc arc = new BMarkArc();
			arc.name = "d";
			// Semicircle of radius 11.5 centred on the middle of the baulk line. makeDeeArea turns
			// it into the areaDee outline.
			arc.center.Set(0, h * 0.5f - D);
			arc.start.Set(-deeRadius, h * 0.5f - D);
			arc.angle = Mathf.PI;
			markArcList.Add(arc);

			makeSnookerTable(w, h);

			// Rack spacing is 2.1 ball radii, slightly more than a diameter. With radius 1.476378
			// this is about 3.10.
			float colRad = ballRadius * 2.1f;

			{
				if (!_mini)
				{
					// Yellow and green sit at the dee ends, brown at its centre, blue at the table
					// centre, and pink at −70.25 + 35 = −35.25.
					addBall(BBallType.yellow, true, new Vector2(-deeRadius, h * 0.5f - D));
					addBall(BBallType.brown, true, new Vector2(0f, h * 0.5f - D));
					addBall(BBallType.green, true, new Vector2(deeRadius, h * 0.5f - D));
					addBall(BBallType.blue, true, new Vector2(0f, 0f));
					addBall(BBallType.pink, true, new Vector2(0.0f, -h * 0.5f + spotPink));
				}

				// Black sits at −70.25 + 12.5 = −57.75. The cue sits two spacings above the baulk
				// line, at about 47.45.
				addBall(BBallType.black, true, new Vector2(0f, -h * 0.5f + spotBlack));
				addBall(BBallType.cue, false, new Vector2(0f, h * 0.5f - D + colRad * 2f));

				List<BSlot> slots = new List<BSlot>();
				// The mini table keeps only black, cue and a single red.
				int n = (_mini) ? 1 : 15;
				for (int i = 0; i < n; i++)
				{
					slots.Add(addBall(BBallType.red, false, Vector2.zero));
				}

				// The apex red sits one spacing below the pink spot, at about −38.35, and the rack
				// grows toward the black.
				pyramid(slots, new Vector2(0.0f, (-h * 0.5f + spotPink) - colRad), colRad);

				// Must run after all slots, corners and marks exist, since only those and
				// ballRadius are scaled. Radius 1.476378 becomes 0.0375.
				scaleGame(0.0254f);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeTableRotate(int _repeatCount, Vector2[] _positions, BCorner.Type[] _types)
		{
			// A length mismatch is only logged; the loop still reads _types at every position
			// index.
			if (_positions.Length != _types.Length) Util.logger("ERROR: makeTableRotate() arrays dont match");
			for (int j = 0; j < _repeatCount; j++)
			{
				// Copy j is rotated clockwise by 2πj/_repeatCount.
				float ratio = (float)j / _repeatCount;
				float angle = ratio * Mathf.PI * 2f;
				float c = Mathf.Cos(angle);
				float s = Mathf.Sin(angle);

				for (int i = 0; i < _positions.Length; i++)
				{
					BCorner corner = new BCorner();
					cornerList.Add(corner);
					corner.type = _types[i];

					Vector2 p = _positions[i];
					// This formula rotates by −angle. For example, (−35, −70.25) rotated by π
					// gives (35, 70.25).
					corner.p.x = p.x * c + p.y * s;
					corner.p.y = p.y * c - p.x * s;
				}
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeTableStar(int _sides, float[] _radius, BCorner.Type[] _type)
		{
			// Makes _sides repeats of the radius pattern at equal angular steps, clockwise. For
			// example, sides 3 with radii [2, 1] gives 6 corners alternating between radius 2 and
			// radius 1 every 60°.
			int n = _radius.Length * _sides;

			for (int i = 0; i < n; i++)
			{
				float ratio = (float)i / n;
				float angle = ratio * Mathf.PI * 2f;

				float c = Mathf.Cos(-angle);
				float s = Mathf.Sin(-angle);

				// The corner type follows the same pattern index as the radius.
				int object_i = i % _radius.Length;
				float radius = _radius[object_i];

				BCorner corner = new BCorner();
				cornerList.Add(corner);
				corner.type = _type[object_i];
				corner.p = new Vector2(radius * c, radius * s);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeTablePoly(int _sides, float _radius)
		{

			// Regular polygon of pocket corners, clockwise from (_radius, 0).
			for (int i = 0; i < _sides; i++)
			{
				float ratio = (float)i / _sides;
				float angle = ratio * Mathf.PI * 2f;

				float c = Mathf.Cos(-angle);
				float s = Mathf.Sin(-angle);

				BCorner corner = new BCorner();
				cornerList.Add(corner);
				corner.type = BCorner.Type.pocket;
				corner.p = new Vector2(_radius * c, _radius * s);

			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeSnookerHex()
		{
			name = "HexSnooker";
			rules = BRules.snooker;

			ballRadius = 1.476378f;

			// Hexagon of radius 100 in inches. Coloured balls sit on a circle of radius 50, and
			// the dee is a full circle of radius 10.
			float side = 100.0f;
			float hDist = 50.0f;
			float blackRadius = 10.0f;

			BMarkArc arc = new BMarkArc();
			arc.name = "d";
			arc.center.Set(0, 25);
			arc.start.Set(-blackRadius, 25);
			arc.angle = Mathf.PI * 2f;
			markArcList.Add(arc);

			//---
			// table
			//---
			float ratio = 1.0f / 6.0f;
			float angle = ratio * Mathf.PI * 2f;
			float c = Mathf.Cos(angle);
			float s = Mathf.Sin(angle);

			// c = 0.5 and s ≈ 0.866, so the second corner is (86.6, 50), the next hexagon vertex
			// after (0, 100).
			Vector2[] positionList = new Vector2[]
			{
				new Vector2(0, side),
				new Vector2(side * s, side * c)
			};
			BCorner.Type[] type = new BCorner.Type[]
			{
				BCorner.Type.pocket,
				BCorner.Type.corner
			};
			// Three copies rotated by 120° give 6 corners, alternating pocket and plain corner.
			makeTableRotate(3, positionList, type);
			//---

			float colRad = ballRadius * 2.1f;
						
			{
				float angle1 = 0.0f;
				float angle2 = Mathf.PI * 2f / 6f;

				Vector2 position = Vector2.zero;

				// Colours step counterclockwise by 60° from (50, 0): yellow (50, 0), brown (25,
				// 43.3), and so on to black.
				angle1 = 0;
				position.Set (Mathf.Cos (angle1) * hDist, Mathf.Sin (angle1) * hDist);
				addBall(BBallType.yellow, true, position);

				angle1 += angle2;
				position.Set (Mathf.Cos (angle1) * hDist, Mathf.Sin (angle1) * hDist);
				addBall(BBallType.brown, true, position);

				angle1 += angle2;
				position.Set (Mathf.Cos (angle1) * hDist, Mathf.Sin (angle1) * hDist);
				addBall(BBallType.green, true, position);

				angle1 += angle2;
				position.Set (Mathf.Cos (angle1) * hDist, Mathf.Sin (angle1) * hDist);
				addBall(BBallType.blue, true, position);

				angle1 += angle2;
				position.Set (Mathf.Cos (angle1) * hDist, Mathf.Sin (angle1) * hDist);
				addBall(BBallType.pink, true, position);

				angle1 += angle2;
				position.Set (Mathf.Cos (angle1) * hDist, Mathf.Sin (angle1) * hDist);
				addBall(BBallType.black, true, position);

				// The cue starts at the centre of the dee circle, (0, 25).
				addBall(BBallType.cue, false, arc.center);

				List<BSlot> slots = new List<BSlot>();
				for (int i = 0; i < 15; i++)
				{
					slots.Add(addBall(BBallType.red, false, Vector2.zero));
				}

				pyramid(slots, new Vector2(0.0f, blackRadius), colRad);

				scaleGame(0.0254f);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeSnookerTable(float w, float h)
		{
			// Three points up the left side; the copy rotated by π adds the right side from top to
			// bottom, giving 6 corners in all.
			Vector2[] positionList = new Vector2[]
			{
				new Vector2(-w * 0.5f, -h * 0.5f),
				new Vector2(-w * 0.5f, 0),
				new Vector2(-w * 0.5f, h * 0.5f)
			};
			// A new array holds the enum's zero value in every entry, so all six corners share
			// that type.
			BCorner.Type[] type = new BCorner.Type[3];
			makeTableRotate(2, positionList, type);
		}

		//---------------------------------------------------------------------------------------------------------------
		void makePool(bool _mini)
		{
			name = _mini ? "Mini-Pool" : "Pool";
			rules = BRules.pool;
			ballRadius = 1.476378f;

			float w = 70.0f;
			float h = 10.0f * 14.05f;

			float D = 29.0f;
			float spot = 35.0f;
			float deeRadius = 11.5f; //circle radius = 11 1/2"

			//---
			// makeTable
			//---

			BMarkLine line = new BMarkLine();
			line.name = "baulk";
			line.v0.Set(-w * 0.5f, h * 0.5f - D);
			line.v1.Set(w * 0.5f, h * 0.5f - D);
			markLineList.Add(line);

			BMarkArc arc = new BMarkArc();
			arc.name = "d";
			arc.center.Set(0, h * 0.5f - D);
			arc.start.Set(-deeRadius, h * 0.5f - D);
			arc.angle = Mathf.PI;
			markArcList.Add(arc);

			makeSnookerTable(w, h);

			//---
			// balls
			//---
			float colRad = ballRadius * 2.1f;
			// The cue and baulk markings match the snooker layout.
			addBall(BBallType.cue, false, new Vector2(0f, h * 0.5f - D + colRad * 2f));

			List<BSlot> slots = new List<BSlot>();
			// The full rack adds 12 balls ahead of 1, 8 and 9, making 15. The mini rack has only
			// those three.
			if (!_mini)
			{
				slots.Add(addBall(BBallType.pool2, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool3, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool4, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool5, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool6, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool7, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool10, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool11, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool12, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool13, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool14, false, Vector2.zero));
				slots.Add(addBall(BBallType.pool15, false, Vector2.zero));
			}

			// pyramid fills rows in list order. So the full rack has pool2 at the apex, while the
			// mini rack has pool1 at the apex and pool8 and pool9 behind it.
			slots.Add(addBall(BBallType.pool1, false, Vector2.zero));
			slots.Add(addBall(BBallType.pool8, false, Vector2.zero));
			slots.Add(addBall(BBallType.pool9, false, Vector2.zero));

			// The apex is one spacing below the spot at −70.25 + 35.
			Vector2 pos = new Vector2(0.0f, -h * 0.5f + spot - colRad);
			pyramid(slots, pos, colRad);

			scaleGame(0.0254f);
		}

		//---------------------------------------------------------------------------------------------------------------
		void scaleGame(float _scale)
		{
			// Cushions, pockets, areas and the slate are not scaled, so this must run before
			// makeExtraData derives them from the corners.
			ballRadius *= _scale;
			foreach(BSlot slot in slotList)
			{
				slot.p *= _scale;
			}

			foreach(BCorner corner in cornerList)
			{
				corner.p *= _scale;
			}

			foreach (BMarkArc a in markArcList)
			{
				a.center *= _scale;
				a.start *= _scale;
			}

			foreach (BMarkLine l in markLineList)
			{
				l.v0 *= _scale;
				l.v1 *= _scale;
			}

		}

		//---------------------------------------------------------------------------------------------------------------
		Color makeColor(int r, int g, int b)
		{
			// Converts 0–255 channels to Unity's 0–1 range; for example, 255 becomes 1.0.
			return new Color(r / 255f, g / 255f, b / 255f);
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeSquareSnooker()
		{
			name = "Square Snooker";

			float x = 1.0f;
			float y = 1.0f;

			// Unscaled 2×2 square with no pockets, listed up the left side and then across the
			// top.
			BCorner corner = new BCorner();
			corner.p = new Vector2(-x, -y);
			corner.type = BCorner.Type.corner;
			cornerList.Add(corner);

			corner = new BCorner();
			corner.p = new Vector2(-x, y);
			corner.type = BCorner.Type.corner;
			cornerList.Add(corner);

			corner = new BCorner();
			corner.p = new Vector2(x, y);
			corner.type = BCorner.Type.corner;
			cornerList.Add(corner);

			corner = new BCorner();
			corner.p = new Vector2(x, -y);
			corner.type = BCorner.Type.corner;
			cornerList.Add(corner);

			BSlot slot;

			BDescBall ballCue = new BDescBall (BBallType.cue);
			BDescBall ballRed = new BDescBall (BBallType.red);

			slot = new BSlot();
			slot.descBall = ballRed;
			slot.p = new Vector3(0, 0, 0);
			slotList.Add(slot);

			slot = new BSlot();
			slot.descBall = ballCue;
			slot.p = new Vector2(0f, -0.5f);
			slotList.Add(slot);
		}

		//---------------------------------------------------------------------------------------------------------------
		internal void makeExtraData()
		{
			// makeCushions must run first, because it fills pocketList, which makeTestExitPaths
			// walks. makeDeeArea reads markArcList[0], so the layout needs at least one mark arc.
			makeCushions();
			makeSlate();
			makeDeeArea();
			makeTestExitPaths();
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeDeeArea()
		{
			// Only the first mark arc is used to build areaDee.
			BMarkArc arc = markArcList[0];

			BShape t = new BShape();
			BShapeLine shape = new BShapeLine();
			t.lineList.Add(shape);
			t.name = "areaDee";
			int n = deeAccuracy;
			for (int i = 0; i < n; i++)
			{
				// Dividing by n − 1 includes both arc ends. For the snooker dee (angle π), this
				// gives 16 points π/15 apart.
				float ratio = (float)i / (n-1);
				float angle = ratio * arc.angle;

				float c = Mathf.Cos(angle);
				float s = Mathf.Sin(angle);

				Vector2 p = arc.start - arc.center;
				Vector2 newP = Vector2.zero;
				// Clockwise rotation about the arc centre. For the snooker dee, offset (−11.5, 0)
				// turned by π/2 becomes (0, 11.5), bulging toward the baulk end.
				newP.x = p.x * c + p.y * s;
				newP.y = p.y * c - p.x * s;
				shape.points.Add(arc.center + newP);
			}

			areaList.Add(t);
		}

		void makeSlate()
		{
			// Builds a polygon from the corners, then triangulates it by ear clipping into
			// slate.triangles, using indices into pt.
			List<Vector3> pt = new List<Vector3>();
			List<int> available = new List<int>();

			slate = new BMesh();
			slate.pts = pt;

			//---
			// boundary
			//---
			int nCor = cornerList.Count;
			for (int i = 0; i < nCor; i++)
			{
				BCorner c = cornerList[i];
				BCorner cPrev = cornerList[(i - 1 + nCor) % nCor];
				BCorner cNext = cornerList[(i + 1) % nCor];

				Vector2 preDir = c.p - cPrev.p;
				Vector2 postDir = cNext.p - c.p;
				preDir.Normalize();
				postDir.Normalize();

				// Left-hand normals: each edge line is moved by pocketCushionWidth, and the corner
				// point is where the two moved lines meet.
				Vector2 preNorm = new Vector2(-preDir.y, preDir.x);
				Vector2 postNorm = new Vector2(-postDir.y, postDir.x);

				// main pt
				Vector2 p0 = c.p + preNorm * con.pocketCushionWidth;
				Vector2 p1 = c.p + postNorm * con.pocketCushionWidth;

				Vector2 crossPt;
				// Parallel neighbouring edges have no crossing, so the moved point p0 is used.
				if (!XMaths.lineCross(out crossPt, p0, preDir, p1, postDir))
				{
					crossPt = p0;
				}
	
				// A plain corner adds one boundary point. A pocket adds a 6-point arc of radius
				// pocketHoleRadius around the crossing point.
				if (c.type == BCorner.Type.corner)
				{
					pt.Add(crossPt);
				}
				else
				{
					// π − acos(dot) is the angle between −preDir and postDir. For a square corner
					// it is π/2, so the arc points are 18° apart.
					float dot = Vector2.Dot(postDir, preDir);
					
					float angle = Mathf.PI - Mathf.Acos(dot);
					
					// The arc starts pocketHoleRadius back along the incoming edge and is swept
					// about the z axis through crossPt.
					Vector2 holePos = crossPt - preDir * con.pocketHoleRadius;
					Vector3 v0 = holePos;

					Vector3 normal = new Vector3(0, 0, 1);
					int nStep = 6;
					for (int i2 = 0; i2 < nStep; i2++)
					{
						float ratio = (float)i2 / (nStep - 1);
						float angle2 = angle * ratio;
						pt.Add(XMaths.rotateAboutAxis(v0, normal, crossPt, -angle2));
					}
				}
			}

			// Every boundary point starts as an unclipped polygon vertex, in boundary order.
			for (int i = 0; i < pt.Count; i++)
			{
				available.Add(i);
			}

			//---
			// slice ears
			//---
			Vector3[] ear = new Vector3[3];
			int[] earIndex = new int[3];
			// Each pass removes one ear's middle vertex, so a polygon of k points gives k − 2
			// triangles.
			while (available.Count > 3)
			{
				int n = available.Count;
				bool ok = false;
				// Candidate ears are three consecutive available vertices starting at i, wrapping
				// round.
				for (int i = 0; i < n; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						earIndex[j] = available[(i + j) % n];
						ear[j] = pt[earIndex[j]];
					}

					Vector2 targetDir = ear[1] - ear[0];
					Vector2 norm = new Vector2(targetDir.y, -targetDir.x);
					Vector2 dir = ear[2] - ear[1];

					// Rejects a triple that turns to the left of the first edge. Collinear triples
					// pass this test.
					if (Vector2.Dot(dir, norm) < 0) continue;

					// is point contained
					bool contain = false;
					// Checks every other vertex from i+3 round to i−1. A vertex on or inside all
					// three edges blocks the ear.
					int endCheckIndex = (i + 3) % n;
					int stepCheckIndex = endCheckIndex;
					while (stepCheckIndex != i)
					{
						Vector3 t = pt[available[stepCheckIndex]];
						bool clear = true;
						for (int j = 0; j < 3; j++)
						{
							Vector3 p0 = ear[j];
							Vector3 p1 = ear[(j + 1) % 3];
							Vector3 e = p1 - p0;
							Vector3 norm2 = new Vector3(e.y, -e.x, 0);
							// Uses the right-hand normal of each ear edge, matching the turn
							// direction accepted above.
							float d = Vector3.Dot(t - p0, norm2);
							if (d < 0)
							{
								clear = false;
								break;
							}
						}
						
						if (clear)
						{
							contain = true;
							break;
						}
						
						stepCheckIndex = (stepCheckIndex + 1) % n;
					}
					
					if (contain) continue;

					// Tests each ear edge against the polygon edges from i+3 up to the edge ending
					// at i−1. The two edges that share an ear vertex are not tested.
					for (int e = 0; e < 3; e++)
					{
						Vector2 e0 = ear[e];
						Vector2 e1 = ear[(e + 1) % 3];

						int index0 = (i + 3) % n;
						int index2 = (i - 1 + n) % n;
						int stepIndex = index0;
						while (stepIndex != index2)
						{
							Vector2 l0 = pt[available[stepIndex]];
							Vector2 l1 = pt[available[(stepIndex + 1) % n]];

							if (XMaths.segmentsCross(e0, e1, l0, l1))
							{
								contain = true;
								break;
							}

							stepIndex = (stepIndex + 1) % n;
						}

						
						if (contain) break;
					}

					if (contain) continue;

					ok = true;
					break;
				}


				//---
				if (!ok)
				{
					// When no triple passes, the first three available vertices are used, so the
					// loop still ends.
					Util.logger("ERROR: Failed to find face");
					for (int i = 0; i < 3; i++)
					{
						earIndex[i] = available[i];
					}
				}

				foreach (int i in earIndex)
				{
					slate.triangles.Add(i);
				}

				// Removing by value is enough because each index appears once in available.
				available.Remove(earIndex[1]);
			}

			// The last three vertices form the final triangle.
			for (int i = 0; i < 3; i++)
			{
				slate.triangles.Add(available[i]);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		void makeCushions()
		{
			// Turns corners into cushion geometry in this order: junctions, pockets, straight
			// cushions, arc pairs, index renumbering, then the outline segments in tableEdge.
			int nCorner = cornerList.Count;
			List<Junction> junctionList = new List<Junction>();
			for (int i = 0; i < nCorner; i++)
			{
				Junction j = new Junction();
				junctionList.Add(j);
				BCorner cPre = cornerList[(i - 1 + nCorner) % nCorner];
				BCorner c = cornerList[i];
				BCorner cPost = cornerList[(i + 1) % nCorner];
				j.isPocket = c.type == BCorner.Type.pocket;

				Vector2 preCorner = cPre.p;
				Vector2 curCorner = c.p;
				Vector2 postCorner = cPost.p;

				Vector2 preDir = curCorner - preCorner;
				Vector2 postDir = postCorner - curCorner;
				preDir.Normalize();
				postDir.Normalize();

				// Right-hand normals, unlike makeSlate, which offsets along left-hand normals.
				Vector2 preNorm = new Vector2(preDir.y, -preDir.x);
				Vector2 postNorm = new Vector2(postDir.y, -postDir.x);

				Vector2 junDir = preNorm + postNorm;
				junDir.Normalize();
				j.pocketDir = junDir;

				// Plain corners end both cushions exactly at the corner, so neighbouring straight
				// cushions meet there.
				if (!j.isPocket)
				{
					j.cushionEnd[0] = c.p;
					j.cushionEnd[1] = c.p;
				}
				else
				{
					Vector2 junTang = new Vector2(junDir.y, -junDir.x);

					// A point offset sideways from the corner by pocketEdgeRadius +
					// pocketHalfWidth. The line through it along junDir sets how far the arc
					// centre sits from the corner.
					Vector2 mirrorPt = curCorner + junTang * (con.pocketEdgeRadius + con.pocketHalfWidth);
					Vector2 mirrorN = junDir;
					// A line parallel to the incoming edge, pocketEdgeRadius to the −preNorm side.
					// Its crossing with the line above is the centre of the rounded cushion nose.
					Vector2 lineCrossPt = preCorner - preNorm * con.pocketEdgeRadius;
					Vector2 lineCrossDir = preDir;
					Vector2 center0;
					// If the lines do not cross, the error is logged and the centre falls back to
					// the origin.
					if (!XMaths.lineCross(out center0, mirrorPt, mirrorN, lineCrossPt, lineCrossDir))
					{
						Util.logger("ERROR: no cross found");
						center0 = Vector2.zero;
					}

					j.centerArc[0] = center0;
					// This puts the pocket mouth edge pocketHalfWidth sideways from the corner.
					j.pocketStart[0] = j.centerArc[0] - junTang * con.pocketEdgeRadius;
					// The tangent point where the straight cushion joins the nose arc.
					j.cushionEnd[0] = j.centerArc[0] + preNorm * con.pocketEdgeRadius;

					Vector2 mPt = curCorner;
					Vector2 mN = junTang;
					j.mirrorPt = mPt;
					j.mirrorN = mN;

					j.centerArc[1] = XMaths.mirror(j.centerArc[0], mPt, mN);
					j.pocketStart[1] = XMaths.mirror(j.pocketStart[0], mPt, mN);
					j.cushionEnd[1] = XMaths.mirror(j.cushionEnd[0], mPt, mN);
				}
			}

			// One pocket per pocket-type corner, in corner order, each with radius
			// pocketHoleRadius.
			for (int i = 0, m = cornerList.Count; i < m; i++)
			{
				BCorner c = cornerList[i];
				if (c.type != BCorner.Type.pocket) continue;

				BDescPocket p = new BDescPocket();
				pocketList.Add(p);
				p.pos = c.p;
				p.radius = con.pocketHoleRadius;
			}

			//---
			// cushions straight
			//---
			for (int i = 0; i < nCorner; i++)
			{
				// Every corner edge gives exactly one straight cushion, shortened to the junction
				// ends, so there are nCorner cushions.
				Junction j0 = junctionList[i];
				Junction j1 = junctionList[(i + 1) % nCorner];
				BCushionStraight c = new BCushionStraight();
				cushionStraightList.Add(c);
				c.v0 = j0.cushionEnd[1];
				c.v1 = j1.cushionEnd[0];
				Vector2 d = c.v1 - c.v0;
				c.length = d.magnitude;
				c.paralell = d * (1.0f / c.length);
				Vector2 norm = new Vector2(d.y, -d.x);
				norm.Normalize();
				c.normal = norm;
			}

			//---
			// arcs
			//---
			for (int i = 0; i < nCorner; i++)
			{
				// Arcs are appended in pairs for each pocket: the incoming-side arc, then its
				// mirrored twin.
				Junction j0 = junctionList[i];
				if (!j0.isPocket) continue;
				BCushionArc c = new BCushionArc();
				cushionArcList.Add(c);
				c.center = j0.centerArc[0];
				c.radius = con.pocketEdgeRadius;
				// The arc runs from the tangent point to the pocket mouth point. acos gives the
				// unsigned angle, which is negated when the mouth lies on the negative side of
				// startDir's right normal.
				c.startDir = j0.cushionEnd[0] - c.center;
				c.startDir.Normalize();
				Vector2 d = j0.pocketStart[0] - c.center;
				d.Normalize();
				float _dot = Vector2.Dot(d, c.startDir);
				c.angle = Mathf.Acos(_dot);
				Vector2 norm = new Vector2(c.startDir.y, -c.startDir.x);
				float _dot2 = Vector2.Dot(d, norm);
				if (_dot2 < 0) c.angle *= -1;

				// mirror
				BCushionArc c2 = new BCushionArc();
				cushionArcList.Add(c2);
				c2.angle = -c.angle;
				c2.center = XMaths.mirror(c.center, j0.mirrorPt, j0.mirrorN);
				c2.radius = c.radius;
				c2.startDir = XMaths.mirror_d(c.startDir, j0.mirrorN);
			}

			// Indices are set after both lists are complete so that each index equals the item's
			// list position.
			for (int i = 0; i < cushionStraightList.Count; i++)
			{
				cushionStraightList[i].index = i;
			}
			for (int i = 0; i < cushionArcList.Count; i++)
			{
				cushionArcList[i].index = i;
			}
				
			// One outline per edge from junction i to i+1: a tail point, an optional nose arc,
			// both cushion ends, an optional nose arc and another tail point.
			for (int i = 0; i < nCorner; i++)
			{
				BTableEdge.Segment segment = new BTableEdge.Segment();
				tableEdge.segmentList.Add(segment);
				Junction cPre = junctionList[i];
				Junction c = junctionList[(i + 1) % nCorner];


				int arcCount = 6;
				Vector2 preCorner = cPre.cushionEnd[1];
				Vector2 postCorner = c.cushionEnd[0];
				Vector2 outDir = postCorner - preCorner;
				outDir.Normalize();
				Vector2 outNorm = new Vector2(outDir.y, -outDir.x);

				// A tail 0.2 behind the pocket mouth along −pocketDir. addArc leaves out its end
				// point, which is supplied by the cushionEnd added below.
				if (cPre.isPocket)
				{
					Vector2 slot0 = cPre.pocketStart[1] - cPre.pocketDir * 0.2f;
					segment.vertices.Add(slot0);

					Vector2 v0 = cPre.pocketStart[1];
					Vector2 v1 = cPre.cushionEnd[1];
					addArc(segment.vertices, v0, v1, cPre.centerArc[1], arcCount);
				}
				else
				{
					// A plain corner gets a tail 1.0 back along −pocketDir, which the slice below
					// trims.
					segment.vertices.Add(cPre.cushionEnd[1] - cPre.pocketDir * 1.0f);
				}


				segment.vertices.Add(cPre.cushionEnd[1]);
				segment.vertices.Add(c.cushionEnd[0]);
				if (c.isPocket)
				{
					Vector2 v0 = c.cushionEnd[0];
					Vector2 v1 = c.pocketStart[0];
					addArc(segment.vertices, v0, v1, c.centerArc[0], arcCount);

					Vector2 slot1 = c.pocketStart[0] - c.pocketDir * 0.2f;
					segment.vertices.Add(slot1);
				}
				else
				{
					segment.vertices.Add(c.cushionEnd[1] - c.pocketDir * 0.2f);
				}

				// Clips away everything more than pocketCushionWidth beyond the cushion line on
				// the −outNorm side.
				Vector2 offsetPt = preCorner - outNorm * con.pocketCushionWidth;
				segment.vertices = Slice(segment.vertices, offsetPt, outDir);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		public void addArc(List<Vector3> output, Vector2 v0, Vector2 v1, Vector2 center, int nArc)
		{
			// Gives nArc points along the chord from v0 toward v1, each pushed out to the circle
			// of radius |v0 − center|.
			float radius = (v0 - center).magnitude;
			for (int j = 0; j < nArc; j++)
			{
				// j/nArc never reaches 1, so v1 is left out. For nArc 6 the ratios are 0, 1/6 …
				// 5/6.
				float ratio = (float)j / nArc;
				Vector2 v = Vector2.Lerp(v0, v1, ratio);
				Vector2 d = v - center;

				float m = d.magnitude;
				// Rescales the chord point's offset from the centre to the arc radius.
				v = center + radius / m * d;

				output.Add(v);
			}
		}

		//---------------------------------------------------------------------------------------------------------------
		public List<Vector3> Slice(List<Vector3> pt, Vector2 linePt, Vector2 lineDir)
		{
			// Clips a closed polygon against one line and keeps the side where the dot with the
			// right-hand normal of lineDir is ≥ 0. Points on the line count as kept. Output points
			// have z = 0.
			List<Vector3> r = new List<Vector3>();

			Vector2 lineNormal = new Vector2(lineDir.y, -lineDir.x);
			int nPt = pt.Count;
			for (int i = 0; i < nPt; i++)
			{
				Vector2 pt0 = pt[i];
				Vector2 pt1 = pt[(i + 1) % nPt];

				float d0 = Vector2.Dot(pt0 - linePt, lineNormal);
				float d1 = Vector2.Dot(pt1 - linePt, lineNormal);

				float denom = d1 - d0;

				// Each edge adds its start point if kept, plus the crossing point if the edge
				// crosses the line.
				if (d0 >= 0)
				{
					r.Add(pt0);
					// an inside end point is kept as the next edge's start point
					if (d1 < 0)
					{
						// This is the fraction along the edge where the signed distance reaches
						// zero. For example, d0 = 2 and d1 = −2 give 0.5, the midpoint.
						float ratio = (-d0) / denom;
						r.Add(Vector2.Lerp(pt0, pt1, ratio));
					}
				}
				else
				{
					if (d1 >= 0)
					{
						float ratio = (-d0) / denom;
						r.Add(Vector2.Lerp(pt0, pt1, ratio));
					}
				}
			}
			return r;
		}
	}
}
