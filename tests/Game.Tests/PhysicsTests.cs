/*
 * Runs the ball simulation on its own, on test tables or on the game's own pool tables, with a
 * listener that counts cushion, ball and pocket events. The tests check what is potted, where
 * balls come to rest, and that no ball leaves the table near a pocket.
 */
using System.Collections.Generic;
using BallGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PhysicsTests
	{
		class Listener : BIEventCallback
		{
			internal List<BBallType> potted = new List<BBallType>();
			internal int cushions;
			internal int hits;
			public bool onHitCushion(BEvent _event) { cushions++; return false; }
			public bool onHitBall(BEvent _event) { hits++; return false; }
			public bool onHitPocket(BEvent _event) { potted.Add(_event.ball0.type); return false; }
		}

		/// <summary>
		/// Builds the simulation on a pool test table with the balls given, then gives the cue ball
		/// its velocity. Nothing moves until runToRest updates the simulation.
		/// </summary>
		static BSim shoot(Listener _listener, BSim.Type _type, Vector2 _cueVel, params (string, Vector2)[] _balls)
		{
			var sim = new BSim(TestTable.desc(BRules.pool, _balls), _type);
			sim.callbacks.Add(_listener);
			sim.applyCueInput(new BSimCueInput { vel = _cueVel });
			return sim;
		}

		static void runToRest(BSim _sim)
		{
			// Runs up to 3000 steps of 1/30 s, that is 100 seconds, and stops as soon as no ball
			// moves.
			for (int frame = 0; frame < 3000 && _sim.areBallsMoving(); frame++)
			{
				_sim.update(1f / 30f);
			}
		}

		[Fact]
		public void StraightShotPotsTheObjectBallInFrontOfThePocket()
		{
			var listener = new Listener();
			// The cue ball starts at the middle, travels along +x at 2, and meets pool1 0.3 ahead,
			// which it sends into a pocket.
			var sim = shoot(listener, BSim.Type.basic, new Vector2(2f, 0f), ("cue", new Vector2(0f, 0f)), ("pool1", new Vector2(0.3f, 0f)));
			runToRest(sim);
			Assert.Equal(1, listener.hits);
			Assert.Equal(new List<BBallType> { BBallType.pool1 }, listener.potted);
			Assert.Single(sim.pocketBalls);
			Assert.Equal(BBallType.cue, Assert.Single(sim.tableBalls).type);
		}

		// what the computer players ask when they choose the balls to play and to leave
		[Fact]
		public void APottedBallIsNoLongerOfTheTypesOnTheTable()
		{
			var listener = new Listener();
			var sim = shoot(listener, BSim.Type.basic, new Vector2(2f, 0f), ("cue", new Vector2(0f, 0f)), ("red", new Vector2(0.3f, 0f)), ("yellow", new Vector2(0f, 0.5f)));
			Assert.True(sim.hasReds());
			runToRest(sim);
			Assert.False(sim.hasReds());
			Assert.True(sim.hasType(BBallType.yellow));
			// hasTypes is false here because neither the potted red nor the pink, which was never
			// placed, is on the table.
			Assert.False(sim.hasTypes(new[] { BBallType.red, BBallType.pink }));
		}

		[Fact]
		public void BallSentIntoACushionComesBackAndComesToRest()
		{
			var listener = new Listener();
			var sim = shoot(listener, BSim.Type.spin, new Vector2(0f, 1.5f), ("cue", new Vector2(0.2f, 0.5f)));
			Assert.True(sim.areBallsMoving());
			runToRest(sim);
			var cue = sim.getCueBall();
			Assert.False(sim.areBallsMoving());
			Assert.Equal(1, listener.cushions);
			Assert.True(cue.pos.y < TestTable.halfLength - 3f * sim.getBallRadius(), "the ball came back off the cushion");
			// The stub's Equals compares exactly, so the ball at rest must have zero velocity, not
			// just a small one.
			Assert.Equal(Vector2.zero, cue.vel);
		}

		// the example's tables, as the game imports them
		[Theory]
		[InlineData("table", 1.12f, 2.24f)]
		[InlineData("tableLarge", 1.6f, 3.2f)]
		public void ABallSentAtAPocketFromAnywhereAcrossItsMouthDropsOrStaysOnTheTable(string _table, float _width, float _length)
		{
			new Start();
			var game = BDescGame.getGameList().Find(g => g.meshName == _table && g.rules == BRules.pool);
			// These are half the width and half the length: the bounds that every ball left on the
			// table must stay inside.
			float w = _width * 0.5f, h = _length * 0.5f;
			// down the left cushion into a corner pocket, and across the table into a side pocket
			var shots = new List<(Vector2 from, Vector2 vel)>();
			// d runs from 0.03 to about 0.1 in steps of 0.002, some 36 values. Each value gives a
			// corner shot that starts d in from the left cushion and 0.4 above the bottom end. It
			// also gives a side shot that starts 0.3 in from the right cushion, at a y from -0.035
			// to 0.035.
			for (float d = 0.03f; d <= 0.1f; d += 0.002f)
			{
				shots.Add((new Vector2(-w + d, -h + 0.4f), new Vector2(0f, -2f)));
				shots.Add((new Vector2(w - 0.3f, d - 0.065f), new Vector2(2f, 0f)));
			}
			foreach (var shot in shots)
			{
				var sim = new BSim(game, BSim.Type.basic);
				// Only the cue ball is placed; Play.layout parks the other balls left of the
				// middle.
				sim.setLayout(Play.layout(sim, (BBallType.cue, shot.from)));
				sim.applyCueInput(new BSimCueInput { vel = shot.vel });
				runToRest(sim);
				foreach (var ball in sim.tableBalls)
				{
					Assert.True(Mathf.Abs(ball.pos.x) < w && Mathf.Abs(ball.pos.y) < h, ball.type + " left the table at " + ball.pos.x + ", " + ball.pos.y + " from " + shot.from.x + ", " + shot.from.y);
				}
			}
		}
	}
}
