/*
 * Shows a tournament bracket as a zoomable, pannable world-space table drawn by an orthographic
 * camera. enter() places a name entry for each player slot, a spline connector for each pair
 * leading into the next round's column, and a header for each round, and it grows worldRange so it
 * bounds every name box; exit() destroys all of them. Each update() runs updateScroll(), which
 * turns finger drags, pinches and the mouse wheel into viewPos and worldWindowHeight, then points
 * both cameras at viewPos and pins the headers under the title box. The touch callbacks only
 * maintain dragList, which updateScroll reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UiStuff;
using DalviLin;

public class FStateShowTournamentTable : FState, UiTouchBoss.IEvent {

	/// <summary>
	/// Layout sizes in world units, serializable so they can be set from the inspector.
	/// </summary>
	[System.Serializable]
	public class TableSizes {

		public float nameWidth;
		public float nameHeight;

		/// <summary>
		/// Horizontal distance from one round's column to the next.
		/// </summary>
		public float roundWidth;
		/// <summary>
		/// Vertical step between pairs in the first round; enter() doubles it every round so each
		/// pair sits between its two source pairs.
		/// </summary>
		public float startGameSpace;
		/// <summary>
		/// Width given to every connector spline.
		/// </summary>
		public float lineHeight;
		/// <summary>
		/// Gap kept between a connector's ends and the name boxes it joins.
		/// </summary>
		public float connectorOffset;
	}
	public TableSizes tableSizes = new TableSizes();

	public Material	connectorMaterial;
	/// <summary>
	/// Exponent scale for the scroll wheel: the window height is multiplied by 2^(-axis*speed), so
	/// with speed 1 an axis value of 1 halves it and zooms in.
	/// </summary>
	public float mouseWheelSpeed = 1f;
	/// <summary>
	/// Seconds a released drag keeps coasting; the coast speed falls linearly to zero over this
	/// time.
	/// </summary>
	public float inertiaTime = 1f;

	public Text title;
	public RectTransform titleBox;
	public Camera myCamera;
	public Camera columnCamera;
	public RectTransform displayArea;
	public RenderNameEntry nameEntry;
	public ColumnHeader columnHeader;

	public GameObject okayButton;
	public GameObject cancelButton;

	/// <summary>
	/// Objects instantiated by enter() and destroyed by exit().
	/// </summary>
	private List<GameObject> names;
	private List<GameObject> connectors;

	/// <summary>
	/// Bounds of every name box placed, used to clamp viewPos and to set the zoom limits.
	/// </summary>
	private  XRange2 worldRange;

	private List<UiTouchBoss.Finger>	dragList;
	/// <summary>
	/// Set when a finger joins or leaves dragList; the next updateScroll skips pinch zoom for that
	/// frame and then clears the flag.
	/// </summary>
	private bool		fingersChanged;

	/// <summary>
	/// Zoom limits as visible world height, recomputed by enter() from the table size.
	/// </summary>
	private float		minWindowHeight = 10f;
	private float		maxWindowHeight = 1000f;
	/// <summary>
	/// Current visible height in world units; the camera's orthographic size is half of this.
	/// </summary>
	private float		worldWindowHeight;

	/// <summary>
	/// One sample of the view position and the frame time that led to it, used to estimate fling
	/// speed.
	/// </summary>
	private struct PosHistory {
		public float dt;
		public Vector2 p;

		public PosHistory(Vector2 _p, float _dt) {
			p = _p;
			dt = _dt;
		}
	}

	/// <summary>
	/// Fling velocity in world units per second, applied while coastTime is positive.
	/// </summary>
	private Vector2		scrollInertia;

	private Vector2		viewPos;

	/// <summary>
	/// Whether any finger was dragging at the end of the last updateScroll, so the frame on which
	/// the last finger lifts can be detected.
	/// </summary>
	private bool		wasDragging;
	/// <summary>
	/// Last four view positions, oldest first; iViewPosHistory counts the filled slots.
	/// </summary>
	private PosHistory[] viewPosHistory = new PosHistory[4];
	private int 		iViewPosHistory;
	private float		coastTime;

/******************************************************************************/

	private GameObject	connectorParent;
	/// <summary>
	/// Folders made once in awake() and kept across enter and exit; only their children are
	/// destroyed.
	/// </summary>
	private GameObject	columnParent;
	List<GameObject>	columnHeaders;

	/// <summary>
	/// Registers for touch events and resets all drag, fling and view state.
	/// </summary>
	void OnEnable()		{
		UiTouchBoss.addReceiver(this);
		fingersChanged = false;
		scrollInertia = Vector2.zero;
		dragList = new List<UiTouchBoss.Finger>();
		iViewPosHistory = 0;
		wasDragging = false;
		viewPos = Vector2.zero;
		coastTime = 0f;
	}

	void OnDisable()	{
		UiTouchBoss.subReceiver(this);
		dragList = null;
	}

	public void tchOnTap(UiTouchBoss.Finger _finger) {
	}

	/// <summary>
	/// Every drag start is accepted and recorded; movement is read from the finger in updateScroll,
	/// which is why the continue callback is empty.
	/// </summary>
	public bool tchOnDragStart(UiTouchBoss.Finger _finger) {
		dragList.Add(_finger);
		fingersChanged = true;
		return true;
	}

	public void tchOnDragContinue(UiTouchBoss.Finger _finger) {
	}

	public void tchOnDragEnd(UiTouchBoss.Finger _finger) {
		dragList.Remove(_finger);
		fingersChanged = true;
	}

	/// <summary>
	/// Runs one frame of view control in this order: pinch zoom, wheel zoom and clamp, then either
	/// pan by drag or fling set-up on the release frame, then the decaying coast, the clamp to the
	/// table, and finally the history sample for later fling estimates.
	/// </summary>
	private void updateScroll() {
		// Zoom
		if (!fingersChanged && dragList.Count > 1) {
			// Bounding boxes of all fingers' previous and current positions; their size ratio
			// gives the pinch scale.
			XRange2 oldPixelRange = new XRange2();
			XRange2 newPixelRange = new XRange2();
			foreach(UiTouchBoss.Finger finger in dragList) {
				oldPixelRange.update(finger.oldPixelPos);
				newPixelRange.update(finger.pixelPos);
			}
			Vector2 oldSize = oldPixelRange.getSize();
			Vector2 newSize = newPixelRange.getSize();

			// A box with zero width or height, such as two fingers level with each other, would
			// divide by zero, so zoom waits until both boxes have area.
			if (oldSize.x > 0 && newSize.x > 0 &&
				oldSize.y > 0 && newSize.y > 0) {

				// Could compute either ratio of width or ratio of height
				// here, but I add them together to be more symetrical,
				// and therefore better.

				float w = 0.5f * (oldSize.x / newSize.x + oldSize.y / newSize.y);
				// Spreading the fingers makes the new box larger, so w < 1 and the view zooms in:
				// a 100x100 box growing to 200x200 gives w = 0.5*(0.5+0.5) = 0.5, which halves the
				// visible height.
				worldWindowHeight *= w;
			}
		}

		// Desktop Mouse scrollwheel.
		float wheelAxis = Input.GetAxis("Mouse ScrollWheel");
		worldWindowHeight *= Mathf.Pow(2f, -wheelAxis * mouseWheelSpeed);
		worldWindowHeight = Mathf.Clamp(worldWindowHeight, minWindowHeight, maxWindowHeight);

		// Pan
		Vector2 windowSize = new Vector2(Screen.width, Screen.height);
		float worldWindowWidth = worldWindowHeight * (windowSize.x / windowSize.y);

		// Any drag cancels an active fling.
		if (dragList.Count != 0) {
			scrollInertia = Vector2.zero;
			Vector2 delta = Vector2.zero;
			foreach(UiTouchBoss.Finger finger in dragList) {
				// The deltas of all fingers are summed, not averaged.
				delta += finger.pixelPos - finger.oldPixelPos;
			}

			Vector2 pixelToWorld;
			pixelToWorld.x = delta.x / windowSize.x;
			pixelToWorld.y = delta.y / windowSize.y;

			// The delta is a fraction of the screen scaled to the visible world size; x is
			// subtracted so the table follows the finger, while y is added because the camera in
			// update() uses world -Y as its up direction.
			viewPos.x -= pixelToWorld.x * worldWindowWidth;
			viewPos.y += pixelToWorld.y * worldWindowHeight;
		} else if (wasDragging) {
			// Release frame: the fling velocity is the distance across the stored samples divided
			// by their summed frame times.
			float sumDt = 0;
			for(int ii = 0; ii < iViewPosHistory; ++ii) {
				sumDt += viewPosHistory[ii].dt;
			}
			Vector2 firstP = viewPosHistory[0].p;
			Vector2 lastP = viewPosHistory[iViewPosHistory - 1].p;
			if (sumDt != 0f) {
				scrollInertia = (lastP - firstP) * (1f / sumDt);

				coastTime = inertiaTime;
			} else {
				scrollInertia = Vector2.zero;
			}
		}

		coastTime -= Time.deltaTime;
		if (coastTime < 0f) {
			coastTime = 0f;
		} else {
			// Speed scales with the share of coast left: with inertiaTime 1, a fling at 10 units/s
			// moves at 5 units/s after half a second.
			viewPos += scrollInertia * (coastTime / inertiaTime) * Time.deltaTime;
		}

		viewPos = worldRange.clamp(viewPos);

		int len = viewPosHistory.Length;
		// When the history is full, every sample shifts down one place so the oldest is dropped
		// before the new one is appended.
		if (iViewPosHistory == len) {
			for(int ii = 1; ii < len; ++ii) {
				viewPosHistory[ii - 1] = viewPosHistory[ii];
			}
			--iViewPosHistory;
		}
		viewPosHistory[iViewPosHistory++] = new PosHistory(viewPos, Time.deltaTime);

		fingersChanged = false;
		wasDragging = (dragList.Count > 0);
	}

