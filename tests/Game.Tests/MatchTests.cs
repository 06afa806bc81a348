/*
 * Has two computer players play whole matches under each set of rules on a test table, drawn as
 * the game's scene draws them. The match and the frames are stepped in turn, and the test checks
 * the winner and the match's summary.
 */
using System.Collections.Generic;
using BallGame;
using DalviLin;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MatchTests
	{
		internal static (string, Vector2)[] balls(int _rules)
		{
			// The cue ball is at (0, 0.7) in every layout, and the object balls lie at negative y.
			var list = new List<(string, Vector2)> { ("cue", new Vector2(0f, 0.7f)) };
			switch (_rules)
			{
				case BRules.snooker:
					list.Add(("red", new Vector2(0f, -0.3f)));
					list.Add(("red", new Vector2(0.2f, -0.5f)));
					list.Add(("pink", new Vector2(0f, -0.5f)));
					list.Add(("black", new Vector2(0f, -0.8f)));
					break;
				case BRules.pool:
					// the referee racks all fifteen, so all fifteen are on the table
					for (int i = 1; i <= 15; i++)
					{
						// i / 7 gives rows of seven: pool1 to pool6 at y -0.2, pool7 to pool13 at
						// -0.32, and pool14 and pool15 at -0.44. For example, pool7 lands at
						// (-0.3, -0.32).
						list.Add(("pool" + i, new Vector2(-0.3f + 0.1f * (i % 7), -0.2f - 0.12f * (i / 7))));
					}
					break;
				default:
					list.Add(("pool1", new Vector2(0f, -0.3f)));
					list.Add(("pool2", new Vector2(0.1f, -0.5f)));
					list.Add(("pool9", new Vector2(-0.1f, -0.5f)));
					break;
			}
			return list.ToArray();
		}

		/// <summary>
		/// A match drawn by a RenderGame of the game's scene, which strikes the cue when the game asks.
		/// </summary>
		internal static BController controller(BDescGame _game, bool _ai0, bool _ai1)
		{
			var start = new Start();
			var desc = new BDescController { game = _game, playerList = new List<BDescPlayer>() };
			desc.playerList.Add(new BDescPlayer { name = "Ann", ai = _ai0, id = 0, skillLevel = 50 });
			desc.playerList.Add(new BDescPlayer { name = "Bob", ai = _ai1, id = 1, skillLevel = 50 });
			var match = new BController(desc, 7, new List<XTransform> { new XTransform() }, BSim.Type.basic, false);
			// A copy of the scene's RenderGame is given the match to draw.
			Object.Instantiate(start.main.stateGame.renderGame).setGame(match);
			return match;
		}

		// a frame as DemoGame runs it
		internal static void frame(BController _controller)
		{
			_controller.update(1f / 30f);
			Frames.step();
		}

		[Theory]
		[InlineData(BRules.snooker)]
		[InlineData(BRules.pool)]
		[InlineData(BRules.nineBall)]
		public void ComputerPlayersPlayAMatchToItsEnd(int _rules)
		{
			var match = controller(TestTable.desc(_rules, balls(_rules)), true, true);
			// The loop runs for at most 30 × 60 × 10 = 18000 frames of 1/30 s, which is ten
			// minutes of play.
			for (int i = 0; i < 30 * 60 * 10 && !match.isGameOver(); i++)
			{
				frame(match);
			}
			Assert.True(match.isGameOver());
			BPlayer winner = match.getWinner();
			Assert.NotNull(winner);
			BMetricHead head = match.getMetricHead();
			Assert.Equal(_rules, head.rules);
			Assert.Equal(winner.desc.id, head.winnerId);
			Assert.Equal(new[] { 0, 1 }, head.playerId);
			Assert.NotEmpty(head.metrics);
		}
	}
}
