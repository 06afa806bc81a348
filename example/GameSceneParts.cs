/*
 * Continues GameScene with the pieces makeStates hands off: the four trophies of the win scene,
 * the help viewer with its document prefab and controls, and the in-game screen. makeGuiGame uses
 * the same 1280 by 720 coordinates as the rest of the scene. It places the play area, the players'
 * lines, the shot controls and the toolbar as rectangles on the canvas, and wires the toolbar
 * buttons to FStateGame's methods. toggle and directionTool are small builders that makeGuiGame
 * calls for its repeated pieces.
 */
using UnityEngine;
using UnityEngine.UI;
using UiStuff;
using static Example.Ui;

namespace Example
{
	static partial class GameScene
	{
		// one trophy per stage reached: out in the quarter-final, the semi-final, the final, the winner
		static GameObject[] makeTrophies(Transform _scene)
		{
			// The array index follows the names array, from bronze at 0 to the winners' cup at 3.
			var trophies = new GameObject[4];
			string[] names = { "bronzeTrophy", "silverTrophy", "goldTrophy", "winnersCup" };
			for (int i = 0; i < 4; i++)
			{
				trophies[i] = model(names[i], _scene, box(0.5f), Color.white);
			}
			return trophies;
		}

		// the help document's viewer, off until HELP opens it
		static ModeDoc makeHelp(Transform _prefabs, RectTransform _canvas)
		{
			var help = add<ModeDoc>("stateHelp", null);
			help.gameObject.SetActive(false);
			// The document prefab goes under the inactive prefab holder. Its text, icon and line
			// templates are its children.
			var doc = add<RDoc>("document", _prefabs);
			doc.textMeshTemplate = obj("text", doc.transform);
			// The text template pairs a TextMesh at font size 16 with a MeshRenderer on the same
			// object.
			doc.textMeshTemplate.AddComponent<TextMesh>().fontSize = 16;
			doc.textMeshTemplate.AddComponent<MeshRenderer>();
			doc.iconTemplate = model("icon", doc.transform, box(0.5f), Color.white);
			doc.lineTemplate = model("line", doc.transform, box(0.5f), new Color(0f, 0f, 0f));
			doc.lineWidth = 10f;
			doc.wireWidth = 0.1f;
			help.rDocPrefab = doc;
			help.theme = new ModeDoc.Theme { bodyBack = "docBack" };
			// The camera and backdrop are children of the help object, so they start inactive with
			// it.
			help.myCamera = add<Camera>("camera", help.transform);
			help.backdrop = model("backdrop", help.transform, box(0.5f), Color.white);
			// the document's title is set as it loads, before the viewer's own user interface shows
			help.titleFrame = rect("helpTitle", _canvas, 0f, 640f, width, height).gameObject;
			// The title frame hangs directly on the canvas, not under rootUi, so hiding rootUi
			// does not hide it.
			label(help.titleFrame.transform, "").gameObject.AddComponent<UiTextSizer>().size = UiTextSizer.Size.title;
			// rootUi fills the canvas and starts inactive; the display area, scroll bar and
			// buttons below all live in it.
			var root = fill("help", _canvas);
			root.gameObject.SetActive(false);
			help.rootUi = root.gameObject;
			help.displayArea = rect("displayArea", root, 100f, 100f, 1180f, 630f);
			// A 60-wide scroll bar to the right of the display area, over the same y range, with a
			// 60 by 60 handle.
			help.scrollBar = rect("scrollBar", root, 1200f, 100f, 1260f, 630f).gameObject.AddComponent<Scrollbar>();
			help.scrollBar.direction = Scrollbar.Direction.TopToBottom;
			rect("handle", help.scrollBar.transform, 0f, 0f, 60f, 60f);
			help.scrollBar.gameObject.AddComponent<UiSquareHandle>();
			// None of the four buttons gets a handler here.
			help.done = button("done", root, 100f, 10f, 350f, 90f, "OK");
			help.fontDown = button("fontDown", root, 400f, 10f, 550f, 90f, "A-");
			help.fontUp = button("fontUp", root, 600f, 10f, 750f, 90f, "A+");
			help.indexToggle = button("indexToggle", root, 800f, 10f, 1050f, 90f, "Index");
			return help;
		}

