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

		static BSim shoot(Listener _listener, BSim.Type _type, Vector2 _cueVel, params (string, Vector2)[] _balls)
		{
			var sim = new BSim(TestTable.desc(BRules.pool, _balls), _type);
			sim.callbacks.Add(_listener);
			sim.applyCueInput(new BSimCueInput { vel = _cueVel });
			return sim;
		}

		static void runToRest(BSim _sim)
		{
			for (int frame = 0; frame < 3000 && _sim.areBallsMoving(); frame++)
			{
				_sim.update(1f / 30f);
			}
		}

		[Fact]
		public void StraightShotPotsTheObjectBallInFrontOfThePocket()
		{
			var listener = new Listener();
			var sim = shoot(listener, BSim.Type.basic, new Vector2(2f, 0f), ("cue", new Vector2(0f, 0f)), ("pool1", new Vector2(0.3f, 0f)));
			runToRest(sim);
			Assert.Equal(1, listener.hits);
			Assert.Equal(new List<BBallType> { BBallType.pool1 }, listener.potted);
			Assert.Single(sim.pocketBalls);
			Assert.Equal(BBallType.cue, Assert.Single(sim.tableBalls).type);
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
			Assert.Equal(Vector2.zero, cue.vel);
		}
	}
}
