/*
 * drives the whole game through Start, which loads it on a data folder and runs typed commands,
 * and checks the text that show prints, the files written under that folder and the static player
 * profile. a second Start on the same folder reads back what the first one saved. the demo test
 * looks at the scene objects directly, through the two helpers at the end.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstRunMakesAProfileAndTheNextStartGoesStraightToTheMenu()
		{
			// a new temporary folder holds no profile, so the game opens on the new player screen
			var start = new Start();
			Assert.Contains("profileNew/title: New player", start.show());
			string menu = start.run("type longName Alice Smith", "type shortName Ali", "click OK", "wait 3", "show");
			// the first profile is saved as profiles/1 under the data folder
			Assert.Contains("<name>Alice Smith</name>", File.ReadAllText(Path.Combine(start.data, "profiles", "1")));
			Assert.Contains("<shortName>Ali</shortName>", File.ReadAllText(Path.Combine(start.data, "profiles", "1")));
			Assert.Contains("Text: Play", menu);

			// the same folder loaded again reads the saved profile, so the new player screen is
			// skipped; each show clears what was printed before
			var again = new Start(start.data);
			Assert.Contains("Text: Play", again.show());
			Assert.DoesNotContain("New player", again.show());
			// the profile is static, so it holds what the last load read
			Assert.Equal("Alice Smith", global::Main.playerProfile.name);
		}

		[Fact]
		public void EachMenuItemLeadsWhereItSaysAndEscapeGoesBack()
		{
			var start = Start.withProfile();
			string play = start.run("click Play", "show");
			Assert.Contains("titleBox/Text: Play", play);
			Assert.Contains("Text: Exhibition", play);
			Assert.Contains("Text: Tournament", play);
			// Escape goes back one screen, and each step is checked by an item of the screen it
			// returns to
			Assert.Contains("Text: Profile", start.run("key Escape", "show"));
			string profile = start.run("click Profile", "show");
			Assert.Contains("Text: View", profile);
			Assert.Contains("Text: Select", profile);
			Assert.Contains("Text: New", profile);
			Assert.Contains("Text: Options", start.run("key Escape", "show"));
			Assert.Contains("options/title: Options", start.run("click Options", "show"));
			Assert.Contains("Text: About", start.run("key Escape", "show"));
			// both Play items lead to the game choice; the main menu is then known by its Help
			// item
			Assert.Contains("gameSelect/title: Choose a game", start.run("click Play", "click Exhibition", "show"));
			Assert.Contains("Text: Help", start.run("key Escape", "show"));
			Assert.Contains("gameSelect/title: Choose a game", start.run("click Play", "click Tournament", "show"));
			Assert.Contains("Text: Help", start.run("key Escape", "show"));
		}

		[Fact]
		public void ProfileViewSavesNamesNewAddsAProfileAndSelectMakesItCurrent()
		{
			var start = Start.withProfile();
			string view = start.run("click Profile", "click View", "show");
			Assert.Contains("profileView/name: Alice Smith", view);
			Assert.Contains("Games played 0", view);
			start.run("type name Alice Jones", "click OK");
			Assert.Contains("<name>Alice Jones</name>", File.ReadAllText(Path.Combine(start.data, "profiles", "1")));

			Assert.Contains("profileNew/cancel/Text: Cancel", start.run("click Profile", "click New", "show"));
			// a cancelled new profile leaves no second file
			start.run("click Cancel", "wait 2");
			Assert.False(File.Exists(Path.Combine(start.data, "profiles", "2")));
			start.run("click Profile", "click New", "type longName Bob Brown", "type shortName Bob", "click OK", "wait 2");
			Assert.Contains("<name>Bob Brown</name>", File.ReadAllText(Path.Combine(start.data, "profiles", "2")));

			string select = start.run("click Profile", "click Select", "show");
			Assert.Contains("Alice Jones", select);
			Assert.Contains("Bob Brown", select);
			// an entry is clicked by its text; OK stores its file name as the current profile in
			// the options file
			start.run("click Alice Jones", "click OK", "wait 2");
			Assert.Contains("<currentProfileFileName>1</currentProfileFileName>", File.ReadAllText(Path.Combine(start.data, "snooky.options")));
			Assert.Equal("Alice Jones", global::Main.playerProfile.name);
		}

		[Fact]
		public void OptionsOkayWritesAndAppliesTheValuesAndCancelLeavesTheFile()
		{
			var start = Start.withProfile();
			string file = Path.Combine(start.data, "snooky.options");
			int crowd = start.main.crowdController.transform.childCount;
			float textList = UiStuff.UiTree.sizes.textList;
			// one + on Crowd shows 30% and is written as 3; the text size is only checked to grow
			Assert.Contains("Crowd: 30%", start.run("click Options", "click Crowd/+", "click Text size/+", "show"));
			start.run("click OK", "wait 2");
			Assert.Contains("<crowdDensity>3</crowdDensity>", File.ReadAllText(file));
			Assert.Contains("<fontScale>4</fontScale>", File.ReadAllText(file));
			Assert.True(start.main.crowdController.transform.childCount > crowd, "more people in the crowd");
			Assert.True(UiStuff.UiTree.sizes.textList > textList, "larger text");

			// Cancel after a change must leave the file exactly as it was
			string before = File.ReadAllText(file);
			start.run("click Options", "click Crowd/-", "click Cancel", "wait 2");
			Assert.Equal(before, File.ReadAllText(file));
		}

		[Fact]
		public void AboutShowsTheGameTheDeveloperAndTheVersionUntilAClick()
		{
			var start = Start.withProfile();
			string about = start.run("click About", "show");
			Assert.Contains("aboutRoot/message: Ball Game | The Ball Game team | Version 1.0", about);
			// a click on the about text returns to the menu
			Assert.Contains("Text: Play", start.run("click Ball Game", "show"));
		}

		[Fact]
		public void TheDemoPlaysBehindTheMenuMovesOnAndGivesWayToTheMenuAfterIdling()
		{
			var start = Start.withProfile();
			var demo = Example.Commands.findObject("DemoGfx");
			string first = ballSet(demo);
			Vector3 before = ballPosition(demo, "cue");
			// the cue ball moves while the demo plays, and later a different ball set or table is
			// shown
			start.run("wait 150");
			Assert.NotEqual(before, ballPosition(demo, "cue"));
			start.run("wait 300");
			Assert.NotEqual(first, ballSet(demo));

			// after a long idle the menu is no longer shown; a click on the demo brings it back
			Assert.DoesNotContain("Text: Play", start.run("wait 1800", "show"));
			Assert.Contains("Text: Play", start.run("click demoBox", "show"));
		}

		static string ballSet(GameObject _gfx)
		{
			// sorted, so the string does not depend on child order
			var names = new System.Collections.Generic.List<string>();
			// balls whose objects are inactive are left out
			foreach (var ball in _gfx.GetComponentsInChildren<RenderBall>(false)) names.Add(ball.name);
			names.Sort();
			// the size of the table mesh bounds is added, so a change of table shows even with the
			// same balls
			return string.Join(",", names) + ";" + Example.Commands.findObject("DemoGfx/render(Clone)").GetComponent<MeshFilter>().sharedMesh.bounds.size;
		}

		static Vector3 ballPosition(GameObject _gfx, string _name)
		{
			foreach (var ball in _gfx.GetComponentsInChildren<RenderBall>(false))
			{
				if (ball.name == _name) return ball.transform.position;
			}
			// zero when no active ball has that name
			return Vector3.zero;
		}
	}
}