		// a toggle that shows one picture when on and another when off
		static ButtonImageSwapper toggle(string _name, Transform _parent, float _x0, string _text)
		{
			// Each toggle is 90 wide and 70 high, at y 5 to 75 inside the 80-high toolbar. Its
			// sprites are named after the toggle, so aimLine uses aimLineOn and aimLineOff.
			var swapper = button(_name, _parent, _x0, 5f, _x0 + 90f, 75f, _text).gameObject.AddComponent<ButtonImageSwapper>();
			swapper.onSprite = sprite(_name + "On");
			swapper.offSprite = sprite(_name + "Off");
			return swapper;
		}

		// the game's screen: the play area in the middle, the players' lines above it, the toolbar
		// below it and the shot controls to its right
		static GuiGame makeGuiGame(FStateGame _game, RectTransform _canvas)
		{
			var root = fill("GuiGame", _canvas);
			var gui = root.gameObject.AddComponent<GuiGame>();
			// The play area takes x 0 to 1080 between the toolbar below (y 0 to 80) and the top
			// strip (y 660 to 720).
			gui.cameraFocus = rect("playArea", root, 0f, 80f, 1080f, 660f);
			gui.huds = new RenderHudPlayer[2];
			for (int i = 0; i < 2; i++)
			{
				// The two HUDs split the top strip: the left one spans x 0 to 540 and the right
				// one 540 to 1080. In each, the score text starts at x 60, clear of the 30-wide
				// target image.
				var hud = rect(i == 0 ? "hudLeft" : "hudRight", root, i * 540f, 660f, i * 540f + 540f, height).gameObject.AddComponent<RenderHudPlayer>();
				hud.nameText = text("name", hud.transform, 0f, 30f, 540f, 60f);
				hud.scoreText = text("score", hud.transform, 60f, 0f, 540f, 30f);
				hud.targetImage = image("target", hud.transform, 0f, 0f, 30f, 30f);
				gui.huds[i] = hud;
			}
			// The message panel covers the same 0 to 1080 strip as both HUDs together.
			gui.messagePanel = rect("messagePanel", root, 0f, 660f, 1080f, height);
			gui.messageText = label(gui.messagePanel, "");
			// The ball rack fills the top-right corner, x 1080 to 1280, with a 20 by 20 image as
			// its ball prefab.
			gui.ballRack = rect("ballRack", root, 1080f, 660f, width, height).gameObject.AddComponent<BallRack>();
			gui.ballRack.ballPrefab = image("rackBall", gui.ballRack.transform, 0f, 0f, 20f, 20f).gameObject;
			gui.ballRack.ballPrefab.AddComponent<UiJustSize>();
			gui.debugText = text("debug", root, 0f, 600f, 400f, 660f);

			// The shot controls occupy a 200-wide column right of the play area, over the same y
			// range.
			var side = rect("shotControls", root, 1080f, 80f, width, 660f);
			gui.informationIcons = rect("icons", side, 0f, 520f, 200f, 580f).gameObject.AddComponent<InformationIcons>();
			// Three 60-square icons, 10 apart, at x 0, 70 and 140.
			gui.informationIcons.snooker = image("snookered", gui.informationIcons.transform, 0f, 0f, 60f, 60f);
			gui.informationIcons.freeBall = image("freeBall", gui.informationIcons.transform, 70f, 0f, 130f, 60f);
			gui.informationIcons.moveCueBall = image("ballInHand", gui.informationIcons.transform, 140f, 0f, 200f, 60f);
			var info = rect("shotInfo", side, 0f, 400f, 200f, 510f).gameObject.AddComponent<ShotInfoDisplay>();
			info.power = slider("power", info.transform, 0f, 80f, 200f, 110f);
			info.spin = slider("spin", info.transform, 0f, 40f, 200f, 70f);
			info.spinDirection = directionTool("spinDirection", info.transform, 0f, 0f, 30f, 30f);
			info.typeImage = image("shotType", info.transform, 40f, 0f, 70f, 30f);
			// typeSprites index 0 is the straight shot and 1 is the masse.
			info.typeSprites = new[] { sprite("straight"), sprite("masse") };
			gui.shotInfoDisplay = info;
			// the basic game's panel covers the power slider of the game with spin
			gui.powerSlider = slider("power", side, 0f, 300f, 200f, 360f);
			gui.basicPanel = rect("basicPanel", side, 0f, 300f, 200f, 360f);
			gui.basicPowerSlider = slider("basicPower", gui.basicPanel, 0f, 0f, 200f, 60f);
			// The spin panel takes the column's lower 290, with the dial above its spin slider.
			gui.tweakPanel = rect("spinPanel", side, 0f, 0f, 200f, 290f);
			var tweak = gui.tweakPanel.gameObject.AddComponent<TweakPanel>();
			tweak.directionTool = directionTool("spinDial", gui.tweakPanel, 0f, 90f, 200f, 290f);
			tweak.spinSlider = slider("spin", gui.tweakPanel, 0f, 0f, 200f, 60f);

			gui.toolBar = rect("toolBar", root, 0f, 0f, width, 80f);
			var bar = gui.toolBar;
			// View buttons are 100 wide, 10 apart, from x 10. The toggles continue from 450 to 850
			// in steps of 100, and Shoot sits at the right end, from 1080 to 1270.
			button("cueView", bar, 10f, 5f, 110f, 75f, "Cue", _game.onViewCue);
			button("tableView", bar, 120f, 5f, 220f, 75f, "Table", _game.onViewTable);
			button("stadiumView", bar, 230f, 5f, 330f, 75f, "Stadium", _game.onViewFixedCamera);
			button("zoomBall", bar, 340f, 5f, 440f, 75f, "Look", _game.onViewZoomBall);
			gui.lineButton = toggle("aimLine", bar, 450f, "Aim");
			gui.billboardButton = toggle("billboards", bar, 550f, "Flat");
			gui.showTrailsToggle = toggle("trails", bar, 650f, "Trails");
			gui.tiltLockButton = toggle("tiltLock", bar, 750f, "Tilt");
			gui.spinToolToggle = toggle("spinTool", bar, 850f, "Spin");
			button("shoot", bar, 1080f, 5f, 1270f, 75f, "Shoot", _game.onGuiShoot);
			// The thinking message covers the toolbar's strip from 0 to 1080, which leaves Shoot's
			// span from 1080 to 1270 outside it.
			gui.CpuThinkingMessage = rect("cpuThinking", root, 0f, 0f, 1080f, 80f);
			label(gui.CpuThinkingMessage, "");

			// The requestor is 400 by 200, centred across the play area at x 540.
			var requestor = rect("requestor", root, 340f, 260f, 740f, 460f).gameObject.AddComponent<Requestor>();
			requestor.title = text("title", requestor.transform, 0f, 150f, 400f, 200f);
			requestor.message = text("message", requestor.transform, 0f, 80f, 400f, 150f);
			requestor.okayButton = button("okay", requestor.transform, 20f, 10f, 180f, 60f, "");
			requestor.cancelButton = button("cancel", requestor.transform, 220f, 10f, 380f, 60f, "");
			gui.requestor = requestor;
			return gui;
		}

		/// <summary>
		/// Makes a dial image and adds a DirectionTool to that same object.
		/// </summary>
		static DirectionTool directionTool(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1)
		{
			var dial = image(_name, _parent, _x0, _y0, _x1, _y1);
			return dial.gameObject.AddComponent<DirectionTool>();
		}
	}
}
