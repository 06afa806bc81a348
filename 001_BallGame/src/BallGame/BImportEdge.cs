/*
 * Plain data holders for importing a table: balls, circles for corners and pockets, polylines
 * grouped into named shapes, edges, areas and the table that gathers them, plus helpers for a
 * bounding range and looking up an area by name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BallGame
{
	public class BImportBall
	{
		public string name;
		public string texture;
		public Color color;
		public Vector2 p;

		public BImportBall()
		{
		}
	}

	public class BImportCircle
	{
		public Vector2 center;
		public float radius;

		public BImportCircle()
		{
		}

		public override string ToString()
		{
			return "center("+center+") radius("+radius+")";
		}
	}

	public class BShape
	{
		public string name = string.Empty;
		public List<BShapeLine> lineList = new List<BShapeLine>();
		public BShape()
		{
		}

		/// <summary>
		/// Range covering every point of every line in the shape.
		/// </summary>
		public DalviLin.XRange2 getRange()
		{
			DalviLin.XRange2 fRange = new DalviLin.XRange2();
			foreach(BShapeLine line in lineList)
			{
				foreach(Vector2 p in line.points)
				{
					fRange.update(p);
				}
			}
			return fRange;
		}
	}

	public class BShapeLine
	{
		/// <summary>
		/// Marks a closed polyline whose last point joins the first.
		/// </summary>
		public bool loop = false;
		public List<Vector2> points = new List<Vector2>();
		public BShapeLine()
		{
		}

		public DalviLin.XRange2 getRange()
		{
			DalviLin.XRange2 fRange = new DalviLin.XRange2();
			foreach(Vector2 p in points)
			{
				fRange.update(p);
			}
			return fRange;
		}
	}

	public class BImportEdge
	{
		public Vector2 e0;
		public Vector2 e1;
		public BImportEdge()
		{
		}
	}

	public class BArea
	{
		public string name;
		public List<Vector2> pts = new List<Vector2>();

		public BArea()
		{
		}
	}

	public class BImportTable
	{
		public string name;
		public string meshName;
		public int rules;

		public BShape shape;
		public List<BImportCircle> cornerList = new List<BImportCircle>();
		public List<BImportCircle> pocketList = new List<BImportCircle>();
		public List<BImportBall> ballList = new List<BImportBall>();
		public List<BShape> areaList = new List<BShape>();

		public DalviLin.BezPathGroup exitSplines = new DalviLin.BezPathGroup();

		/// <summary>
		/// Default radius used unless the import sets another.
		/// </summary>
		public float ballRadius = 0.0375f;

		public BImportTable()
		{
		}

		/// <summary>
		/// Returns the first area whose name matches; when none does, it logs an error and returns
		/// null.
		/// </summary>
		public BShape findArea(string _name)
		{
			foreach(BShape area in areaList)
			{
				if(area.name == _name)
				{
					return area;
				}
			}
			Util.logger("ERROR: Failed to find area ("+_name+")");
			return null;
		}

	}
}
