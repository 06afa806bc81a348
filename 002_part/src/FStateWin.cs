/*
 * Shows the end-of-tournament screen. enter() turns on its GUI and scene, puts the game name into
 * the title, and picks a message and a trophy from the round reached. update() spins that trophy
 * inside the cameraFocus rectangle until any touch or onOkay() finishes the state, and exit()
 * hides both trees again.
 */
using UnityEngine;
using UnityEngine.UI;
using DalviLin;

public class FStateWin : FState {

	public Text title;
	public Text information;
	public GameObject scene;
	public GameObject rootGui;

	public GameObject[]   trophies;

	public RectTransform cameraFocus;
	public Camera		myCamera;

	public float turnSpeed = 90f;

	private float		angle;

	private GameObject	trophy;

	private AnyTouch anyTouch;

	public override void enter() {
		base.enter();

		rootGui.enableTree(true);
		scene.enableTree(true);

		anyTouch.enter();

		Tournament tn = Main.playerProfile.tournament;

		string titleStr = Words.get("TOURNAMENT_OVER");
		titleStr = titleStr.Replace("#1", getGameName(tn.rules));

		title.text = titleStr;

		string infoStr;

		// Round index 0, 1 and 2 give the quarter-final, semi-final and final messages; any other
		// index gives the win message.
		switch(tn.iRound) {
		case 0:
		infoStr = Words.get("TOURNAMENT_LOSE_QUARTER");
		break;
		case 1:
		infoStr = Words.get("TOURNAMENT_LOSE_SEMI");
		break;
		case 2:
		infoStr = Words.get("TOURNAMENT_LOSE_FINAL");
		break;
		default:
		infoStr = Words.get("TOURNAMENT_WIN");
		break;
		}

		information.text = infoStr;

		angle = 0;

		foreach(GameObject obj in trophies) {
			obj.SetActive(false);
		}

		// There is one trophy per round index, and later rounds use the last trophy; all the
		// others were hidden above.
		int troph = Mathf.Min(tn.iRound, trophies.Length - 1);
		trophy = trophies[troph];

		trophy.SetActive(true);
	}

	private string getGameName(int rules) {
		switch(rules) {
		case BallGame.BRules.nineBall:
		return Words.get("NINE_BALL");
		case BallGame.BRules.pool:
		return Words.get("POOL");
		case BallGame.BRules.snooker:
		return Words.get("SNOOKER");
		default:
		return "?";
		}
	}

	public override void exit() {
		base.exit();

		rootGui.enableTree(false);
		scene.enableTree(false);
	}

	override public void update() {
		base.update();

		if (anyTouch.update()) { finished = true; }

		Vector2		tlpos;
		Vector2		brpos;
		Util.getRange(cameraFocus, out tlpos, out brpos);
		Rect		pixelRect = new Rect(tlpos.x, tlpos.y, (brpos.x - tlpos.x), (brpos.y - tlpos.y));

		myCamera.pixelRect = pixelRect;

		// The trophy turns turnSpeed degrees per second about Y, so a speed of 90 makes one full
		// turn every four seconds.
		angle =	XMaths.fixAngleDeg(angle + turnSpeed * Time.deltaTime);

		trophy.transform.eulerAngles = new Vector3(0, angle, 0);
	}

	public void onOkay() {
		finished = true;
	}
}
