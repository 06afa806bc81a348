using System.Collections.Generic;
using UnityEngine;
using BallGame;

namespace Example
{
	/// <summary>
	/// Makes the tables as ImportTable reads them from the scene: one object per table, with the
	/// balls of each rules, the collision meshes (each line of a mesh is the edge where its
	/// triangles cross z = 0) and a blank render mesh. x runs across the table, y along it, z up.
	/// </summary>
	static class Tables
	{
		const float ballRadius = 0.028f;
		const float cornerGap = 0.11f;
		const float sideGap = 0.075f;
		const float jawRadius = 0.015f;

		internal static void make(Transform _parent, string _name, float _width, float _length)
		{
			var table = Ui.obj(_name, _parent);
			table.AddComponent<ImportTable>().resourceName = _name;
			float w = _width * 0.5f, h = _length * 0.5f;

			var balls = new List<(string, Vector2)> { ("cue", new Vector2(0f, h * 0.5f)) };
			// the 5 in the middle of the rack and the 15 and 11 at its back corners, where the referee
			// puts the 8 and a ball of each group
			string[] pool = { "pool1", "pool9", "pool2", "pool10", "pool5", "pool3", "pool4", "pool12", "pool6", "pool13", "pool15", "pool7", "pool14", "pool8", "pool11" };
			rack(balls, pool, new[] { 1, 2, 3, 4, 5 }, new Vector2(0f, -h * 0.5f));
			addBalls(table.transform, "balls_pool", balls);

			balls = new List<(string, Vector2)> { ("cue", new Vector2(0f, h * 0.5f)) };
			string[] nine = { "pool1", "pool2", "pool3", "pool4", "pool9", "pool5", "pool6", "pool7", "pool8" };
			rack(balls, nine, new[] { 1, 2, 3, 2, 1 }, new Vector2(0f, -h * 0.5f));
			addBalls(table.transform, "balls_nineBall", balls);

			float baulk = h - _length * 0.2f;
			float dee = _width * 0.16f;
			balls = new List<(string, Vector2)>
			{
				("cue", new Vector2(dee * 0.5f, baulk + dee * 0.5f)),
				("yellow", new Vector2(dee, baulk)), ("brown", new Vector2(0f, baulk)), ("green", new Vector2(-dee, baulk)),
				("blue", Vector2.zero), ("pink", new Vector2(0f, -h * 0.5f)), ("black", new Vector2(0f, -h + _length * 0.09f)),
			};
			var reds = new string[15];
			for (int i = 0; i < 15; i++) reds[i] = "red";
			rack(balls, reds, new[] { 1, 2, 3, 4, 5 }, new Vector2(0f, -h * 0.5f - ballRadius * 2.1f));
			addBalls(table.transform, "balls_snooker", balls);

			var collision = Ui.obj("collision", table.transform).transform;
			// the cushions run clockwise, so that each one's normal points onto the table
			var cushions = new[]
			{
				new[] { new Vector2(-w + cornerGap, h), new Vector2(w - cornerGap, h) },
				new[] { new Vector2(w, h - cornerGap), new Vector2(w, sideGap) },
				new[] { new Vector2(w, -sideGap), new Vector2(w, -h + cornerGap) },
				new[] { new Vector2(w - cornerGap, -h), new Vector2(-w + cornerGap, -h) },
				new[] { new Vector2(-w, -h + cornerGap), new Vector2(-w, -sideGap) },
				new[] { new Vector2(-w, sideGap), new Vector2(-w, h - cornerGap) },
			};
			var jaws = new List<Vector2[]>();
			foreach (var c in cushions)
			{
				jaws.Add(square(c[0], jawRadius));
				jaws.Add(square(c[1], jawRadius));
			}
			addMesh(collision, "straight", cushions);
			addMesh(collision, "corners", jaws.ToArray());
			// each pocket reaches a ball touching the jaws beside it, so that no ball passes between
			var pockets = new List<Vector2[]>();
			foreach (float x in new[] { -1f, 1f })
			{
				pockets.Add(square(new Vector2(x * (w + 0.035f), 0f), 0.075f));
				foreach (float y in new[] { -1f, 1f })
				{
					pockets.Add(square(new Vector2(x * (w + 0.015f), y * (h + 0.015f)), 0.085f));
				}
			}
			addMesh(collision, "pocketCenters", pockets.ToArray());
			addMesh(collision, "areaHead", new[] { loop(new Vector2(-w, h * 0.5f), new Vector2(-w, h), new Vector2(w, h), new Vector2(w, h * 0.5f)) });
			var semicircle = new List<Vector2>();
			for (int i = 0; i <= 12; i++)
			{
				float a = Mathf.PI * i / 12f;
				semicircle.Add(new Vector2(dee * Mathf.Cos(a), baulk + dee * Mathf.Sin(a)));
			}
			addMesh(collision, "areaDee", new[] { loop(semicircle.ToArray()) });

			Ui.model("render", table.transform, Ui.box(h), new Color(0f, 0.4f, 0.2f));
		}

