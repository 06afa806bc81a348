/*
 * Builds a crowd along stadium seating rows. Awake splits the hidden rows mesh into groups of
 * triangles linked by shared vertex indices, one group per row, and takes each group's two
 * lowest-z vertices as the row's end points. reset then clears the spawned people and places
 * person clones evenly along every row, using a seeded random source. Each seat is skipped or kept
 * by the crowd density option, and each person shows a random tile of the people texture. Awake
 * must run before reset, because reset reads rowList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DalviLin;

public class CrowdController : MonoBehaviour {
    public GameObject rows;
    public GameObject personPrefab;
    public Material people;
    public int peopleAcross = 4;
    public int peopleDown = 2;

    /// <summary>
    /// One seating row: v0 and v1 are its end points in mesh space, and vertices holds the mesh
    /// vertex indices it contains.
    /// </summary>
    class Row {
        public Vector3 v0;
        public Vector3 v1;
        public List<int> vertices = new List<int>();
    }
    List<Row> rowList;

    void Awake() {
        Mesh mesh = rows.GetComponent<MeshFilter>().sharedMesh;
        rows.SetActive(false);
        rowList = new List<Row>();

        // making list of grouped vertices
        int[] triangles = mesh.triangles;
        int iTriangleMax = mesh.triangles.Length / 3;
        // Each triangle joins the first existing row that already holds any of its vertex indices,
        // and otherwise starts a new row. Links go by index, not position.
        for( int iTriangle=0; iTriangle<iTriangleMax; ++iTriangle ) {
            // find rows attached to this
            Row finalRow = null;
            for( int i=0; i<3; ++i ) {
                int iVertex = triangles[iTriangle*3+i];

                foreach( Row r in rowList ) {
                    foreach( int rowV in r.vertices ) {
                        if( rowV == iVertex ) {
                            finalRow = r;
                            break;
                        }
                    }
                    if( finalRow != null ) {
                        break;
                    }
                }
                if( finalRow != null ) {
                    break;
                }
            }

            // if we dont have a row, then make one
            if( finalRow == null ) {
                finalRow = new Row();
                rowList.Add( finalRow );
            }

            // check for duplicates
            for( int i=0; i<3; ++i ) {
                int iVertex = triangles[iTriangle*3+i];
                if( ! finalRow.vertices.Contains( iVertex ) ) {
                    finalRow.vertices.Add(iVertex);
                }
            }
        }


        // finished, and find top and bottom vertices
        XTransform xf = new XTransform();
        xf.copyFrom( rows.transform );
        List<Vector3> temp = new List<Vector3>();
        var sorter = new HeightSort();
        foreach( Row r in rowList ) {
            // sort and make v0 and v1
            temp.Clear();
            foreach( int i in r.vertices ) {
                temp.Add(mesh.vertices[i]);
            }
            // HeightSort orders by ascending z, so v0 and v1 are the row's two lowest vertices. A
            // row needs at least two distinct indices here.
            temp.Sort(sorter);
            r.v0 = temp[0];
            r.v1 = temp[1];
        }

    }

    /// <summary>
    /// Orders vectors by z, smallest first.
    /// </summary>
    class HeightSort : System.Collections.Generic.IComparer<Vector3> {
        public int Compare( Vector3 a, Vector3 b ) {
            float diff = a.z-b.z;
            if( diff > 0 ) return 1;
            if( diff < 0 ) return -1;
            return 0;
        }
    }

    public void reset( float height, int _seed ) {
        // The first child is destroyed each time. DestroyImmediate lowers childCount at once, so
        // the loop ends.
        while( gameObject.transform.childCount > 0 ) {
            GameObject go = gameObject.transform.GetChild(0).gameObject;
            GameObject.DestroyImmediate(go);
        }
        XDice dice = new XDice(_seed);

        Mesh mesh = personPrefab.GetComponent<MeshFilter>().sharedMesh;
        float personWidth = mesh.bounds.size.x;
        // Falls back to a width of 0.2 when the prefab mesh is nearly flat in x, which keeps the
        // division below finite.
        if( personWidth < 0.01f ) {
            Util.logger("ERROR!!!!!");
            personWidth = 0.2f;
        }

        XTransform xf = new XTransform();
        int index = 0;

        int density = Options.crowdDensityValues[Main.options.crowdDensity];

        foreach( Row r in rowList ) {
            var v0 = r.v0;
            var v1 = r.v1;

            // Both ends are set to v0's z plus height, so the row is flat.
            v0.z = v1.z = r.v0.z+height;

            Vector3 forward = (v1-v0);
            float totalLength = forward.magnitude;
            forward *= 1.0f / totalLength;
            // A horizontal vector at right angles to the row. It is flipped to lie on the same
            // side of the origin as v0.
            Vector3 up = new Vector3( forward.y, -forward.x, 0 );
            float dot = Vector3.Dot(v0,up);
            if( dot < 0.0f ) {
                up *= -1;
            }

            // eat two zones at ends so extra margin is at ends
            Vector3 eatZone = forward * (personWidth * 0.5f );
            v0 += eatZone;
            v1 -= eatZone;

            // The seat count comes from the unshortened length. Length 2.5 with width 0.5 gives 5
            // seats, which spread over the shortened 2.0 at fractions 0, 0.25 and so on up to 1,
            // 0.5 apart.
            float leftLength = totalLength / personWidth;

            int count = (int)leftLength;
            count = Mathf.Max(count,1);

            for( int i=0; i<count; ++i ) {
                // A seat is left empty when the roll from dice.range(1,100) is above density.
                if( dice.range(1,100) > density )
                    continue;

                // A single person sits in the middle of the row.
                float fraction = count > 1 ? (float)i / (count-1) : 0.5f;
                var go = GameObject.Instantiate(personPrefab);
                go.layer = LayerMask.NameToLayer("stadium");
                go.transform.parent = gameObject.transform;
                var mr = go.GetComponent<MeshRenderer>();
                // Reading mr.material gives the person its own material instance, so setting one
                // texture offset does not change the others.
                mr.material = people;

                int peopleIndexX = dice.range(0,peopleAcross-1);
                int peopleIndexY = dice.range(0,peopleDown-1);
                Vector2 mainTexOffset;
                mainTexOffset.x = (float)peopleIndexX / peopleAcross;
                // The offset picks one tile of the people sheet. With peopleAcross 4, column 2
                // gives x = 0.5.
                mainTexOffset.y = (float)peopleIndexY / peopleDown;
                mr.material.SetTextureOffset("_MainTex", mainTexOffset );

                go.name = "Person_"+index++;

                xf.p = v0 + fraction * (v1-v0);
                // The person's z axis is set to the row's outward vector and its y axis to world
                // forward.
                xf.z = up;
                xf.y = Vector3.forward*1.0f;
                xf.copyTo(go.transform);
            }
        }
    }
}