/******************************************************************************/

	public override void awake() {
		base.awake();

		// These folders keep connectors and column headers apart from the name entries, which are
		// parented to this object directly.
		connectorParent = makeFolder("Connectors");
		columnParent = makeFolder("ColumnHeaders");

		// The templates stay hidden; enter() works on active clones of them.
		nameEntry.gameObject.SetActive(false);
		columnHeader.gameObject.SetActive(false);
	}

	private GameObject makeFolder(string _name) {
		GameObject parent = new GameObject();
		parent.name = _name;
		parent.transform.SetParent(gameObject.transform);
		parent.transform.position = Vector3.zero;
		parent.transform.eulerAngles = Vector3.zero;
		return parent;
	}

	/// <summary>
	/// Destroys everything enter() created and hides the front-end tournament tree that enter()
	/// showed.
	/// </summary>
	public override void exit() {
		base.exit();
		killList(names);
		killList(connectors);
		killList(columnHeaders);

		Main.guiFront.tournamentRoot.enableTree(false);
	}

	private void killList(List<GameObject> list) {
		foreach(GameObject name in list) {
			name.transform.SetParent(null);
			DestroyImmediate(name);
		}
		list.Clear();
	}

	/// <summary>
	/// Clones the name template at playerPos, labels it from the profile with that id, and grows
	/// worldRange to cover the box from playerPos to playerPos plus the name size.
	/// </summary>
	private GameObject AddEntry(int id, Vector2 playerPos) {
		GameObject obj = Instantiate(nameEntry.gameObject);
		obj.SetActive(true);
		names.Add(obj);
		RenderNameEntry cp = obj.GetComponent<RenderNameEntry>();

		string name = "?";
		// A negative id gives a blank entry; any other id indexes main.profiles. The flag passed
		// to set() marks profile id 0.
		if (id < 0) {
			name = string.Empty;
		} else {
			name = main.profiles[id].name;
		}
		obj.name = "Player_" + name;
		cp.set(name, tableSizes, id == 0);

		Transform tr = obj.transform;
		tr.SetParent(gameObject.transform);
		tr.localScale = new Vector3(1, 1, 1);
		tr.eulerAngles = new Vector3(0, 180, 0);
		tr.position = new Vector3(playerPos.x, playerPos.y, 0);
		worldRange.update(playerPos);

		Vector2 playerSize = new Vector2(tableSizes.nameWidth, tableSizes.nameHeight);
		worldRange.update(playerPos + playerSize);
		return obj;
	}

	/// <summary>
	/// Lays out the whole bracket from the player profile's tournament, then fits the zoom limits
	/// to it and starts fully zoomed out at its centre.
	/// </summary>
	public override void enter() {
		base.enter();
		cancelled = false;

		connectors = new List<GameObject>();
		names = new List<GameObject>();

		makeColumnHeaders();

		Main.guiFront.tournamentRoot.enableTree(true);

		okayButton.GetComponentInChildren<Text>().text 
			= Words.get ("CONTINUE_TOURNAMENT");
		cancelButton.GetComponentInChildren<Text>().text 
			= Words.get ("PAUSE_TOURNAMENT");

		finished = false;

		Tournament tn = Main.playerProfile.tournament;

		int nPlayersInRound = tn.rounds[tn.iRound].players.Length;

		string titleText = string.Empty;

		switch(tn.rules) {
		case BallGame.BRules.nineBall:
		titleText += Words.get("NINE_BALL");
		break;
		case BallGame.BRules.pool:
		titleText += Words.get("POOL");
		break;
		case BallGame.BRules.snooker:
		titleText += Words.get("SNOOKER");
		break;
		default:
		titleText += "?";
		break;
		}
		titleText += "-";

		// Counts other than 1, 2, 4 and 8 show the round text with "#1" replaced by a space and
		// the 1-based round number.
		switch (nPlayersInRound) {
		default:
		titleText += Words.get("ROUND");
		titleText = titleText.Replace("#1", " " + (tn.iRound + 1));
		break;
		case 1:
		titleText += Words.get("FINISHED");
		break;
		case 2:
		titleText += Words.get("FINAL");
		break;
		case 4:
		titleText += Words.get("SEMI_FINAL");
		break;
		case 8:
		titleText += Words.get("QUARTER_FINAL");
		break;
		}
		title.text = titleText;

		worldRange = new XRange2();

		Vector2 roundPos = Vector2.zero;
		float nameSep = tableSizes.startGameSpace;
		for(int ir = 0; ir < tn.rounds.Count; ++ir) {
			// The round before the last is treated as the final: its single connector runs
			// straight across, and the column after it is not shifted down.
			bool isFinal = (ir == tn.rounds.Count - 2);

			Tournament.Round round = tn.rounds[ir];

			// nameNextRoundEnd tracks where connectors land in the next column; it starts half a
			// pair step down, midway between this round's first two pairs.
			Vector2 nameNextRoundStart = roundPos;
			Vector2 nameNextRoundEnd = roundPos;
			nameNextRoundEnd.x += tableSizes.roundWidth;

			if (!isFinal) {
				nameNextRoundEnd.y += nameSep * 0.5f;
			}

			// A round with fewer than two players shows only its first player, as the winner.
			int nPairs = round.players.Length / 2;
			if (nPairs == 0) {
				// Display winner.
				int winner = round.players[0];
				Vector2 namePos = nameNextRoundStart;
				AddEntry(winner, namePos);
			} else {
				for(int ip = 0; ip < nPairs; ++ip) {
					bool thisIsRed = false;

					for(int ipp = 0; ipp < 2; ++ipp) {
						int player = round.players[ip * 2 + ipp];
						thisIsRed |= (player == 0);

						Vector2 namePos = nameNextRoundStart;
						if ((ipp & 1) != 0) {
							namePos.y += tableSizes.nameHeight;
						}
						AddEntry(player, namePos);
					}

					GameObject connector = new GameObject();
					connector.name = "Con" + ir + ":" + ip;
					connector.transform.SetParent(connectorParent.transform);
					connector.transform.position = Vector3.zero;
					connector.transform.eulerAngles = Vector3.zero;

					connectors.Add(connector);
					SplineSegmentRender rend = connector.AddComponent<SplineSegmentRender>();

					SplineSegmentRender.InitData initData = new SplineSegmentRender.InitData();

					Vector3[] points = new Vector3[4];

					initData.stepCount = 16;
					initData.material = connectorMaterial;
					// A pair containing profile id 0 is drawn red only in rounds before the
					// current round; every other connector is white.
					initData.color = (thisIsRed && ir < tn.iRound) ? Color.red : Color.white;
					rend.init(initData);
					rend.setWidth(tableSizes.lineHeight);

					Vector2 conStart = nameNextRoundStart;
					conStart.x = conStart.x + tableSizes.nameWidth + tableSizes.connectorOffset;
					Vector2 conEnd = nameNextRoundEnd;
					conEnd.x = conEnd.x - tableSizes.connectorOffset;

					// Even pairs end half a name height above the landing point and odd pairs half
					// below it. With startGameSpace 4, first-round pairs at y 0, 4, 8 and 12 land
					// at 2 and 10, which are the next round's pair positions once roundPos.y moves
					// by 2 and nameSep becomes 8.
					if (!isFinal) {
						if ((ip & 1) == 0) {
							conEnd.y = conEnd.y - tableSizes.nameHeight * 0.5f;
						} else {
							conEnd.y = conEnd.y + tableSizes.nameHeight * 0.5f;
						}
					}

					// The inner control points sit 40% of the span in from each end at the same
					// height, so the curve leaves and enters horizontally; a span of 10 gives
					// offsets of 4.
					float cww = conEnd.x - conStart.x;
					Vector2 dc = new Vector2(cww * 0.4f, 0);
					points[0] = conStart;
					points[1] = conStart + dc;
					points[2] = conEnd - dc;
					points[3] = conEnd;

					rend.setControlPoints(points);

					nameNextRoundStart.y += nameSep;

					// After each odd pair the landing point moves on by two steps, to the next
					// pair slot in the next column.
					if ((ip & 1) == 1) {
						nameNextRoundEnd.y += nameSep * 2;
					}
				}
			}

			if (!isFinal) {
				roundPos.y += nameSep * 0.5f;
			}
			roundPos.x += tableSizes.roundWidth;
			nameSep *= 2;
		}
		Vector2 worldMidPos = worldRange.getMiddle();
		Vector3 worldRangeMid 
			= new Vector3(worldMidPos.x, worldMidPos.y, 0);
		viewPos = worldRangeMid;

		Vector2 worldRangeSize = worldRange.getSize();

		Vector2 displayAreaSize = new Vector2(Screen.width, Screen.height);
		float displayAreaAspect = displayAreaSize.x / displayAreaSize.y;
		// The zoomed-out limit is the table's height, raised when the table is wider than that
		// height shows at the screen aspect: a 100x20 table on a 16:9 screen gives a width of
		// 35.6, which is less than 100, so the height becomes 100/1.78, about 56.25.
		maxWindowHeight = worldRange.getSize().y;
		float width = maxWindowHeight * displayAreaAspect;
		if (width < worldRangeSize.x) {
			width = worldRangeSize.x;
			maxWindowHeight = width / displayAreaAspect;
		}
	
		// The zoom-in limit is four name heights, never above the zoom-out limit.
		minWindowHeight = tableSizes.nameHeight * 4;
		minWindowHeight = Mathf.Min(minWindowHeight, maxWindowHeight);
		worldWindowHeight = maxWindowHeight;
	}

	internal bool isCancelled() {
		return cancelled;
	}

