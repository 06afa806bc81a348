/*
 * Builds a test scene of five library controls under one canvas and hands them to a
 * ControlsDriver, which opens them in turn. load clears the frame loop, points the persistent data
 * path at the given folder and makes every object between Frames.beginLoad and Frames.endLoad. It
 * calls Frames.step once, after endLoad. Each make method lays out its panel as rectangles given
 * by two corners inside a parent, leaves it inactive and returns the control's component, which
 * load stores in a driver field.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UiStuff;
using static Example.Ui;

namespace Example
{
	/// <summary>
	/// The second scene of the example (--scene controls): the library's controls that the game
	/// does not use, opened one after another by a small driver that does their caller's part.
	/// </summary>
	static class ControlsScene
	{
		internal static ControlsDriver load(string _dataFolder)
		{
			Frames.unload();
			Application.persistentDataPath = _dataFolder;
			// Directory.CreateDirectory does nothing when the folder already exists, so loading
			// again into the same folder does not fail.
			Directory.CreateDirectory(_dataFolder);
			// The Words instance is not kept anywhere; it is made before beginLoad, so it exists
			// before any control is built.
			new Words("english");
			Frames.beginLoad();
			// The canvas comes first because every panel maker below parents its rectangles to it.
			var canvas = fill("Canvas", null);
			canvas.gameObject.AddComponent<Canvas>();
			var driver = add<ControlsDriver>("driver", null);
			driver.load = makeLoad(canvas);
			driver.colors = makeColors(canvas);
			// The options panel gives its done button no handler; the button comes back through
			// the out parameter into driver.optionsDone instead.
			driver.options = makeOptions(canvas, out driver.optionsDone);
			driver.icons = makeIcons(canvas);
			driver.menu = makeMenu(canvas);
			Frames.endLoad();
			Frames.step();
			return driver;
		}

		/// <summary>
		/// Makes a list with a vertical scroll bar 40 wide against the list's right edge, over the
		/// same height, and a 40 by 40 handle inside the bar, returned through _handle. For the
		/// file chooser, a list from x 0 to 940 gets a bar from 940 to 980 inside a 1000-wide
		/// panel.
		/// </summary>
		static UiListText scrolledList(string _name, Transform _parent, float _x0, float _y0, float _x1, float _y1, out GameObject _handle)
		{
			var list = list<UiListText>(_name, _parent, _x0, _y0, _x1, _y1);
			list.scrollBar = rect("scrollBar", _parent, _x1, _y0, _x1 + 40f, _y1).gameObject.AddComponent<Scrollbar>();
			list.scrollBar.direction = Scrollbar.Direction.TopToBottom;
			_handle = rect("handle", list.scrollBar.transform, 0f, 0f, 40f, 40f).gameObject;
			list.scrollBar.gameObject.AddComponent<UiSquareHandle>();
			return list;
		}

		static ModeLoad makeLoad(RectTransform _canvas)
		{
			// The ModeLoad component sits on its own inactive object outside the canvas, while its
			// panel is built under the canvas and also left inactive.
			var load = add<ModeLoad>("fileChooser", null);
			load.gameObject.SetActive(false);
			var root = rect("fileChooser", _canvas, 140f, 60f, 1140f, 660f);
			load.rootPanel = root;
			load.title = rect("title", root, 0f, 540f, 1000f, 600f).gameObject;
			label(load.title.transform, "");
			load.fileName = text("folder", root, 0f, 490f, 1000f, 530f).gameObject;
			load.uiList = scrolledList("files", root, 0f, 160f, 940f, 480f, out load.sliderHandle);
			load.nameInput = input("fileName", root, 0f, 100f, 1000f, 150f);
			load.textItems = new[] { load.fileName.GetComponent<Text>() };
			// The theme holds colour names as strings, not colours.
			load.theme = new ModeLoad.ColorTheme { listBack = "listBack", listFolder = "listFolder", listFile = "listText" };
			// Up and Home get no handler here; only OK and Cancel are wired to the chooser's own
			// methods.
			load.upFolder = button("up", root, 0f, 0f, 180f, 80f, "Up");
			load.homeFolder = button("home", root, 200f, 0f, 380f, 80f, "Home");
			load.okay = button("okay", root, 600f, 0f, 780f, 80f, "OK", load.onOkay);
			load.cancel = button("cancel", root, 800f, 0f, 980f, 80f, "Cancel", load.onCancel);
			root.gameObject.SetActive(false);
			return load;
		}

		static ModeColors makeColors(RectTransform _canvas)
		{
			var colors = add<ModeColors>("colorEditor", null);
			colors.gameObject.SetActive(false);
			// the parts shown before the editor's panel opens
			var root = rect("colorEditor", _canvas, 140f, 60f, 1140f, 660f);
			colors.title = image("title", root, 0f, 540f, 1000f, 600f);
			label(colors.title.transform, "");
			colors.currentItem = image("current", root, 0f, 480f, 500f, 530f);
			label(colors.currentItem.transform, "");
			colors.colorSample = image("sample", root, 520f, 480f, 600f, 530f);
			var panel = rect("panel", root, 0f, 0f, 1000f, 470f);
			// Only the lower panel becomes rootPanel; the title, current item and colour sample
			// stay in root above it.
			colors.rootPanel = panel;
			colors.itemList = list<UiListText>("names", panel, 0f, 100f, 450f, 470f);
			colors.theme = new ModeColors.ColorTheme { listBack = "listBack", listSelected = "listSelected", listNormal = "listText" };
			colors.colorLine = new ColorLine[3];
			string[] names = { "red", "green", "blue" };
			// Three rows in colorLine index order: red, green, blue. Each is 80 high and steps
			// down 100, so red spans y 380 to 460, green 280 to 360 and blue 180 to 260.
			for (int i = 0; i < 3; i++)
			{
				var line = rect(names[i], panel, 500f, 380f - i * 100f, 1000f, 460f - i * 100f).gameObject.AddComponent<ColorLine>();
				line.label = rect("label", line.transform, 0f, 0f, 80f, 80f).gameObject;
				label(line.label.transform, "");
				line.slider = slider("slider", line.transform, 100f, 20f, 500f, 60f);
				colors.colorLine[i] = line;
			}
			colors.resetButton = button("reset", panel, 0f, 0f, 200f, 80f, "", colors.onColorReset);
			colors.okay = button("okay", panel, 500f, 0f, 700f, 80f, "OK", colors.onOkay).gameObject;
			colors.cancel = button("cancel", panel, 750f, 0f, 950f, 80f, "Cancel", colors.onCancel).gameObject;
			root.gameObject.SetActive(false);
			return colors;
		}

		static OptionGui makeOptions(RectTransform _canvas, out Button _done)
		{
			var root = rect("optionPanel", _canvas, 140f, 60f, 1140f, 660f);
			// Unlike the chooser and the colour editor, OptionGui goes on its panel object itself
			// rather than on a separate one.
			var options = root.gameObject.AddComponent<OptionGui>();
			options.list = list<UiListText>("options", root, 0f, 150f, 500f, 600f);
			options.theme = new OptionGui.ColorTheme { listItem = "listText", listItemHi = "listSelected", listBack = "listBack" };
			options.key = text("key", root, 550f, 540f, 1000f, 600f);
			options.inputField = input("entry", root, 550f, 460f, 1000f, 520f);
			// valueRoot groups the value text with the minus and plus buttons, at x 0, 270 and 370
			// inside it.
			options.valueRoot = rect("value", root, 550f, 380f, 1000f, 440f).gameObject;
			options.value = text("text", options.valueRoot.transform, 0f, 0f, 250f, 60f);
			options.downButton = button("-", options.valueRoot.transform, 270f, 0f, 350f, 60f, "-", options.onDownButton);
			options.upButton = button("+", options.valueRoot.transform, 370f, 0f, 450f, 60f, "+", options.onUpButton);
			_done = button("done", root, 400f, 0f, 600f, 80f, "Done");
			root.gameObject.SetActive(false);
			return options;
		}

		static UiIconSelector makeIcons(RectTransform _canvas)
		{
			var root = rect("iconPicker", _canvas, 140f, 60f, 1140f, 660f);
			var icons = root.gameObject.AddComponent<UiIconSelector>();
			icons.type = UiIconSelector.Type.persistent;
			icons.list = rect("icons", root, 0f, 0f, 300f, 600f).gameObject.AddComponent<UiList>();
			icons.list.gameObject.AddComponent<Image>();
			// The one icon template is a 40 by 40 image with UiJustSize, placed under the list.
			icons.itemTemplate = image("icon", icons.list.transform, 0f, 0f, 40f, 40f).gameObject;
			icons.itemTemplate.AddComponent<UiJustSize>();
			var frame = image("selection", root, 400f, 400f, 520f, 520f);
			// The picked image is inset 10 on every side of its 120-wide frame, so it is 100
			// square.
			icons.selectionImage = image("picked", frame.transform, 10f, 10f, 110f, 110f);
			icons.theme = new UiIconSelector.Theme { icon = "icon", iconSelected = "listSelected", back = "listBack" };
			root.gameObject.SetActive(false);
			return icons;
		}

		static UiMenu makeMenu(RectTransform _canvas)
		{
			// A 100 by 100 rectangle at the canvas origin with a single 100 by 30 text template,
			// left inactive.
			var menu = rect("menu", _canvas, 0f, 0f, 100f, 100f).gameObject.AddComponent<UiMenu>();
			menu.textTemplate = text("item", menu.transform, 0f, 0f, 100f, 30f);
			menu.gameObject.SetActive(false);
			return menu;
		}
	}
}
