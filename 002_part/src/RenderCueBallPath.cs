/*
 * Draws a ribbon mesh along a 2D path with pathAccuracy cross-sections. Awake allocates vertices
 * and UVs and builds fixed triangle indices once. setPath moves each vertex pair onto the path at
 * pathWidth and sets UVs by distance travelled. Update scrolls the texture along the ribbon.
 * setPath needs at least pathAccuracy points, and pathAccuracy must be at least 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderCueBallPath : MonoBehaviour {

  public float groundOffset = 0.002f;
  public float pathWidth = 0.01f;
  public int pathAccuracy;
  public float tileMoveSpeed = 1.0f;
  public float tileScale = 10f;

  float tileOffset;
  int nSegment;
  Vector3[] meshVertices;
  Vector2[] meshUv;
  Material meshMaterial;

	void Update () {
    // The offset decreases without bound, so the texture keeps flowing along the path.
    tileOffset -= tileMoveSpeed * Time.deltaTime;
    meshMaterial.SetTextureOffset("_MainTex", new Vector2(0, tileOffset));
  }

  void Awake() {
    MeshFilter filter = GetComponent<MeshFilter>();
    Mesh mesh = filter.sharedMesh;
    MeshRenderer meshR = GetComponent<MeshRenderer>();
    meshMaterial = meshR.material;
    // Two vertices per sample, one for each edge of the ribbon.
    meshVertices = new Vector3[pathAccuracy * 2];
    meshUv = new Vector2[pathAccuracy * 2];
    nSegment = pathAccuracy - 1;
    // Two triangles per segment: pathAccuracy 10 gives 20 vertices, 9 segments and 54 indices.
    int[] indices = new int[nSegment * 2 * 3];
    int vCount = 0;

    for (int iSeg = 0; iSeg < pathAccuracy; iSeg++) {
      // A placeholder layout that setPath overwrites.
      meshVertices[vCount] = new Vector3(iSeg, 0, 1);
      meshVertices[vCount + 1] = new Vector3(iSeg, 0, -1);
      float t = (float) iSeg / (pathAccuracy -1);
      meshUv[vCount] = new Vector2(t, 0);
      meshUv[vCount + 1] = new Vector2(t, 1);
      vCount += 2;
    }

    vCount = 0;
    for (int iSeg = 0; iSeg < nSegment; iSeg++) {
      // Vertices i0 to i0+3 form the quad between samples iSeg and iSeg+1, split into the
      // triangles (i0, i0+1, i0+2) and (i0+2, i0+1, i0+3).
      int i0 = iSeg * 2;
      int i1 = i0;
      int i2 = i0 + 1;
      int i3 = i0 + 2;
      int i4 = i0 + 3;
        indices[vCount++] = i1;
        indices[vCount++] = i2;
        indices[vCount++] = i3;
        indices[vCount++] = i3;
        indices[vCount++] = i2;
        indices[vCount++] = i4;
    } 

    // Cleared first, so the new vertex array can be set without old triangles indexing missing
    // vertices.
    mesh.Clear();
    mesh.vertices = meshVertices;
    mesh.uv = meshUv;
    mesh.triangles = indices;
  }

  internal void setPath(List<Vector2> path) {
    MeshFilter filter = GetComponent<MeshFilter>();
    Mesh mesh = filter.sharedMesh;
    float halfWidth = pathWidth * 0.5f;
    float distanceTravelled = 0;
    for (int iSeg = 0; iSeg < pathAccuracy; iSeg++) {
      Vector2 center0 = path[iSeg];
      Vector2 dir;
      // The last sample has no next point, so it reuses the previous segment's direction.
      if (iSeg != pathAccuracy - 1) {
        Vector2 center1 = path[iSeg + 1];
        dir = center1 - center0;
      } else {
        Vector2 center2 = path[iSeg - 1];
        dir = center0 - center2;
      }
      float dirMag = dir.magnitude;
      dir *= (1.0f / dirMag);
      // Perpendicular to dir: (1,0) becomes (0,-1), so p0 lies at +halfWidth in y and p1 at
      // -halfWidth.
      Vector2 newDir = new Vector2(dir.y, -dir.x);

      Vector2 half = newDir * halfWidth;

      Vector2 p0 = center0 - half;
      Vector2 p1 = center0 + half;

      meshVertices[iSeg * 2] = new Vector3(p0.x, p0.y, groundOffset);
      meshVertices[iSeg * 2 + 1] = new Vector3(p1.x, p1.y, groundOffset);

      // v grows with distance times tileScale, so the texture repeats along the length rather than
      // stretching.
      meshUv[iSeg * 2] = new Vector2(0, distanceTravelled * tileScale);
      meshUv[iSeg * 2 + 1] = new Vector2(1, distanceTravelled * tileScale);
      distanceTravelled += dirMag;
    }
    mesh.vertices = meshVertices;
    mesh.uv = meshUv;
    // Large fixed bounds, because vertices change without bounds being recomputed; this keeps the
    // mesh from being culled.
    mesh.bounds = new Bounds(Vector3.zero, new Vector3(100,100,100));
  }
}
