/*
 * Runs five controls one after another. next advances step and opens the control for that step.
 * Each frame, Update pumps the touch handler and polls the open control until it gives an answer,
 * then closes it, logs the result and calls next. Every line logged goes both to results and to
 * the console. The step number is the only thing tying the two methods together, so a new control
 * needs a case in both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UiStuff;

namespace Example
{
	/// <summary>
	/// Does the part of the controls' caller: opens each control in turn, feeds it, and prints
	/// what it returns, one line each.
	/// </summary>
	class ControlsDriver : MonoBehaviour
	{
		public ModeLoad load;
		public ModeColors colors;
		public OptionGui options;
		public Button optionsDone;
		public UiIconSelector icons;
		public UiMenu menu;

		internal List<string> results = new List<string>();
		/// <summary>
		/// Starts at -1 so that the first next, called from Start, opens step 0.
		/// </summary>
		int step = -1;
		/// <summary>
		/// Set by the options done button's listener; Update polls it in step 3.
		/// </summary>
		bool optionsFinished;
		/// <summary>
		/// A snapshot of each colour by name, taken before the colours control opens and compared
		/// afterwards so that only changed colours are reported.
		/// </summary>
		Dictionary<string, Color> colorsBefore;
		OptionGui.OptString optName;
		OptionGui.OptInteger optLevel;
		OptionGui.OptList optRules;
		OptionGui.OptFloat optSpeed;

		void Start()
		{
			UiTree.sizes = new UiSizes { iconSize = 48f, textList = 28f, textTitle = 40f, textSmall = 18f };
			ColorPreferences.load();
			optionsDone.onClick.AddListener(() => optionsFinished = true);
			// a folder of files to choose from, made for the run
			string files = Path.Combine(Application.persistentDataPath, "files");
			// Creates the files folder and its old subfolder in one call; each file's text is its
			// own relative name.
			Directory.CreateDirectory(Path.Combine(files, "old"));
			foreach (string name in new[] { "notes.txt", "scores.txt", "picture.png", "old/2025.txt" })
			{
				File.WriteAllText(Path.Combine(files, name), name);
			}
			next();
		}

		void say(string _line)
		{
			results.Add(_line);
			Console.WriteLine(_line);
		}

		void next()
		{
			step++;
			string files = Path.Combine(Application.persistentDataPath, "files");
			switch (step)
			{
				case 0:
				case 1:
					// Steps 0 and 1 share this setup and differ only in type and title: first a
					// load, then a save, both starting in the made folder and showing .txt files.
					var data = new ModeLoad.InitData
					{
						type = step == 0 ? ModeLoad.Type.load : ModeLoad.Type.save,
						title = step == 0 ? "Load a file" : "Save as",
						startFolder = files,
						homeFolder = files,
						startFile = "",
						extensionList = new[] { ".txt" },
					};
					load.gameObject.SetActive(true);
					load.init(data);
					load.enter();
					say("ModeLoad: " + data.title.ToLower());
					break;
				case 2:
					colorsBefore = new Dictionary<string, Color>();
					foreach (var opt in ColorPreferences.getPrefList()) colorsBefore[opt.name] = opt.color;
					colors.gameObject.SetActive(true);
					// The root panel's parent is switched on here and switched off again when the
					// step finishes.
					colors.rootPanel.parent.gameObject.SetActive(true);
					colors.enter();
					say("ModeColors: change a colour");
					break;
				case 3:
					options.gameObject.SetActive(true);
					// The list is cleared before adding, and the returned option objects are kept
					// so that Update can read their values.
					options.clearList();
					options.optAdd(new OptionGui.DescOptLabel { key = "Player" });
					optName = options.optAdd(new OptionGui.DescOptString { key = "Name", startValue = "Alice" });
					optLevel = options.optAdd(new OptionGui.DescOptInteger { key = "Level", startValue = 5, min = 1, max = 10 });
					optRules = options.optAdd(new OptionGui.DescOptList { key = "Rules", list = new List<string> { "Snooker", "Pool", "Nine-ball" }, startValue = 1 });
					optSpeed = options.optAdd(new OptionGui.DescOptFloat { key = "Speed", type = OptionGui.DescOptFloat.Type.linear, startValue = 2.5f, min = 0f, max = 10f });
					say("OptionGui: set the options");
					break;
				case 4:
					icons.gameObject.SetActive(true);
					string[] names = { "cue", "red", "black", "nine" };
					for (int i = 0; i < names.Length; i++)
					{
						icons.addItem(new UiIconSelector.Item(new Sprite { name = names[i] }, i + 1, i));
					}
					// each icon is named after its picture, so that it can be clicked
					foreach (Transform icon in icons.list.transform)
					{
						icon.name = icon.GetComponent<Image>().sprite.name;
					}
					say("UiIconSelector: pick an icon");
					break;
				case 5:
					menu.gameObject.SetActive(true);
					menu.startWithItems(new List<UiMenu.Item>
					{
						new UiMenu.Item("Play", 1),
						new UiMenu.Item("Rules", 2, new List<UiMenu.Item> { new UiMenu.Item("Snooker", 21), new UiMenu.Item("Pool", 22), new UiMenu.Item("Nine-ball", 23) }),
						new UiMenu.Item("Quit", 3),
					}, new Vector2(800f, 200f));
					say("UiMenu: pick an item");
					break;
				default:
					// Update has no case past 5, so nothing more runs after this.
					say("done");
					break;
			}
		}

		void Update()
		{
			// Pumped every frame before the polling, so the pointer has already been turned into
			// taps and drags for the registered receivers.
			UiTouchBoss.update();
			switch (step)
			{
				case 0:
				case 1:
					if (load.isFinished())
					{
						string picked = load.getSelection();
						load.exit();
						load.gameObject.SetActive(false);
						// Only the last folder and file name are logged: .../files/old/a.txt gives
						// old/a.txt.
						say("ModeLoad returned " + (picked == null ? "nothing" : Util.getEndPath(Path.GetDirectoryName(picked)) + "/" + Util.getEndPath(picked)));
						next();
					}
					break;
				case 2:
					if (colors.isFinished())
					{
						colors.exit();
						colors.rootPanel.parent.gameObject.SetActive(false);
						colors.gameObject.SetActive(false);
						foreach (var opt in ColorPreferences.getPrefList())
						{
							if (opt.color != colorsBefore[opt.name]) say("ModeColors saved " + opt.name + " " + opt.color);
						}
						say("ModeColors finished");
						next();
					}
					break;
				case 3:
					if (optionsFinished)
					{
						options.exit();
						options.gameObject.SetActive(false);
						say("OptionGui returned Name=" + optName.value + " Level=" + optLevel.value + " Rules=" + optRules.getValueString() + " Speed=" + optSpeed.value);
						next();
					}
					break;
				case 4:
					if (icons.getClickEvent())
					{
						var item = icons.getSelectionItem();
						icons.gameObject.SetActive(false);
						say("UiIconSelector returned " + item.sprite.name + " id " + item.id);
						next();
					}
					break;
				case 5:
					// Set every frame from the current sizes: a textList of 28 gives 42 pixels.
					menu.setItemHeight(UiTree.sizes.textList * 1.5f);
					if (menu.isFinished())
					{
						say("UiMenu returned item " + menu.getItemIndex());
						menu.gameObject.SetActive(false);
						next();
					}
					break;
			}
		}
	}
}
