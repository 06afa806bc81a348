using System.Collections.Generic;
using BallGame;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// A small table made in the test: a 1 x 2 metre rectangle of straight cushions running
	/// clockwise, a pocket at each corner and in the middle of each long side, and a jaw post at
	/// each cushion end.
	/// </summary>
	static class TestTable
	{
		internal const float halfWidth = 0.5f;
		internal const float halfLength = 1f;
		const float gap = 0.1f;
		const float sideGap = 0.07f;

		internal static BImportTable make(int _rules, params (string name, Vector2 p)[] _balls)
		{
			var table = new BImportTable { name = "test", meshName = "test", rules = _rules, ballRadius = 0.028f, exitSplines = null };
			float w = halfWidth, h = halfLength;
			table.shape = new BShape();
			// clockwise, seen with x right and y up
			cushion(table, new Vector2(-w + gap, h), new Vector2(w - gap, h));
			cushion(table, new Vector2(w, h - gap), new Vector2(w, sideGap));
			cushion(table, new Vector2(w, -sideGap), new Vector2(w, -h + gap));
			cushion(table, new Vector2(w - gap, -h), new Vector2(-w + gap, -h));
			cushion(table, new Vector2(-w, -h + gap), new Vector2(-w, -sideGap));
			cushion(table, new Vector2(-w, sideGap), new Vector2(-w, h - gap));
			foreach (var x in new[] { -w, w })
			{
				circle(table.pocketList, new Vector2(x * 1.06f, 0f), 0.08f);
				foreach (var y in new[] { -h, h })
				{
					circle(table.pocketList, new Vector2(x, y), 0.08f);
				}
			}
			var area = new BShape { name = "areaHead" };
			area.lineList.Add(new BShapeLine { loop = true, points = new List<Vector2> { new Vector2(-w, h * 0.5f), new Vector2(w, h * 0.5f), new Vector2(w, h), new Vector2(-w, h) } });
			table.areaList.Add(area);
			var dee = new BShape { name = "areaDee" };
			dee.lineList.Add(area.lineList[0]);
			table.areaList.Add(dee);
			foreach (var b in _balls)
			{
				table.ballList.Add(new BImportBall { name = b.name, p = b.p });
			}
			return table;
		}

		static void cushion(BImportTable _table, Vector2 _v0, Vector2 _v1)
		{
			_table.shape.lineList.Add(new BShapeLine { points = new List<Vector2> { _v0, _v1 } });
			circle(_table.cornerList, _v0, 0.01f);
			circle(_table.cornerList, _v1, 0.01f);
		}

		static void circle(List<BImportCircle> _list, Vector2 _center, float _radius)
		{
			_list.Add(new BImportCircle { center = _center, radius = _radius });
		}

		internal static BDescGame desc(int _rules, params (string name, Vector2 p)[] _balls)
		{
			BDescGame.init(new BConstants());
			return new BDescGame(make(_rules, _balls));
		}
	}
}
