using System.Collections.Generic;
using System.IO;
using DalviLin;
using Xunit;

namespace Game.Tests
{
	public class TournamentTests
	{
		static List<PlayerProfile> profiles(int _count)
		{
			var list = new List<PlayerProfile>();
			for (int i = 0; i < _count; i++) list.Add(new PlayerProfile { name = "P" + i });
			return list;
		}

		[Fact]
		public void EightPlayersPlayDownToOneWinnerAndTheTournamentSurvivesAProfileSave()
		{
			Main.dice = new XDice(5);
			var tour = new Tournament(1, 8, profiles(10));
			int[] first = tour.rounds[0].players;
			Assert.Equal(new[] { 8, 4, 2, 1 }, tour.rounds.ConvertAll(r => r.players.Length).ToArray());
			Assert.Contains(0, first);
			Assert.Equal(8, new HashSet<int>(first).Count);

			// the first round's pairs in order; the same pair until its winner is set
			for (int pair = 0; pair < 4; pair++)
			{
				int a, b;
				Assert.True(tour.getNextGame(out a, out b));
				Assert.True(tour.getNextGame(out a, out b));
				Assert.Equal(first[pair * 2], a);
				Assert.Equal(first[pair * 2 + 1], b);
				Assert.Equal(0, tour.iRound);
				tour.setWinner(b);
			}
			Assert.Equal(1, tour.iRound);
			Assert.Equal(new[] { first[1], first[3], first[5], first[7] }, tour.rounds[1].players);
			Assert.False(tour.isFinished());

			Main.profileFolder = Directory.CreateTempSubdirectory().FullName;
			var profile = new PlayerProfile { fileName = "1", tournament = tour, tournamentInProgress = true };
			profile.save();
			var loaded = PlayerProfile.load("1").tournament;
			Assert.Equal(tour.rules, loaded.rules);
			Assert.Equal(1, loaded.iRound);
			Assert.Equal(tour.rounds[1].players, loaded.rounds[1].players);
			Assert.Equal(-1, loaded.rounds[2].players[0]);

			int x, y;
			while (loaded.getNextGame(out x, out y)) loaded.setWinner(x);
			Assert.True(loaded.isFinished());
			Assert.Equal(3, loaded.iRound);
			Assert.Equal(first[1], loaded.rounds[3].players[0]);
		}

		[Fact]
		public void WordsGivesTheTextOfAKeyAndTheKeyItselfWhenThereIsNone()
		{
			new Words("english");
			Assert.Equal("8-ball pool", Words.get("POOL"));
			Assert.Equal("NO_SUCH_KEY", Words.get("NO_SUCH_KEY"));
		}
	}
}
