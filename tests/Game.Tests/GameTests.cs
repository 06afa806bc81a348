/*
 * Each test starts the whole game with a profile and plays it as a user would, through the clicks,
 * keys, drags, wheel turns and waits it gives to start.run. Its "show" command returns the screen
 * as text, which the tests search with Contains. Play leads from the menu into an exhibition and
 * answers popups until the person's turn. The tests then read the match's state, the objects drawn
 * and the saved profile. Loading a new Start on the same data folder shows what was saved.
 */
using System.Collections.Generic;
using System.IO;
using BallGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameTests
	{
		[Fact]
		public void TheRulesAndTablePickedStartThatGameAndEscapeCancels()
		{
			var start = Start.withProfile();
			string[] rules = { "Snooker", "8-ball pool", "Nine-ball" };
			for (int rule = 0; rule < 3; rule++)
			{
				start.run("click Play", "click Exhibition", "click " + rules[rule]);
				// the table changed for the first rules is picked again for the others
				if (rule == 0) start.run("click >");
				Assert.Contains("Choose your opponent", start.run("click play", "wait 2", "show"));
				// The rules index is the button's place in the rules array: Snooker 0, 8-ball pool
				// 1, Nine-ball 2.
				Assert.Equal(rule, start.main.descGame.rules);
				Assert.Equal("tableLarge", start.main.descGame.meshName);
				start.run("key Escape", "wait 2");
			}
			Assert.Contains("Text: Play", start.run("click Play", "click Exhibition", "key Escape", "wait 2", "show"));
		}

		[Fact]
		public void TheOpponentIsPickedFromTheComputerPlayersAndTheIntroductionNamesBoth()
		{
			var start = Start.withProfile();
			string foes = start.run("click Play", "click Exhibition", "click play", "wait 2", "show");
			foreach (var cpu in start.main.cpuPlayers)
			{
				Assert.Contains("names/# " + cpu.name + ":", foes);
				Assert.Contains("skills/# " + cpu.skillLevel + ":", foes);
			}
			string intro = start.run("click Ruby Hale", "click OK", "wait 2", "show");
			Assert.Contains("message: Alice Smith | versus | Ruby Hale", intro);
			Assert.Equal(3, global::Main.options.lastSelectedOpponent);
			start.run("click versus", "wait 3");
			Assert.True(start.main.stateGame.gameObject.activeSelf);
			// The game uses shortened player names here, not the full name that was clicked.
			Assert.Equal("Ruby", Play.controller(start).getPlayer(1).name);
		}
	
		[Fact]
		public void ThePersonAimsAndStrikesTheComputerPlaysAndTheScreenFollowsTheGame()
		{
			var start = Start.withProfile();
			var match = Play.exhibition(start, "Nine-ball", "Ruby Hale");
			Assert.Contains("to break", start.show());
			Play.untilHumanToPlay(start, match);

			// from above the table the middle of the play area is clear of the balls
			Vector2 view = match.getViewDirection();
			start.run("click Table", "drag playArea 100 0");
			Assert.NotEqual(view, match.getViewDirection());
			start.run("drag basicPower 90 0");
			// Dragging 90 pixels gives a power that is compared with 0.95 × 0.95 = 0.9025 to two
			// decimal places, that is 0.90.
			Assert.Equal(0.95f * 0.95f, match.getCurrentInput().power, 2);
			var render = start.main.stateGame.renderGame;
			// The collision effects already present are listed, so that the first one the shot
			// adds can be told apart from them.
			var before = new List<RenderCollision>(render.gameObject.GetComponentsInChildren<RenderCollision>(false));
			// with the trails on, the balls struck throw sparks
			start.run("click Trails", "key Space");
			RenderCollision effect = null;
			bool sparks = false;
			// The loop runs for up to 60 frames and stops once a new effect appears. sparks
			// records whether the sparks of any ball played on any of those frames.
			for (int i = 0; i < 60 && effect == null; i++)
			{
				start.run("wait 1");
				effect = System.Array.Find(render.gameObject.GetComponentsInChildren<RenderCollision>(false), e => !before.Contains(e));
				sparks |= System.Array.Exists(render.gameObject.GetComponentsInChildren<RenderBall>(false), b => b.sparks.isPlaying);
			}
			Assert.True(sparks);
			Assert.True(match.areBallMoving());
			// the first collision effect of the shot lasts its life, 150 frames
			start.run("wait 140");
			// The effect appeared during the loop's last wait, so it is now about 140 frames old
			// and still within its life. Fifteen frames later, at about 155, it has gone. The test
			// counts on a destroyed effect comparing equal to null.
			Assert.True(effect != null);
			start.run("wait 15");
			Assert.True(effect == null);

			var gui = start.main._guiGame;
			bool sawThinking = false;
			// The loop runs for up to 3000 frames: the person shoots with Space on each turn and
			// popups are answered, until the computer's thinking message shows.
			for (int i = 0; i < 3000 && !sawThinking; i++)
			{
				if (Play.humanToPlay(match)) start.run("key Space");
				start.run(match.getCurrentPopup() != null ? "click OK" : "wait 1");
				sawThinking = gui.CpuThinkingMessage.gameObject.activeInHierarchy;
			}
			Assert.True(sawThinking);
			Assert.Equal("Ruby is thinking", gui.CpuThinkingMessage.GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.False(gui.toolBar.gameObject.activeSelf);

			Assert.Equal("Ali", gui.huds[0].nameText.text);
			Assert.Equal("Ruby", gui.huds[1].nameText.text);
			// The HUD of the player about to shoot, here the computer, shows the icon of the ball
			// types to play next.
			Assert.Equal(start.main.ballIcons.get(match.getNextBallTypes()), gui.huds[1].targetImage.sprite);
			for (int i = 0; i < 3000 && match.getPockettedBalls().Count == 0; i++) start.run("wait 1");
			var rack = new List<Sprite>();
			foreach (var image in gui.ballRack.gameObject.GetComponentsInChildren<UnityEngine.UI.Image>(false)) rack.Add(image.sprite);
			var potted = new List<Sprite>();
			foreach (var type in match.getPockettedBalls()) potted.Add(start.main.ballIcons.get(type));
			Assert.NotEmpty(potted);
			Assert.Equal(potted, rack);

			// each ball's shadow lies under it while it is on the table
			var shadowOf = typeof(RenderBall).GetField("shadow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			foreach (var ball in render.gameObject.GetComponentsInChildren<RenderBall>(false))
			{
				var shadow = (GameObject)shadowOf.GetValue(ball);
				Assert.Equal(ball.getRenderBall().onTable, shadow.activeSelf);
				// Converting the Vector3 difference to a Vector2 drops z, so the shadow is checked
				// in the plane of the table and its height is ignored.
				if (shadow.activeSelf) Assert.True(((Vector2)(shadow.transform.position - ball.transform.position)).magnitude < 0.02f, ball.name);
			}
		}
	
		[Fact]
		public void TheBreakerPlacesTheCueBallInTheHeadAreaAndAFoulGivesTheOtherBallInHand()
		{
			var start = Start.withProfile();
			var match = Play.exhibitionBrokenByHuman(start, "Nine-ball", "Ruby Hale");
			Play.untilHumanToPlay(start, match);
			Assert.True(start.main._guiGame.informationIcons.moveCueBall.gameObject.activeInHierarchy);

			// This is the lowest y of the head area; a cue ball placed in hand may not go below
			// it.
			float head = match.game.getDescGame().findArea("areaHead").getRange().lo.y;
			Vector2 spot = match.game.sim.getCueBall().pos;
			// A drag of -100 pixels in y moves the ball to a higher y on the table. A drag of +300
			// moves it lower, but never below head.
			start.run("drag cue 0 -100");
			Vector2 placed = match.game.sim.getCueBall().pos;
			Assert.True(placed.y > spot.y + 0.01f, "moved back up the table");
			start.run("drag cue 0 300");
			Assert.True(match.game.sim.getCueBall().pos.y >= head, "kept in the head area");
			Assert.True(match.game.sim.getCueBall().pos.y < placed.y, "moved towards the head string");

			// straight down the table into the 2, when the 1 is on
			Play.layout(start, match, (BBallType.cue, new Vector2(0.3f, 0.7f)), (BBallType.pool2, new Vector2(0.3f, 0.3f)));
			start.run("key Space", "wait 10");
			for (int i = 0; i < 1000 && match.areBallMoving(); i++) start.run("wait 1");
			Assert.Contains("messagePanel/Text: Foul: wrong ball hit first", start.show());
			start.run("wait 2");
			// After the foul, the other player's score line is active and the icons offer ball in
			// hand.
			Assert.True(match.getScoreLine(1).active);
			Assert.Contains(BGameIcons.moveCueBall, match.getIcons());
		}

		[Fact]
		public void TheCameraButtonsChangeTheView()
		{
			var start = Start.withProfile();
			var match = Play.exhibition(start, "8-ball pool", "Nell Dawson");
			Play.untilHumanToPlay(start, match);
			var camera = Example.Commands.findObject("IngameGfx/camera").transform;
			Vector3 cue = camera.position;
			start.run("click Table");
			// The view types the buttons set are Cue 0, Table 1 and Stadium 3.
			Assert.Equal(1, match.getViewType());
			// z grows upwards in this scene, so the table view puts the camera more than 1 higher
			// than the cue view does.
			Assert.True(camera.position.z > cue.z + 1f, "high above the table");
			start.run("click Stadium");
			Assert.Equal(3, match.getViewType());
			Assert.Equal(global::Main.getStadiumCameras()[1].p, camera.position);
			start.run("click Cue");
			Assert.Equal(0, match.getViewType());
			// Assert.Equal uses the stub's Equals, which compares each component exactly, so the
			// cue view returns to the very same position.
			Assert.Equal(cue, camera.position);
			float zoom = match.getCurrentZoom();
			start.run("wheel playArea 2");
			Assert.Equal(zoom + 2f, match.getCurrentZoom());
		}

		[Fact]
		public void EscapeAsksToLeaveCancelGoesOnAndOkayAbandonsTheGame()
		{
			var start = Start.withProfile();
			var match = Play.exhibition(start, "Snooker", "Nell Dawson");
			Play.untilHumanToPlay(start, match);
			string asked = start.run("key Escape", "show");
			Assert.Contains("requestor/title: Exit", asked);
			Assert.Contains("requestor/message: Leave this game?", asked);
			Assert.DoesNotContain("requestor", start.run("click Cancel", "wait 2", "show"));
			Assert.True(start.main.stateGame.gameObject.activeSelf);

			string end = start.run("key Escape", "click OK", "wait 3", "show");
			Assert.Contains("endGame/title: Game abandoned", end);
			Assert.Contains("player/Text: Alice Smith", end);
			Assert.Contains("player(Clone)/Text: Nell Dawson", end);
			Assert.Contains("keys: Score | Best break | Fouls", end);
			Assert.Contains("Text: Play", start.run("click Game abandoned", "wait 3", "show"));
			Assert.Equal(1, global::Main.playerProfile.gamesPlayed);
			Assert.Equal(0, global::Main.playerProfile.gamesWon);
			// A new Start on the same data folder reloads the profile, which has kept the
			// abandoned game as played and not won.
			new Start(start.data);
			Assert.Equal(1, global::Main.playerProfile.gamesPlayed);
		}

		[Fact]
		public void AGamePlayedToItsEndShowsGameOverThenTheWinnerAndCountsIt()
		{
			var start = Start.withProfile();
			var match = Play.exhibition(start, "Nine-ball", "Sofia Marsh");
			Play.toTheEnd(start, match);
			var winner = match.getWinner();
			// One frame after the end, the message reads "Game over". Three more frames bring the
			// end screen, titled with the winner's profile name.
			start.run("wait 1");
			Assert.Equal("Game over", start.main._guiGame.messageText.text);
			string end = start.run("wait 3", "show");
			Assert.Contains("endGame/title: " + start.main.profiles[winner.desc.id].name + " wins", end);
			Assert.Contains("keys: Best run | Fouls", end);
			start.run("click wins", "wait 3");
			Assert.Equal(1, global::Main.playerProfile.gamesPlayed);
			// A win is counted only when the winner is player 0, the person.
			Assert.Equal(winner.desc.id == 0 ? 1 : 0, global::Main.playerProfile.gamesWon);
		}

		[Fact]
		public void TheDebugKeysWriteAndReadTheBallLayout()
		{
			var start = Start.withProfile();
			var match = Play.exhibition(start, "Nine-ball", "Ruby Hale");
			Play.untilHumanToPlay(start, match);
			// The S key writes Layout.bin in the working directory. The file is deleted first, so
			// the one read is the one just written.
			File.Delete("Layout.bin");
			start.run("key S");
			// The file holds XML for a BallLayout with one position per master ball, indexed as
			// the balls are, so the cue ball's position sits at its index.
			var layout = (BallLayout)new System.Xml.Serialization.XmlSerializer(typeof(BallLayout)).Deserialize(new StringReader(File.ReadAllText("Layout.bin")));
			Assert.Equal(match.game.sim.masterBalls.Count, layout.balls.Count);
			Assert.Equal(match.game.sim.getCueBall().pos, layout.balls[match.game.sim.getCueBall().index]);

			Play.layout(start, match, (BBallType.cue, new Vector2(0.2f, 0.3f)));
			Assert.Equal(new Vector2(0.2f, 0.3f), match.game.sim.getCueBall().pos);
		}
	}
}
