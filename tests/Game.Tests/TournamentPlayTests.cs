/*
 * plays a nine-ball tournament through the menus of a loaded game: newTournament starts one and
 * returns the bracket as show prints it. the tests check the draw kept in the profile, a win and
 * an abandoned game moving the bracket and the record, and a paused tournament taken up again
 * after a restart on the same folder.
 */
using BallGame;
using Xunit;

namespace Game.Tests
{
	public class TournamentPlayTests
	{
		/// <summary>
		/// the path from the main menu to the bracket of a new nine-ball tournament
		/// </summary>
		static string newTournament(Start _start)
		{
			return _start.run("click Play", "click Tournament", "click Nine-ball", "click play", "wait 3", "show");
		}

		[Fact]
		public void ANewTournamentDrawsEightPlaysTheComputersGamesAndShowsTheBracket()
		{
			var start = Start.withProfile();
			string bracket = newTournament(start);
			var tour = global::Main.playerProfile.tournament;
			Assert.Equal(BRules.nineBall, tour.rules);
			// id 0 is the person's profile, drawn into the first round
			Assert.Contains(0, tour.rounds[0].players);
			Assert.Contains("titleBox/Text: Nine-ball-Quarter-final", bracket);
			foreach (int id in tour.rounds[0].players)
			{
				Assert.Contains("Player_" + start.main.profiles[id].name + "/name: " + start.main.profiles[id].name, bracket);
			}
			foreach (string column in new[] { "Quarter-final", "Semi-final", "Final", "Winner" })
			{
				Assert.Contains("columnHeader(Clone)/name: " + column, bracket);
			}
			// seven connectors, the count of games in a draw of eight: 4 + 2 + 1
			Assert.Equal(7, Example.Commands.findObject("Connectors").transform.childCount);
			var camera = start.main.stateShowTournamentTable.myCamera;
			float size = camera.orthographicSize;
			// a smaller orthographic size shows less of the bracket, so it counts as a zoom in
			start.run("wheel displayArea 1");
			Assert.True(camera.orthographicSize < size, "the wheel zooms in");

			int a, b;
			// the next game is the player's, so any earlier computer games were already played
			Assert.True(tour.getNextGame(out a, out b));
			Assert.True(a == 0 || b == 0, "the computers' games before the player's are played");
			string intro = start.run("click Continue", "wait 2", "show");
			Assert.Contains("message: " + start.main.profiles[a].name + " | versus | " + start.main.profiles[b].name, intro);
			start.run("click versus", "wait 3");
			Assert.Equal(BRules.nineBall, Play.controller(start).game.getDescGame().rules);
		}

		[Fact]
		public void AWinMovesOnTheBracketAndAnAbandonedGameEndsWithTheStageReached()
		{
			var start = Start.withProfile();
			newTournament(start);
			start.run("click Continue", "wait 2", "click versus", "wait 3");
			// the player wins this game, and the bracket moves them on to the semi-final
			Play.winningShot(start, Play.controller(start));
			Assert.Equal(0, Play.controller(start).getWinner().desc.id);
			string bracket = start.run("wait 3", "click wins", "wait 5", "show");
			Assert.Contains("titleBox/Text: Nine-ball-Semi-final", bracket);
			Assert.Contains(0, global::Main.playerProfile.tournament.rounds[1].players);

			start.run("click Continue", "wait 2", "click versus", "wait 3");
			Play.untilHumanToPlay(start, Play.controller(start));
			// Escape and OK give up the game, which ends the tournament at the stage reached
			string over = start.run("key Escape", "click OK", "wait 3", "click abandoned", "wait 3", "show");
			Assert.Contains("win/title: Nine-ball tournament over", over);
			Assert.Contains("win/information: You went out in the semi-final.", over);
			Assert.Contains("Text: Play", start.run("click tournament over", "wait 3", "show"));
			// the record counts one tournament and one semi-final, and the profile holds no
			// tournament any more
			var record = global::Main.playerProfile.tourRecord[BRules.nineBall];
			Assert.Equal(1, record.number);
			Assert.Equal(1, record.semi);
			Assert.Null(global::Main.playerProfile.tournament);
		}

		[Fact]
		public void PauseGoesBackToTheMenuAndResumeAfterARestartGoesOnWithTheSameTournament()
		{
			var start = Start.withProfile();
			newTournament(start);
			int[] players = global::Main.playerProfile.tournament.rounds[0].players;
			Assert.Contains("Text: Play", start.run("click Pause", "wait 3", "show"));

			// a new load of the same folder finds the paused tournament and offers Resume
			var again = new Start(start.data);
			string resume = again.run("click Play", "click Tournament", "show");
			Assert.Contains("titleBox/Text: Tournament", resume);
			Assert.Contains("Text: Resume", resume);
			again.run("click Resume", "wait 3");
			// the same draw comes back, and the bracket state is active
			Assert.Equal(players, global::Main.playerProfile.tournament.rounds[0].players);
			Assert.True(again.main.stateShowTournamentTable.gameObject.activeSelf);
		}
	}
}
