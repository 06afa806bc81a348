/*
 * Builds the whole game scene in code and returns the Main component wired to it. load makes an
 * inactive holder for prefabs, then the stadium with its crowd, two tables, the renderer a game
 * draws with, a demo game and Main. After that it makes a canvas, under which makeStates builds
 * each front-end state's panel and the in-game screen. Every object is made between
 * Frames.beginLoad and Frames.endLoad, and Frames.step is called once after. makeGuiGame, makeHelp
 * and makeTrophies, also part of this partial class, build the larger pieces makeStates hands off.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using BallGame;
using DalviLin;
using UiStuff;
using static Example.Ui;

namespace Example
{
	/// <summary>
	/// Builds the game's scene as the Unity player loads it: the objects, their components and the
	/// values set in the inspector, each button wired to the state method it names. The objects
	/// wake once all are made, in the order they were made.
	/// </summary>
	static partial class GameScene
	{
		/// <summary>
		/// Layout size for full-screen rectangles, such as the tournament and win panels, which
		/// span 0,0 to 1280,720. Other panels are placed inside these bounds.
		/// </summary>
		const float width = 1280f;
		const float height = 720f;

		internal static global::Main load(string _dataFolder)
		{
			// The frame loop is cleared before the data path changes and before any object is
			// made, so each load begins from nothing.
			Frames.unload();
			Application.persistentDataPath = _dataFolder;
			// CreateDirectory does nothing for an existing folder, so loading twice into the same
			// folder does not fail.
			System.IO.Directory.CreateDirectory(_dataFolder);
			Frames.beginLoad();
			// prefabs are kept off the scene, under an inactive holder
			var prefabs = obj("Prefabs", null);
			prefabs.SetActive(false);

			// Made before Main because Main's crowdController and stadium fields take what it
			// returns.
			var crowd = makeStadium(prefabs.transform, out GameObject stadium);
			var tables = obj("tables", null);
			// Two table objects that differ only in their two size values. Their names, table and
			// tableLarge, are the same as the names of the table images set up in makeStates.
			Tables.make(tables.transform, "table", 1.12f, 2.24f);
			Tables.make(tables.transform, "tableLarge", 1.6f, 3.2f);

			// The renderer goes under the inactive prefab holder and is shared: the demo game gets
			// it here and stateGame gets it in makeStates.
			var renderGame = makeRenderGame(prefabs.transform);
			var demo = add<DemoGame>("DemoGame", null);
			demo.renderGame = renderGame;

			var main = add<global::Main>("Main", null);
			main.gameObject.AddComponent<FontSize>();
			main.crowdController = crowd;
			main.stadium = stadium;
			main.tables = tables;
			main.demoGame = demo;
			// Seven computer opponents, listed with skill levels rising from 5 to 95.
			main.cpuPlayers = new[]
			{
				cpu("Nell Dawson", "Nell", 5), cpu("Arthur Penn", "Arthur", 15), cpu("Ruby Hale", "Ruby", 30),
				cpu("Victor Kane", "Victor", 45), cpu("Maggie Frost", "Maggie", 60), cpu("Duncan Reid", "Duncan", 75),
				cpu("Sofia Marsh", "Sofia", 95),
			};
			main.aboutInfo = new global::Main.AboutInfo { name = "Ball Game", developer = "The Ball Game team", version = "1.0", day = 14, month = 12, year = 2026 };
			main.sizes = new UiSizes { iconSize = 0.4f, textList = 0.3f, textTitle = 0.5f, textSmall = 0.2f };
			// Three colour stops along x from 0 to 1: green at 0, yellow at 0.5 and red at 1.
			main.powerColors = new[] { new ColorPoint { x = 0f, color = new Color(0f, 0.8f, 0f) }, new ColorPoint { x = 0.5f, color = new Color(1f, 0.9f, 0f) }, new ColorPoint { x = 1f, color = new Color(1f, 0f, 0f) } };
			// An empty array, not null.
			main.buttons = new GameObject[0];
			main.ballIcons = new BallIcons();
			// Every public field of BallIcons gets the sprite named after that field. A new field
			// therefore needs a sprite of the same name and a type that accepts a sprite, or
			// FieldInfo.SetValue throws.
			foreach (FieldInfo f in typeof(BallIcons).GetFields()) f.SetValue(main.ballIcons, sprite(f.Name));

			// The canvas is made after Main because Main.rootCanvas takes it, and makeStates
			// parents the whole interface to it.
			var canvas = fill("Canvas", null);
			main.rootCanvas = canvas.gameObject.AddComponent<Canvas>();
			makeStates(main, prefabs.transform, renderGame, canvas);
			Frames.endLoad();
			Frames.step();
			return main;
		}

		static PlayerCpu cpu(string _name, string _shortName, int _skill)
		{
			return new PlayerCpu { name = _name, shortName = _shortName, skillLevel = _skill };
		}

		/// <summary>
		/// Each state is a root-level object of its own, named _name, with the state component
		/// added to it.
		/// </summary>
		static T state<T>(string _name) where T : FState
		{
			return add<T>(_name, null);
		}

		// the stadium round the table: its cameras, and the rows the crowd sits in
		static CrowdController makeStadium(Transform _prefabs, out GameObject _stadium)
		{
			_stadium = obj("stadium", null);
			var cameras = obj("cameras", _stadium.transform).transform;
			// z is up in this scene: LookAt takes it as the up vector, and the crowd rows rise in
			// z.
			var up = new Vector3(0f, 0f, 1f);
			foreach (var p in new[] { new Vector3(3f, -3f, 2.8f), new Vector3(-3f, 0f, 2.5f), new Vector3(0f, 4f, 3f) })
			{
				// Main turns each camera a quarter turn about its up axis, so it is made turned back
				var camera = obj("camera", cameras);
				camera.transform.localPosition = p;
				// Each camera aims at (0, 0, 0.8), just above the origin. For the camera at (-3,
				// 0, 2.5), the direction is (3, 0, -1.7) before it is normalised and turned.
				Vector3 look = new Vector3(0f, 0f, 0.8f) - p;
				look.Normalize();
				camera.transform.LookAt(p + XMaths.rotateAboutAxis(look, up, XMaths.rad90), up);
			}
			var rows = new List<Vector3>();
			var triangles = new List<int>();
			// One sloped quad per side of the table: the two x sides at plus and minus 3, and the
			// two y sides at plus and minus 4. The back edge is 1.2 times as far out as the front
			// edge and 1 higher.
			foreach (var side in new[] { new Vector2(3f, 0f), new Vector2(-3f, 0f), new Vector2(0f, 4f), new Vector2(0f, -4f) })
			{
				// along swaps the side's components and scales them by 0.6, giving half the quad's
				// width along that side. For side (3, 0), along is (0, 1.8), so the front edge
				// runs from (3, -1.8, 0.5) to (3, 1.8, 0.5) and the back edge from (3.6, 1.8, 1.5)
				// to (3.6, -1.8, 1.5).
				Vector2 along = new Vector2(side.y, side.x) * 0.6f;
				// v is the index of this side's first vertex, so the triangles v, v+1, v+2 and v,
				// v+2, v+3 cover its four corners as one quad. Four sides give 16 vertices and 24
				// indices.
				int v = rows.Count;
				rows.Add(new Vector3(side.x - along.x, side.y - along.y, 0.5f));
				rows.Add(new Vector3(side.x + along.x, side.y + along.y, 0.5f));
				rows.Add(new Vector3(side.x * 1.2f + along.x, side.y * 1.2f + along.y, 1.5f));
				rows.Add(new Vector3(side.x * 1.2f - along.x, side.y * 1.2f - along.y, 1.5f));
				triangles.AddRange(new[] { v, v + 1, v + 2, v, v + 2, v + 3 });
			}
			var rowMesh = new Mesh();
			// Vertices are set before triangles because Unity checks triangle indices against the
			// current vertex count when triangles are assigned.
			rowMesh.vertices = rows.ToArray();
			rowMesh.triangles = triangles.ToArray();
			var crowd = add<CrowdController>("CrowdController", null);
			crowd.rows = obj("rows", _stadium.transform);
			crowd.rows.AddComponent<MeshFilter>().sharedMesh = rowMesh;
			// The person prefab sits under the inactive holder, with a shared white material set
			// separately for the crowd.
			crowd.personPrefab = model("person", _prefabs, box(0.25f), Color.white);
			crowd.people = material(Color.white);
			return crowd;
		}

		// what draws a game: its camera, the ball and its shadow, the cue, the cue ball's path and the effects
		static RenderGame makeRenderGame(Transform _prefabs)
		{
			var render = add<RenderGame>("RenderGame", _prefabs);
			render.myCamera = add<Camera>("camera", render.transform);
			// The ball prefab carries the skid trail, the path trail and the sparks as children,
			// so any copy made from it brings its own.
			var ball = model("ball", _prefabs, box(1f), Color.white).AddComponent<RenderBall>();
			ball.gameObject.AddComponent<SphereCollider>().radius = 1f;
			ball.trailRenderer = add<TrailRenderer>("skid", ball.transform);
			ball.pathParticles = add<TrailRenderer>("path", ball.transform);
			ball.sparks = add<ParticleSystem>("sparks", ball.transform);
			render.ballPrefab = ball;
			var flat = new Mesh { vertices = new[] { new Vector3(-1f, -1f, 0f), new Vector3(1f, 1f, 0f) } };
			render.shadowPrefab = model("shadow", _prefabs, flat, new Color(0f, 0f, 0f));
			var board = model("billboard", _prefabs, box(0.5f), Color.white);
			var boards = new List<BallBillboard>();
			// One billboard per BBallType value, all sharing the same board model, each with its
			// trail colour from BDescBall for that type. A new ball type therefore gets a
			// billboard with no change here.
			foreach (BBallType type in Enum.GetValues(typeof(BBallType)))
			{
				boards.Add(new BallBillboard { ballType = type, prefab = board, trailColor = new BDescBall(type).trailColor });
			}
			render.billboards = boards.ToArray();
			render.cue = model("cueStick", render.transform, box(0.7f), Color.white);
			var path = model("cueBallPath", render.transform, new Mesh(), Color.white);
			// The path renderer is added and configured first, then read back as a component into
			// cueBallPath.
			path.AddComponent<RenderCueBallPath>().pathAccuracy = 16;
			render.cueBallPath = path.GetComponent<RenderCueBallPath>();
			var collision = add<ParticleSystem>("collision", _prefabs);
			render.collisionPrefab = collision.gameObject.AddComponent<RenderCollision>();
			return render;
		}

		static void makeStates(global::Main _main, Transform _prefabs, RenderGame _renderGame, RectTransform _canvas)
		{
			// GuiFront fills the canvas and parents every front-end panel below. The help viewer
			// and the game screen are the exceptions: makeHelp and makeGuiGame put them straight
			// on the canvas.
			var front = fill("GuiFront", _canvas).gameObject.AddComponent<GuiFront>();
			_main._guiFront = front;
			var f = front.transform;

			// the main menu
			var menuRoot = rect("rootMenu", f, 40f, 80f, 440f, 660f);
			front.rootMenu = menuRoot.gameObject;
			var menu = menuRoot.gameObject.AddComponent<MenuFrontEnd>();
			front.menuFrontEnd = menu;
			menu.logo = image("logo", menuRoot, 0f, 480f, 400f, 580f).gameObject;
			// The title box covers the same 400 by 100 rectangle as the logo, at the top of the
			// menu panel.
			menu.titleBox = rect("titleBox", menuRoot, 0f, 480f, 400f, 580f).gameObject;
			menu.title = label(menu.titleBox.transform, "");
			var menuList = rect("items", menuRoot, 0f, 0f, 400f, 470f);
			// Rows stack from the top, 10 apart: a 10-high top spacer, a 60-high item whose label
			// is title-sized, and a 10-high bottom spacer.
			menuList.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 10f;
			menu.topSpacer = row("topSpacer", menuList, 10f).gameObject;
			menu.menuItem = row("item", menuList, 60f).gameObject;
			label(menu.menuItem.transform, "").gameObject.AddComponent<UiTextSizer>().size = UiTextSizer.Size.title;
			menu.botSpacer = row("botSpacer", menuList, 10f).gameObject;
			// The demo box sits right of the menu: the menu ends at x 440 and the box spans 480 to
			// 1240.
			front.demoBox = rect("demoBox", f, 480f, 60f, 1240f, 660f).gameObject;

			// about, and the introduction of a game
			var about = rect("aboutRoot", f, 340f, 160f, 940f, 560f);
			front.aboutRoot = about.gameObject;
			var stateAbout = state<FStateInformation>("stateAbout");
			stateAbout.type = FStateInformation.Type.about;
			stateAbout.title = heading("title", about, 0f, 320f, 600f, 400f);
			// About and the game intro are two FStateInformation states of different type. They
			// share one panel, one title text and front.aboutMessage.
			var stateIntro = state<FStateInformation>("stateGameIntro");
			stateIntro.type = FStateInformation.Type.gameIntro;
			stateIntro.title = stateAbout.title;
			front.aboutMessage = text("message", about, 0f, 0f, 600f, 300f);
			_main.stateAbout = stateAbout;
			_main.stateGameIntro = stateIntro;

			// options
			var stateOptions = state<FStateOptions>("stateOptions");
			_main.stateOptions = stateOptions;
			var options = rect("options", f, 240f, 60f, 1040f, 660f);
			front.options = options;
			stateOptions.title = heading("title", options, 0f, 520f, 800f, 600f);
			// the rows scroll in their view when there are more than it holds
			var optionView = rect("view", options, 0f, 100f, 760f, 510f);
			var optionBar = rect("scrollBar", options, 770f, 100f, 800f, 510f).gameObject.AddComponent<Scrollbar>();
			optionBar.direction = Scrollbar.Direction.TopToBottom;
			optionView.gameObject.AddComponent<MyScrollRect>().scrollbar = optionBar;
			// The view is 410 high and the rows are 50 high with 4 between them, so seven rows fit
			// (7 × 50 + 6 × 4 = 374). An eighth needs 428.
			var optionRows = rect("rows", optionView, 0f, 0f, 760f, 410f);
			optionRows.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 4f;
			var template = row("option", optionRows, 50f);
			// A single option row, kept on front as a template, with a 540-wide label followed by
			// minus and plus buttons.
			var option = template.gameObject.AddComponent<OptionList>();
			option.label = text("label", template, 0f, 0f, 540f, 50f);
			option.downList = button("-", template, 560f, 0f, 640f, 50f, "-");
			option.upList = button("+", template, 660f, 0f, 740f, 50f, "+");
			front.optionTemplate = option;
			// The OK and Cancel labels are created empty.
			stateOptions.okayButton = button("okay", options, 100f, 0f, 350f, 80f, "", stateOptions.onOkay).gameObject;
			stateOptions.cancelButton = button("cancel", options, 450f, 0f, 700f, 80f, "", stateOptions.onCancel).gameObject;

			// a new profile
			var stateNew = state<FStateProfileNew>("stateProfileNew");
			_main.stateProfileNew = stateNew;
			var newRoot = rect("profileNew", f, 240f, 160f, 1040f, 560f);
			stateNew.root = newRoot.gameObject;
			stateNew.title = heading("title", newRoot, 0f, 320f, 800f, 400f);
			stateNew.longNameKey = text("longNameKey", newRoot, 0f, 220f, 300f, 280f);
			stateNew.longName = input("longName", newRoot, 320f, 220f, 800f, 280f);
			stateNew.shortNameKey = text("shortNameKey", newRoot, 0f, 130f, 300f, 190f);
			stateNew.shortName = input("shortName", newRoot, 320f, 130f, 800f, 190f);
			stateNew.okayButton = button("okay", newRoot, 100f, 0f, 350f, 80f, "", stateNew.onOkay);
			stateNew.cancelButton = button("cancel", newRoot, 450f, 0f, 700f, 80f, "", stateNew.onCancel);

			// the view of a profile
			var stateEdit = state<FStateProfileEdit>("stateProfileEdit");
			_main.stateProfileEdit = stateEdit;
			var editRoot = rect("profileView", f, 140f, 20f, 1140f, 700f);
			// The profile view's panel is stored on front as newPlayerProfile, whereas the
			// new-profile panel is held by its state as root.
			front.newPlayerProfile = editRoot.gameObject;
			stateEdit.title = heading("title", editRoot, 0f, 600f, 1000f, 680f);
			stateEdit.nameInputKey = text("nameKey", editRoot, 0f, 530f, 300f, 580f);
			stateEdit.nameInput = input("name", editRoot, 320f, 530f, 1000f, 580f);
			stateEdit.shortNameInputKey = text("shortNameKey", editRoot, 0f, 460f, 300f, 510f);
			stateEdit.shortNameInput = input("shortName", editRoot, 320f, 460f, 1000f, 510f);
			stateEdit.metricsList = list<UiListText>("metrics", editRoot, 0f, 100f, 1000f, 450f);
			stateEdit.okayButton = button("okay", editRoot, 200f, 0f, 450f, 80f, "", stateEdit.onOkay).gameObject;
			stateEdit.cancelButton = button("cancel", editRoot, 550f, 0f, 800f, 80f, "", stateEdit.onCancel).gameObject;

			// the choice of a profile
			var stateSelect = state<FStateProfileSelect>("stateProfileSelect");
			_main.stateProfileSelect = stateSelect;
			var selectRoot = rect("profileSelect", f, 240f, 60f, 1040f, 660f);
			stateSelect.root = selectRoot.gameObject;
			stateSelect.title = heading("title", selectRoot, 0f, 520f, 800f, 600f);
			stateSelect.nameProfile = text("name", selectRoot, 0f, 460f, 800f, 510f);
			stateSelect.list = list<UiListText>("profiles", selectRoot, 0f, 100f, 800f, 450f);
			stateSelect.okay = button("okay", selectRoot, 100f, 0f, 350f, 80f, "", stateSelect.onOkay).gameObject;
			stateSelect.cancel = button("cancel", selectRoot, 450f, 0f, 700f, 80f, "", stateSelect.onCancel).gameObject;

			// the choice of an opponent
			var stateFoe = state<FStateFoeSelect>("stateFoeSelect");
			_main.stateFoeSelect = stateFoe;
			var foeRoot = rect("foeSelect", f, 140f, 60f, 1140f, 660f);
			stateFoe.root = foeRoot.gameObject;
			stateFoe.title = heading("title", foeRoot, 0f, 520f, 1000f, 600f);
			stateFoe.nameProfile = text("name", foeRoot, 0f, 460f, 1000f, 510f);
			stateFoe.keyName = text("nameKey", foeRoot, 0f, 400f, 700f, 450f);
			// The name and skill lists sit side by side over the same y range, 100 to 390, each
			// with its key text above it.
			stateFoe.listName = list<UiListText>("names", foeRoot, 0f, 100f, 700f, 390f);
			stateFoe.keySkill = text("skillKey", foeRoot, 720f, 400f, 1000f, 450f);
			stateFoe.listSkill = list<UiListText>("skills", foeRoot, 720f, 100f, 1000f, 390f);
			stateFoe.okay = button("okay", foeRoot, 200f, 0f, 450f, 80f, "", stateFoe.onOkay).gameObject;
			stateFoe.cancel = button("cancel", foeRoot, 550f, 0f, 800f, 80f, "", stateFoe.onCancel).gameObject;

			// the choice of rules and table
			var stateSelectGame = state<FStateSelectGame>("stateSelectGame");
			_main.stateSelectGame = stateSelectGame;
			var gameRoot = rect("gameSelect", f, 140f, 60f, 1140f, 660f);
			front.rootGameSelect = gameRoot.gameObject;
			stateSelectGame.title = heading("title", gameRoot, 0f, 520f, 1000f, 600f);
			stateSelectGame.rulesTitle = text("rules", gameRoot, 0f, 440f, 450f, 500f);
			// The game list and the table picture go to front, not to the state. The left and
			// right buttons are wired to the state but not stored anywhere.
			front.gameList = list<UiListText>("gameList", gameRoot, 0f, 200f, 450f, 430f);
			stateSelectGame.tableTitle = text("table", gameRoot, 500f, 440f, 1000f, 500f);
			front.tableImage = image("tableImage", gameRoot, 600f, 200f, 900f, 430f);
			button("left", gameRoot, 500f, 280f, 580f, 350f, "<", stateSelectGame.onTableLeft);
			button("right", gameRoot, 920f, 280f, 1000f, 350f, ">", stateSelectGame.onTableRight);
			front.playButton = button("play", gameRoot, 375f, 0f, 625f, 80f, "", stateSelectGame.onOkay);
			// The entry names, table and tableLarge, are the same as the two table objects made by
			// Tables.make in load.
			stateSelectGame.tableImages = new[]
			{
				new FStateSelectGame.TableImage { name = "table", sprite = sprite("table"), userName = "TABLE_CLUB" },
				new FStateSelectGame.TableImage { name = "tableLarge", sprite = sprite("tableLarge"), userName = "TABLE_MATCH" },
			};

			// the tournament bracket
			var stateTable = state<FStateShowTournamentTable>("stateShowTournamentTable");
			_main.stateShowTournamentTable = stateTable;
			var tournamentRoot = rect("tournament", f, 0f, 0f, width, height);
			front.tournamentRoot = tournamentRoot.gameObject;
			// A title strip across the top 80, the bracket's display area from y 100 to 640, and
			// the two buttons in the strip below it.
			stateTable.titleBox = rect("titleBox", tournamentRoot, 0f, 640f, width, height);
			stateTable.title = label(stateTable.titleBox, "");
			stateTable.displayArea = rect("displayArea", tournamentRoot, 0f, 100f, width, 640f);
			stateTable.okayButton = button("okay", tournamentRoot, 300f, 10f, 600f, 90f, "", stateTable.onOkay).gameObject;
			stateTable.cancelButton = button("cancel", tournamentRoot, 680f, 10f, 980f, 90f, "", stateTable.onCancelled).gameObject;
			stateTable.tableSizes = new FStateShowTournamentTable.TableSizes { nameWidth = 3f, nameHeight = 0.5f, roundWidth = 4f, startGameSpace = 1.2f, lineHeight = 0.05f, connectorOffset = 0.1f };
			stateTable.connectorMaterial = material(Color.white);
			// Both cameras are orthographic and are children of the state's own object, as are the
			// name entry and column header built below.
			stateTable.myCamera = add<Camera>("bracketCamera", stateTable.transform);
			stateTable.myCamera.orthographic = true;
			stateTable.columnCamera = add<Camera>("columnCamera", stateTable.transform);
			stateTable.columnCamera.orthographic = true;
			var entry = add<RenderNameEntry>("nameEntry", stateTable.transform);
			entry.text = add<TextMesh>("name", entry.transform);
			entry.box = model("box", entry.transform, box(0.5f), new Color(0.2f, 0.2f, 0.3f));
			stateTable.nameEntry = entry;
			var header = add<ColumnHeader>("columnHeader", stateTable.transform);
			header.text = add<TextMesh>("name", header.transform);
			header.line = model("line", header.transform, box(0.5f), Color.white);
			header.color1 = Color.white;
			header.color2 = Color.gray;
			stateTable.columnHeader = header;

			// the end of a game
			var stateEnd = state<FStateEndGame>("stateEndGame");
			_main.stateEndGame = stateEnd;
			var endRoot = rect("endGame", f, 140f, 60f, 1140f, 660f);
			stateEnd.root = endRoot.gameObject;
			stateEnd.title = heading("title", endRoot, 0f, 520f, 1000f, 600f);
			// Only the left player's name and values are laid out. The key column sits at x 400 to
			// 600, between the values and the right edge.
			var names = rect("names", endRoot, 0f, 440f, 1000f, 500f);
			stateEnd.leftName = rect("player", names, 0f, 0f, 400f, 60f).gameObject;
			label(stateEnd.leftName.transform, "");
			var values = rect("metrics", endRoot, 0f, 0f, 1000f, 420f);
			stateEnd.leftPlayer = rect("values", values, 0f, 0f, 350f, 420f).gameObject;
			label(stateEnd.leftPlayer.transform, "");
			stateEnd.keyTable = text("keys", values, 400f, 0f, 600f, 420f);

			// the end of a tournament
			var stateWin = state<FStateWin>("stateWin");
			_main.stateWin = stateWin;
			var winRoot = rect("win", f, 0f, 0f, width, height);
			stateWin.rootGui = winRoot.gameObject;
			stateWin.title = heading("title", winRoot, 140f, 600f, 1140f, 680f);
			stateWin.information = text("information", winRoot, 140f, 40f, 1140f, 120f);
			// The trophy view's area lies between the title at the top and the information text at
			// the bottom.
			stateWin.cameraFocus = rect("cameraFocus", winRoot, 140f, 140f, 1140f, 580f);
			stateWin.scene = obj("trophyScene", stateWin.transform);
			stateWin.myCamera = add<Camera>("camera", stateWin.scene.transform);
			// The camera stands 3 back along -z; an unrotated camera looks along +z, toward the
			// trophy scene's origin.
			stateWin.myCamera.transform.localPosition = new Vector3(0f, 0f, -3f);
			stateWin.trophies = makeTrophies(stateWin.scene.transform);

			// the help document
			_main.stateHelp = makeHelp(_prefabs, _canvas);

			// the game
			var stateGame = state<FStateGame>("stateGame");
			_main.stateGame = stateGame;
			stateGame.renderGame = _renderGame;
			// a drag across the play area turns the view about once round
			stateGame.rotateSpeed = 0.01f;
			stateGame.ballBallSnd = add<AudioSource>("ballBall", stateGame.transform);
			stateGame.cueBallSnd = add<AudioSource>("cueBall", stateGame.transform);
			stateGame.ballPocketSnd = add<AudioSource>("ballPocket", stateGame.transform);
			// The game screen is parented to the canvas, not to GuiFront, and is given stateGame
			// so its buttons can call the state's methods.
			_main._guiGame = makeGuiGame(stateGame, _canvas);

			// The menu state is made last, so in the scene's wake order it follows every other
			// object.
			var stateMenu = state<FStateMenu>("stateMenu");
			_main.stateMenu = stateMenu;
		}
	}
}