/******************************************************************************/

	private void makeColumnHeaders() {
		// One header per round, labelled by the round's player count; other counts use the round
		// text with "#1" replaced by the 1-based round number and no space.
		columnHeaders = new List<GameObject>();

		Tournament tn = Main.playerProfile.tournament;

		for(int ir = 0; ir < tn.rounds.Count; ++ir) {
			GameObject obj = Instantiate(columnHeader.gameObject);
			columnHeaders.Add(obj);
			obj.SetActive(true);
			obj.transform.SetParent(columnParent.transform);

			ColumnHeader ch = obj.GetComponent<ColumnHeader>();

			Vector2 size = new Vector2(
				tableSizes.roundWidth, 
				tableSizes.nameHeight);

			string roundName;

			switch(tn.rounds[ir].players.Length) {
			default:
				roundName = Words.get("ROUND");
				roundName = roundName.Replace("#1", string.Empty + (ir + 1));
				break;
			case 8:
				roundName = Words.get("QUARTER_FINAL");
				break;
			case 4:
				roundName = Words.get("SEMI_FINAL");
				break;
			case 2:
				roundName = Words.get("FINAL");
				break;
			case 1:
				roundName = Words.get("WINNER");
				break;
			}

			ch.set(roundName, size, ir);
		}
	}

	/// <summary>
	/// Keeps the headers at the top edge of the title box while the table scrolls: the box's
	/// top-left screen y is turned into a world y through myCamera and offset by one name height,
	/// and headers are spaced one roundWidth apart from x 0, like the columns.
	/// </summary>
	private void updateColumnHeader() {
		Vector2 tlpos;
		Vector2 brpos;
		Util.getRange(titleBox, out tlpos, out brpos);

		Vector3 worldPos = new Vector3(0, tlpos.y, 0);

		Ray ray = myCamera.ScreenPointToRay(worldPos);

		Tournament tn = Main.playerProfile.tournament;

		Vector2 pos = Vector2.zero;
		pos.y = ray.origin.y;
		pos.y += tableSizes.nameHeight;
		for(int ir = 0; ir < tn.rounds.Count; ++ir) {
			GameObject obj = columnHeaders[ir];
			obj.GetComponent<ColumnHeader>().setPosition(pos);
			pos.x += tableSizes.roundWidth;
		}
	}

