/*
 * Each test loads the controls scene into a new temporary folder, or a folder it is given, through
 * the nested Controls helper. It then drives the scene with text commands such as "click OK",
 * "type fileName game1" or "drag files 0 100", and checks the lines the driver collects in
 * results. The controls open one after another, so a test that needs a later one first closes
 * those before it with skip. Loading the scene again from the same folder shows what a control
 * saved there.
 */
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The library's controls, in the example's second scene, where a driver opens them in turn.
	/// </summary>
	public class ControlsTests
	{
		class Controls
		{
			internal readonly ControlsDriver driver;
			internal readonly string data;
			/// <summary>
			/// The commands' own output goes to a StringWriter that no test reads; only the
			/// driver's results are checked.
			/// </summary>
			readonly Commands commands = new Commands(new StringWriter());

			internal Controls(string _data = null)
			{
				data = _data ?? Directory.CreateTempSubdirectory().FullName;
				driver = ControlsScene.load(data);
			}

			internal void run(params string[] _lines)
			{
				foreach (string line in _lines) commands.run(line);
			}

			// closes the controls before the one wanted, as briefly as they allow
			internal Controls skip(int _controls)
			{
				string[] close = { "click Cancel", "click Cancel", "click Cancel", "click Done", "click cue" };
				// _controls runs from 0 to 5: skip(2) reaches the colours, skip(3) the option
				// panel, skip(4) the icon picker and skip(5) the menu. A larger count runs past
				// the array and throws.
				for (int i = 0; i < _controls; i++) run(close[i]);
				return this;
			}
		}

		[Fact]
		public void TheFileChooserGoesIntoAFolderAndBackPicksAFileAndTakesATypedName()
		{
			var c = new Controls();
			c.run("click old");
			Assert.Equal(Path.Combine(c.data, "files", "old"), c.driver.load.getFolder());
			c.run("click Up", "click scores", "click OK");
			Assert.Equal("ModeLoad returned files/scores.txt", c.driver.results[1]);
			// A typed name gets the .txt extension and the same files folder, given relative to
			// the data folder.
			c.run("type fileName game1", "click OK");
			Assert.Equal("ModeLoad returned files/game1.txt", c.driver.results[3]);
		}

		[Fact]
		public void AListWithAScrollBarFollowsTheFingerThatDragsIt()
		{
			string data = Directory.CreateTempSubdirectory().FullName;
			Directory.CreateDirectory(Path.Combine(data, "files"));
			// The thirty empty files are written before the scene is loaded from this folder, and
			// they make the list long enough to scroll.
			for (int i = 0; i < 30; i++) File.WriteAllText(Path.Combine(data, "files", "game" + i + ".txt"), "");
			var c = new Controls(data);
			var list = c.driver.load.uiList;
			var scrolled = typeof(UiStuff.UiList).GetField("scrollPixel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// the finger moves 100 pixels up the list, which moves as far with it
			c.run("drag files 0 100");
			Assert.True((float)scrolled.GetValue(list) >= 100f, "scrolled " + scrolled.GetValue(list));
		}

		[Fact]
		public void AColourChangedIsSavedAndReadBackAtTheNextStart()
		{
			var c = new Controls().skip(2);
			c.run("click Help page", "drag red/slider -100 0", "click OK");
			Assert.Contains("ModeColors saved docBack RGBA(0.250, 0.930, 0.850, 1.000)", c.driver.results);
			// A second scene, loaded from the same folder, reads the saved colour back; the object
			// itself is not needed.
			new Controls(c.data);
			Assert.Equal(new Color(0.25f, 0.93f, 0.85f), ColorPreferences.get("docBack"));
		}

		[Fact]
		public void TheOptionPanelEditsEachKindOfOption()
		{
			var c = new Controls();
			var panel = c.driver.options;
			var tables = new List<string> { "Small", "Large" };
			// a value given before the panel's first Update
			panel.clearList();
			panel.optAdd(new OptionGui.DescOptList { key = "Table", list = tables }).setValue(1);
			c.skip(3);
			// a row given a value while another is selected, then taken away while the name is edited
			var table = panel.optAdd(new OptionGui.DescOptList { key = "Table", list = tables });
			c.run("click Level");
			table.setValue(1);
			// The value field still shows the selected Level row, 5, so setting the Table row's
			// value did not take over the field.
			Assert.Equal("5", panel.value.text);
			c.run("click Name");
			panel.optSub(table);
			// Two presses of + take Level from 5 to 7, and one press takes Rules to Nine-ball. The
			// expected result names no Table row.
			c.run("type entry Bob", "click Level", "click +", "click +", "click Rules", "click +", "click Speed", "type entry 7.5", "click Done");
			Assert.Contains("OptionGui returned Name=Bob Level=7 Rules=Nine-ball Speed=7.5", c.driver.results);
		}

		[Fact]
		public void TheIconPickerGivesTheIconClicked()
		{
			var c = new Controls().skip(4);
			c.run("click black");
			Assert.Contains("UiIconSelector returned black id 3", c.driver.results);
		}

		[Fact]
		public void TheMenuGivesTheItemPickedInASubmenu()
		{
			var c = new Controls().skip(5);
			c.run("drag Rules -210 0");
			Assert.Contains("UiMenu returned item 22", c.driver.results);
		}
	}
}
