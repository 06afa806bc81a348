using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BallGame;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Plays games from the start, as a user does.
	/// </summary>
	static class Play
	{
		// the match of the game screen
		internal static BController controller(Start _start)
		{
			return (BController)typeof(FStateGame).GetField("controller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_start.main.stateGame);
		}

		// from the menu to an exhibition game of the rules against the opponent
		internal static BController exhibition(Start _start, string _rules, string _opponent)
		{
			_start.run("click Play", "click Exhibition", "click " + _rules, "click play", "wait 2", "click " + _opponent, "click OK", "wait 2", "click versus", "wait 5");
			return controller(_start);
		}

		// an exhibition in which the person breaks: the coin is tossed again in a new game until it is so
		internal static BController exhibitionBrokenByHuman(Start _start, string _rules, string _opponent)
		{
			for (int i = 0; i < 8; i++)
			{
				var match = exhibition(_start, _rules, _opponent);
				if (_start.show().Contains("message: Ali to break")) return match;
				_start.run("click OK", "wait 5", "key Escape", "click OK", "wait 3", "click abandoned", "wait 3");
			}
			return null;
		}

		internal static bool humanToPlay(BController _match)
		{
			return _match.getScoreLine(0).active && _match.getCurrentPopup() == null && !_match.getPlayer(0).desc.ai && !_match.areBallMoving() && !_match.game.doShootAnim() && !_match.isGameOver();
		}

		// answers the popups and waits for the computer, until the person is to play
		internal static void untilHumanToPlay(Start _start, BController _match)
		{
			for (int i = 0; i < 20000 && !humanToPlay(_match) && !_match.isGameOver(); i++)
			{
				_start.run(_match.getCurrentPopup() != null ? "click OK" : "wait 1");
			}
		}

		// the person strikes with Space whenever it is his turn, until the game ends
		internal static void toTheEnd(Start _start, BController _match)
		{
			while (!_match.isGameOver())
			{
				untilHumanToPlay(_start, _match);
				if (!_match.isGameOver()) _start.run("key Space");
			}
		}

		/// <summary>
		/// A nine-ball shot straight down the table that wins: the cue ball into the ball on, which
		/// sends the 9 into the corner pocket.
		/// </summary>
		internal static void winningShot(Start _start, BController _match)
		{
			untilHumanToPlay(_start, _match);
			var on = _match.getNextBallTypes()[0];
			if (on == BBallType.pool9)
			{
				layout(_start, _match, (BBallType.cue, new Vector2(0.515f, -0.5f)), (BBallType.pool9, new Vector2(0.515f, -0.8f)));
			}
			else
			{
				layout(_start, _match, (BBallType.cue, new Vector2(0.515f, -0.2f)), (on, new Vector2(0.515f, -0.5f)), (BBallType.pool9, new Vector2(0.515f, -0.8f)));
			}
			_start.run("key Space");
			for (int i = 0; i < 1000 && !_match.isGameOver(); i++) _start.run("wait 1");
		}

		/// <summary>
		/// A layout of the balls: each one given goes to one ball of its type, the others stand in a
		/// block left of the middle, out of the way.
		/// </summary>
		internal static BallLayout layout(BSim _sim, params (BBallType type, Vector2 p)[] _placed)
		{
			var layout = new BallLayout();
			var left = new List<(BBallType type, Vector2 p)>(_placed);
			int parked = 0;
			foreach (var ball in _sim.masterBalls)
			{
				int i = left.FindIndex(b => b.type == ball.type);
				if (i >= 0)
				{
					layout.balls.Add(left[i].p);
					left.RemoveAt(i);
				}
				else
				{
					layout.balls.Add(new Vector2(-0.4f + 0.07f * (parked % 5), -0.1f - 0.07f * (parked / 5)));
					parked++;
				}
			}
			return layout;
		}

		// the layout given to the game through the file that its L key reads
		internal static void layout(Start _start, BController _match, params (BBallType type, Vector2 p)[] _placed)
		{
			using (var writer = new StreamWriter("Layout.bin"))
			{
				new XmlSerializer(typeof(BallLayout)).Serialize(writer, layout(_match.game.sim, _placed));
			}
			_start.run("key L");
		}
	}
}