/******************************************************************************/

	private bool cancelled;
	/// <summary>
	/// Ends the state; isCancelled() stays false.
	/// </summary>
	public void onOkay() {
		finished = true;
	}
	/// <summary>
	/// Ends the state and marks it cancelled for isCancelled().
	/// </summary>
	public void onCancelled() {
		finished = true;
		cancelled = true;
	}

	override public void update() {
		base.update();

		// Once finished, no further input or camera changes are applied.
		if (finished) { return; }

		updateScroll();

		Rect rectDisp = getDisplayArea();
		
		float windW = Screen.width;
		float windH = Screen.height;

		// Turns the centre-relative rect from getDisplayArea back into a bottom-left pixel rect,
		// so the camera draws only inside displayArea.
		Rect pixelRect = new Rect(
			(rectDisp.xMin + windW * 0.5f), 
			rectDisp.yMin + windH * 0.5f - rectDisp.height, 
			rectDisp.width, 
			rectDisp.height);

		myCamera.pixelRect = pixelRect;

		Transform camTran = myCamera.transform;
		Vector3 worldRangeMid = new Vector3(viewPos.x, viewPos.y, 0);
		Vector3 dir = new Vector3(0, 0, -1);
		// The camera sits 10 units along +Z from viewPos and looks back at it, with world -Y as
		// up.
		Vector3 up = new Vector3(0, -1, 0);
		myCamera.orthographicSize = 0.5f * worldWindowHeight;
		camTran.position = worldRangeMid - dir * 10f;
		camTran.LookAt(worldRangeMid, up);

		// The column camera copies the table camera's rect, size and position so the headers line
		// up with the columns.
		columnCamera.pixelRect = myCamera.pixelRect;
		columnCamera.orthographicSize = myCamera.orthographicSize;

		Transform columnCameraTran = columnCamera.transform;
		columnCameraTran.position = camTran.position;
		columnCamera.transform.LookAt(worldRangeMid, up);

		updateColumnHeader();
	}

	/// <summary>
	/// Returns the bounding box of displayArea's world corners, with x relative to the screen
	/// centre and y as its top edge relative to the centre. For example, corners from (100,50) with
	/// size 400x300 on an 800x600 screen give (-300, 50, 400, 300), which update() maps back to x
	/// 100, y 50.
	/// </summary>
	internal Rect getDisplayArea() {
		Vector3[] worldCor = new Vector3[4];
		displayArea.GetWorldCorners(worldCor);

		XRange3 cornerRange = new XRange3();
		foreach(Vector3 wc in worldCor) {
			cornerRange.update(wc);
		}

		float windW = Screen.width;
		float windH = Screen.height;

		Vector3 cs = cornerRange.getSize();

		return new Rect(
			cornerRange.lo.x - windW * 0.5f,
			cornerRange.lo.y - windH * 0.5f + cs.y,
			cs.x,
			cs.y);
	}
}