		// rows of balls, the first row at _front and each next row further down the table
		static void rack(List<(string, Vector2)> _balls, string[] _names, int[] _rows, Vector2 _front)
		{
			float step = ballRadius * 2.1f;
			int n = 0;
			for (int row = 0; row < _rows.Length; row++)
			{
				for (int i = 0; i < _rows[row]; i++)
				{
					float x = (i - (_rows[row] - 1) * 0.5f) * step;
					_balls.Add((_names[n++], _front + new Vector2(x, -row * step * 0.866f)));
				}
			}
		}

		static void addBalls(Transform _table, string _name, List<(string name, Vector2 p)> _balls)
		{
			var group = Ui.obj(_name, _table).transform;
			var mesh = Ui.box(1f);
			foreach (var b in _balls)
			{
				var ball = Ui.model(b.name, group, mesh, new BDescBall(BDescBall.getBallType(b.name)).color);
				ball.transform.localPosition = new Vector3(b.p.x, b.p.y, ballRadius);
				ball.transform.localScale = new Vector3(ballRadius, ballRadius, ballRadius);
			}
		}

		static Vector2[] square(Vector2 _centre, float _half)
		{
			return loop(_centre + new Vector2(-_half, -_half), _centre + new Vector2(-_half, _half), _centre + new Vector2(_half, _half), _centre + new Vector2(_half, -_half));
		}

		// a closed line: the first point again at the end
		static Vector2[] loop(params Vector2[] _points)
		{
			var list = new List<Vector2>(_points);
			list.Add(_points[0]);
			return list.ToArray();
		}

		/// <summary>
		/// A mesh whose triangles stand on the lines: for each edge a-b a triangle with a and b below
		/// z = 0 and its third corner above, so that ImportTable finds the edge a-b.
		/// </summary>
		static void addMesh(Transform _parent, string _name, Vector2[][] _lines)
		{
			var vertices = new List<Vector3>();
			var triangles = new List<int>();
			foreach (var line in _lines)
			{
				for (int i = 0; i + 1 < line.Length; i++)
				{
					triangles.Add(vertices.Count);
					vertices.Add(new Vector3(line[i].x, line[i].y, -0.01f));
					triangles.Add(vertices.Count);
					vertices.Add(new Vector3(line[i + 1].x, line[i + 1].y, -0.01f));
					triangles.Add(vertices.Count);
					Vector2 m = (line[i] + line[i + 1]) * 0.5f;
					vertices.Add(new Vector3(m.x, m.y, 0.01f));
				}
			}
			var mesh = new Mesh { name = _name };
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles.ToArray();
			Ui.obj(_name, _parent).AddComponent<MeshFilter>().sharedMesh = mesh;
		}
	}
}
