/*
 * Converts the child objects under a table object into BImportTable descriptions of ball layout,
 * collision outlines, pockets and exit splines. getImportData makes one description for each child
 * whose name starts with "balls", using the name's suffix to pick the rule set. addBalls then
 * reads that child's balls, and addData loads the exit splines and walks the "collision" child.
 * addCollision routes each collision child by its name prefix to a shape or circle builder. Those
 * builders use getShape, which turns a mesh into flat 2D outline lines.
 */
using System.Collections.Generic;
using UnityEngine;

using BallGame;
using DalviLin;

public class ImportTable : MonoBehaviour
{
    public string resourceName = "table";

	/// <summary>
	/// Each matching child produces its own description, for example "balls_pool" and
	/// "balls_snooker" give two tables. Both re-read the same collision children and spline
	/// resource. Children not starting with "balls" are ignored, and an unrecognised suffix is
	/// logged and that child skipped.
	/// </summary>
	public List<BImportTable> getImportData()
	{
		List<BImportTable> tableList = new List<BImportTable>();
		foreach (Transform tTop in gameObject.transform)
		{
			if (tTop.name.StartsWith("balls"))
            {
                BImportTable tableOutline = new BImportTable();
                if (tTop.name.EndsWith("snooker"))
                    tableOutline.rules = (int)BTableRules.SNOOKER;
                else if(tTop.name.EndsWith("pool"))
                    tableOutline.rules = (int)BTableRules.POOL;
                else if (tTop.name.EndsWith("nineBall"))
                    tableOutline.rules = (int)BTableRules.NINE_BALL;
                else
                {
                    Util.logger("ERROR: Uknown rules type for table");
                    continue;
                }
                addBalls( tableOutline, tTop);
				addData( tableOutline);
                tableList.Add(tableOutline);
			}
		}
		return tableList;
	}
    private void addData( BImportTable tableOutline)
    {
        // pocketEntrance used to come from a mesh, but that was so finicky,
        // so it now comes from a text file.  The diameters are still set up in the table objects.
        tableOutline.exitSplines = BezPathGroup.loadResource("tables/" + resourceName);
        // If loading finds nothing, the outline keeps a null spline group and rejig is not called.
        if(tableOutline.exitSplines!=null)
        {
             tableOutline.exitSplines.rejig();
        }
        // Both names come from the GameObject, not from resourceName.
        tableOutline.name = this.name;
		tableOutline.meshName = this.name;
		foreach (Transform tTop in gameObject.transform)
		{
			if(tTop.name =="collision")
				addCollision( tableOutline, tTop);
		}
    }
	/// <summary>
	/// Only the first matching prefix is used, and children matching none are ignored.
	/// </summary>
	private void addCollision( BImportTable tableOutline, Transform _t)
	{
		foreach (Transform tTop in _t)
		{
			if(tTop.name.StartsWith("corner"))
				addCushionCorners( tableOutline, tTop);
			else if(tTop.name.StartsWith("pocketCenter"))
				addPockets( tableOutline, tTop);
			else if(tTop.name.StartsWith("straight"))
				addStraight( tableOutline, tTop);
			else if(tTop.name.StartsWith("area"))
				addPlayArea( tableOutline, tTop);
		}
    }
	private void addPlayArea( BImportTable tableOutline, Transform _t)
	{
		BShape shape = getShape( _t);
		tableOutline.areaList.Add( shape);
	}
	/// <summary>
	/// getCircles may return several circles for one child, one per outline found in its mesh.
	/// </summary>
	private void addCushionCorners( BImportTable tableOutline, Transform _t)
	{
		List<BImportCircle> circleList = getCircles( _t);
		foreach(BImportCircle circle in circleList)
		{
			tableOutline.cornerList.Add(circle);
		}
	}
	private void addPockets( BImportTable tableOutline, Transform _t)
	{
		List<BImportCircle> circleList = getCircles( _t);
		foreach(BImportCircle circle in circleList)
		{
			tableOutline.pocketList.Add( circle);
		}
	}
	private BShape getShape( Transform _t)
	{
		GameObject go = _t.gameObject;
		MeshFilter filter = go.GetComponent<MeshFilter>();
		if(filter==null)
			return null;
		Mesh mesh = filter.sharedMesh;
		if(mesh==null)
			return null;
		BShape shape = new BShape();
		shape.name = go.name;
		// Every three entries of triangles index one triangle, so a triangle's corners are entries
		// 3i, 3i+1 and 3i+2.
		int[] triangleIndices = mesh.triangles;
		Vector3[] vertices = mesh.vertices;
		int nTriangles = triangleIndices.Length/3;
		XTransform t = new XTransform();
		// localToWorld places each vertex using the GameObject's own transform, so outlines come
		// out in table space.
		t.copyFrom( go.transform);
		List<BImportEdge> edgeList = new List<BImportEdge>();
		for(int iTriangle=0;iTriangle<nTriangles; iTriangle++)
		{
			Vector3[] p= new Vector3[]{ t.localToWorld(vertices[triangleIndices[iTriangle*3]]),
				 t.localToWorld(vertices[triangleIndices[iTriangle*3+1]]),
				 t.localToWorld(vertices[triangleIndices[iTriangle*3+2]])};
			// A triangle is kept only if a corner lies above z=0. From it, only edges with both
			// ends below z=0 are taken. For corners at z = 1, -1, -1, just the edge joining the
			// two lower corners is kept.
			bool anyAbove = false;
			for(int ipp=0; ipp<3; ipp++)
			{
				if( p[ipp].z>0)
					anyAbove = true;
			}
			if( !anyAbove)
				continue;
			for(int ip=0; ip<3; ip++)
			{
				Vector3 p0 = p[ip];
				Vector3 p1 = p[(ip+1)%3];
				if(p0.z<0 && p1.z<0)
				{
					BImportEdge edge = new BImportEdge();
					edge.e0 = get2D(p0);
					edge.e1 = get2D(p1);
					edgeList.Add( edge);
				}
			}
		}
		// Joins the edges into lines. Every edge before iEdge0 is already marked done, so each
		// pass looks only further on. An edge starting at the line's end is appended, and one
		// ending at its start is prepended. Points must match exactly, since distance must be
		// zero. The do-while repeats full passes until nothing joins, so edges listed out of order
		// still link up.
		bool[] done = new bool[edgeList.Count];
		for(int iEdge0=0; iEdge0<edgeList.Count; iEdge0++)
		{
			if(done[iEdge0])
				continue;
			done[iEdge0] = true;
			BShapeLine shapeLine = new BShapeLine();
			shape.lineList.Add(shapeLine);
			shapeLine.points.Add( edgeList[iEdge0].e0);
			shapeLine.points.Add( edgeList[iEdge0].e1);
			bool edgeAdded = false;
			do{
				edgeAdded = false;
				for(int iEdge1=iEdge0+1; iEdge1<edgeList.Count; iEdge1++)
				{
					if(done[iEdge1])
						continue;
					BImportEdge edge = edgeList[iEdge1];
					Vector2 loopStart = shapeLine.points[0];
					Vector2 loopEnd = shapeLine.points[shapeLine.points.Count-1];
					if((edge.e0-loopEnd).magnitude==0)
					{
						done[iEdge1] = true;
						edgeAdded = true;
						// When the new edge returns to the first point, the line is marked closed
						// and the point is not repeated.
						if((edge.e1-loopStart).magnitude==0)
							shapeLine.loop = true;
						else
							shapeLine.points.Add( edge.e1);
					}
					else if((edge.e1-loopStart).magnitude==0)
					{
						done[iEdge1] = true;
						edgeAdded = true;
						if((edge.e0-loopEnd).magnitude==0)
							shapeLine.loop = true;
						else
							shapeLine.points.Insert(0,edge.e0);
					}
					// Stops this pass as soon as the line closes.
					if(shapeLine.loop)
						break;
				}
			}while(edgeAdded);
		}
		return shape;
	}
	private void addStraight( BImportTable tableOutline, Transform _t)
	{
		BShape shape = getShape( _t);
		tableOutline.shape = shape;
	}
	/// <summary>
	/// Each outline becomes a circle at the middle of its bounding range, with half the range's x
	/// size as radius. An outline from x=1 to x=3 gives radius 1.
	/// </summary>
	private List<BImportCircle> getCircles( Transform _t)
	{
		List<BImportCircle> list = new List<BImportCircle>();
		BShape shape = getShape( _t);
		foreach( BShapeLine shapeLine in shape.lineList)
		{
			XRange2 range = shapeLine.getRange();
			BImportCircle circle = new BImportCircle();
			list.Add(circle);
			circle.center = range.getMiddle();
			circle.radius = range.getSize().x*0.5f;
		}
		return list;
	}
	/// <summary>
	/// The table lies in the x-y plane, so z is dropped.
	/// </summary>
	private Vector2 get2D( Vector3 a)
	{
		return new Vector2(a.x,a.y);
	}
	/// <summary>
	/// Every child is taken as a ball and must have a MeshRenderer. ballRadius is overwritten for
	/// each ball, so the last child's bounds x extent is what remains.
	/// </summary>
	private void addBalls( BImportTable tableOutline, Transform _t)
	{
		foreach (Transform tTop in _t)
		{
			BImportBall ball = new BImportBall();
			ball.name = tTop.name;
			ball.p = get2D(tTop.position);
			tableOutline.ballList.Add(ball);
			GameObject go = tTop.gameObject;
			MeshRenderer renderer = go.GetComponent<MeshRenderer>();
			ball.color = renderer.material.color;
			ball.texture = null;
			tableOutline.ballRadius = renderer.bounds.extents.x;
		}
	}
}
