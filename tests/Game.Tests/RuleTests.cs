using System.Collections.Generic;
using BallGame;
using DalviLin;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules the referees and the game keep, on shots set up through the ball layout and struck
	/// by the person at the table.
	/// </summary>
	public class RuleTests
	{
		static BController match(int _rules, params (string, Vector2)[] _balls)
		{
			var game = TestTable.desc(_rules, _balls.Length > 0 ? _balls : MatchTests.balls(_rules));
			var m = MatchTests.controller(game, false, false);
			m.setMessageDelay(3f);
			return m;
		}

		// the balls laid out once any popup is answered, as a re-rack moves them all
		static void place(BController _match, params (BBallType, Vector2)[] _placed)
		{
			var input = new BInput();
			input.reset();
			// a popup answered passes the turn at the next frame, where the other may have one
			for (int i = 0; i < 100; i++)
			{
				input.requestorOkay = _match.getCurrentPopup() != null;
				_match.setHumanInput(input);
				MatchTests.frame(_match);
				if (!input.requestorOkay && _match.getCurrentPopup() == null) break;
			}
			_match.setLayout(Play.layout(_match.game.sim, _placed));
		}

		// the player at the table strikes; then the balls come to rest
		static int shoot(BController _match, Vector2 _direction, float _power)
		{
			var input = new BInput();
			int shooter = _match.getScoreLine(0).active ? 0 : 1;
			// the aim is taken a frame before the strike, as the person turns before shooting
			input.reset();
			input.ballViewDirection = _direction;
			input.power = _power;
			_match.setHumanInput(input);
			MatchTests.frame(_match);
			input.shoot = true;
			MatchTests.frame(_match);
			var rest = new BInput();
			rest.reset();
			rest.ballViewDirection = _direction;
			_match.setHumanInput(rest);
			for (int i = 0; i < 30 && !_match.areBallMoving(); i++) MatchTests.frame(_match);
			for (int i = 0; i < 900 && _match.areBallMoving(); i++) MatchTests.frame(_match);
			MatchTests.frame(_match);
			MatchTests.frame(_match);
			return shooter;
		}

		static readonly Vector2 toCorner = new Vector2(0.7071f, -0.7071f);

		// the ball struck full into the bottom right pocket
		static int pot(BController _match, BBallType _type)
		{
			place(_match, (BBallType.cue, new Vector2(-0.1f, -0.4f)), (_type, new Vector2(0.2f, -0.7f)));
			return shoot(_match, toCorner, 0.3f);
		}

		// a shot into the top cushion that touches no ball: the turn passes
		static int miss(BController _match)
		{
			place(_match, (BBallType.cue, new Vector2(0f, 0.1f)));
			return shoot(_match, new Vector2(0f, 1f), 0.3f);
		}

		// the cue ball alone into the bottom right pocket
		static int scratch(BController _match)
		{
			place(_match, (BBallType.cue, new Vector2(0.2f, -0.7f)));
			return shoot(_match, toCorner, 0.3f);
		}

		static BBallType[] targets(BController _match, int _player)
		{
			return ((BPlayerPool)_match.getPlayer(_player)).targetBalls;
		}

		[Fact]
		public void OnAnOpenTableTwoBallsOfAGroupAreFairAndASpotWithAStripeIsAFoul()
		{
			foreach (var second in new[] { BBallType.pool2, BBallType.pool9 })
			{
				var m = match(BRules.pool);
				miss(m);
				// a shot that hits no ball is a foul; its message goes after a while
				Assert.Equal(Words.get("FOUL_FAILED_TO_HIT_BALL"), m.getMessage());
				while (m.getMessage() != null) MatchTests.frame(m);
				// the cue ball cuts the 1 into the top right pocket and goes on to send the second
				// ball into the top left one
				place(m, (BBallType.cue, new Vector2(0f, 0.1f)), (BBallType.pool1, new Vector2(0.0396f, 0.5396f)), (second, new Vector2(-0.2067f, 0.7172f)));
				int shooter = shoot(m, new Vector2(0f, 1f), 0.333f);
				var potted = m.getPockettedBalls();
				potted.Sort();
				Assert.Equal(new List<BBallType> { BBallType.pool1, second }, potted);
				if (second == BBallType.pool2)
				{
					Assert.Null(m.getMessage());
					Assert.True(m.getScoreLine(shooter).active);
					Assert.Same(BBallList.poolSpots, targets(m, shooter));
					Assert.Same(BBallList.poolStripes, targets(m, 1 - shooter));
				}
				else
				{
					Assert.Equal(Words.get("FOUL_POTTED_WRONG_BALL"), m.getMessage());
					Assert.True(m.getScoreLine(1 - shooter).active);
					Assert.Same(BBallList.poolAny, targets(m, shooter));
				}
			}
		}

		[Fact]
		public void BallsInOnePocketQueueUpOneBehindAnother()
		{
			var m = match(BRules.pool);
			miss(m);
			pot(m, BBallType.pool1);
			pot(m, BBallType.pool2);
			Assert.Equal(new List<BBallType> { BBallType.pool1, BBallType.pool2 }, m.getPockettedBalls());
			Vector3 first = m.game.ballsInPockets[0].renderBall.transform.p;
			Vector3 second = m.game.ballsInPockets[1].renderBall.transform.p;
			Assert.Equal(2f * m.game.getBallRadius(), (first - second).magnitude, 3);
		}

		[Fact]
		public void TheBallsLeftAreCountedWithTheCueBallPutBack()
		{
			// snooker: the cue ball in-off with the black left is a foul, and the frame goes on
			var snooker = match(BRules.snooker, ("cue", new Vector2(0f, 0.7f)), ("black", new Vector2(0f, -0.8f)));
			int shooter = scratch(snooker);
			Assert.False(snooker.isGameOver());
			Assert.Equal("4(4)", snooker.getScoreLine(1 - shooter).text);

			// pool: a scratch with the 1 and the 8 left keeps the shooter on the spots
			var pool = match(BRules.pool);
			miss(pool);
			int stripes = pot(pool, BBallType.pool9);
			for (int n = 10; n <= 15; n++) pot(pool, BBallType.pool9 + (n - 9));
			Assert.Same(BBallList.pool8Ball, targets(pool, stripes));
			miss(pool);
			for (int n = 2; n <= 7; n++) pot(pool, BBallType.pool1 + (n - 1));
			Assert.Equal(1 - stripes, scratch(pool));
			Assert.Same(BBallList.poolSpots, targets(pool, 1 - stripes));
		}

		[Fact]
		public void PottingTheOpponentsLastBallPutsTheOpponentOnTheEight()
		{
			var m = match(BRules.pool);
			miss(m);
			int stripes = pot(m, BBallType.pool9);
			for (int n = 10; n <= 14; n++) pot(m, BBallType.pool9 + (n - 9));
			miss(m);
			Assert.Equal(1 - stripes, pot(m, BBallType.pool15));
			Assert.True(m.getScoreLine(stripes).active);
			Assert.Same(BBallList.pool8Ball, targets(m, stripes));
		}

		[Fact]
		public void ABreakThatRailsNoBallBringsTheReRackPopup()
		{
			var m = match(BRules.pool);
			place(m, (BBallType.cue, new Vector2(0f, 0.1f)), (BBallType.pool1, new Vector2(0f, 0.3f)));
			int breaker = shoot(m, new Vector2(0f, 1f), 0.1f);
			Assert.Equal(Words.get("FOUL_FAILED_TO_RAIL_BALL"), m.getMessage());
			Assert.True(m.getScoreLine(1 - breaker).active);
			Assert.Equal(Words.get("RERACK"), m.getCurrentPopup().text);
		}

		[Fact]
		public void TheEightPottedWhileTheShootersGroupIsOnTheTableLoses()
		{
			var m = match(BRules.pool);
			miss(m);
			int spots = pot(m, BBallType.pool1);
			Assert.Equal(spots, pot(m, BBallType.pool8));
			Assert.True(m.isGameOver());
			Assert.Same(m.getPlayer(1 - spots), m.getWinner());
		}

		static void onItsSpot(BController _match, BBallType _type)
		{
			var ball = _match.game.sim.tableBalls.Find(b => b.type == _type);
			Assert.NotNull(ball);
			Assert.Equal(ball.slot.p, ball.pos);
		}

		[Fact]
		public void InNineBallAFoulPassesTheTurnWithTheNineRespottedAndAReRackIsBrokenAgain()
		{
			var m = match(BRules.nineBall);
			// the 9 struck first on the break, when the 1 is on
			int shooter = pot(m, BBallType.pool9);
			Assert.False(m.isGameOver());
			onItsSpot(m, BBallType.pool9);
			Assert.True(m.getScoreLine(1 - shooter).active);
			Assert.Equal(Words.get("RERACK"), m.getCurrentPopup().text);
			// the re-rack taken, a foul on its break brings the popup again
			Assert.Equal(1 - shooter, pot(m, BBallType.pool9));
			Assert.Equal(Words.get("RERACK"), m.getCurrentPopup().text);
			// a shot that hits no ball is a foul
			Assert.Equal(shooter, miss(m));
			Assert.Equal(Words.get("FOUL_FAILED_TO_HIT_BALL"), m.getMessage());
			Assert.True(m.getScoreLine(1 - shooter).active);
		}

		[Fact]
		public void AColourPottedWhileRedsRemainOrOnAFoulIsPutBackOnItsSpot()
		{
			var m = match(BRules.snooker);
			int shooter = pot(m, BBallType.red);
			Assert.Equal(shooter, pot(m, BBallType.pink));
			Assert.True(m.game.sim.hasReds());
			onItsSpot(m, BBallType.pink);

			// the colours alone: after the miss the yellow is on, and the green struck is a foul
			var colours = match(BRules.snooker, ("cue", new Vector2(0f, 0.7f)), ("yellow", new Vector2(-0.2f, -0.3f)), ("green", new Vector2(0.2f, -0.3f)));
			miss(colours);
			pot(colours, BBallType.green);
			Assert.Equal(Words.get("FOUL_HIT_WRONG_BALL"), colours.getMessage());
			onItsSpot(colours, BBallType.green);
		}

		class NineBallPlan : BPlanNineBall
		{
			internal NineBallPlan(BSim _sim, XDice _dice) : base(_sim, _dice) { }
			internal BBallType[] next(BSim _sim) { return getNextTypes(BBallList.other, _sim, BBallType.other); }
		}

		[Fact]
		public void TheComputerAimsAtTheLowestBallAfterTheRackIsShuffled()
		{
			var balls = new List<(string, Vector2)> { ("cue", new Vector2(0f, 0.7f)) };
			for (int i = 1; i <= 9; i++) balls.Add(("pool" + i, new Vector2(-0.4f + 0.1f * i, -0.5f)));
			var m = MatchTests.controller(TestTable.desc(BRules.nineBall, balls.ToArray()), true, true);
			// a ball that the shuffle gave the rack place of a lower one, the lower ones potted
			var sim = new BSim(m.game.sim);
			BSphere moved = sim.masterBalls.Find(b => b.slot.descBall.type < b.type);
			Assert.NotNull(moved);
			foreach (var b in sim.masterBalls.FindAll(b => b.type != BBallType.cue && b.type < moved.type)) sim.pocketBall(b);
			var next = new NineBallPlan(sim, m.dice).next(sim);
			Assert.Equal(new[] { moved.type }, next);
		}
	}
}
