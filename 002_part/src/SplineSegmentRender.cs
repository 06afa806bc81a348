/*
 * Builds a ribbon mesh along one cubic Bezier curve. init creates the mesh and renderer, and must
 * run first. Each setControlPoints call then rebuilds every vertex and triangle from four points,
 * using the width last set.
 */
using UnityEngine;

/// <summary>
/// Draws a cubic Bezier curve as a flat strip of stepCount quads.
/// </summary>
public class SplineSegmentRender : MonoBehaviour {
    public class InitData {
        public int stepCount;
        public Material material;
        public Color color;
    }

    InitData data;
    float width = 0.1f;
    Mesh mesh;

    public void init(InitData _data) {
        data = _data;
        mesh = new Mesh();
        gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = data.material;
        // Reading material gives this renderer its own copy, so setting the colour leaves the
        // shared material unchanged.
        meshRenderer.material.color = data.color;
    }

    public void setWidth(float _width) {
        width = _width;
    }

    public void setControlPoints(Vector3[] _points) {
        // There are stepCount + 1 samples, with t running from 0 to 1; stepCount 4 gives t = 0,
        // 0.25, 0.5, 0.75, 1 and ten vertices.
        int n = data.stepCount + 1;
        Vector3[] vertices = new Vector3[n * 2];
        for (int i = 0; i < n; i++) {
            float t = (float)i / data.stepCount;
            float r = 1f - t;
            Vector3 p = _points[0] * (r * r * r) + _points[1] * (3f * r * r * t) + _points[2] * (3f * r * t * t) + _points[3] * (t * t * t);
            Vector3 d = (_points[1] - _points[0]) * (3f * r * r) + (_points[2] - _points[1]) * (6f * r * t) + (_points[3] - _points[2]) * (3f * t * t);
            // This is perpendicular to the tangent in the XY plane, so the strip lies flat in XY
            // whatever the z of the points.
            Vector3 side = new Vector3(-d.y, d.x, 0f);
            side.Normalize();
            vertices[i * 2] = p - side * (width * 0.5f);
            vertices[i * 2 + 1] = p + side * (width * 0.5f);
        }
        int[] triangles = new int[data.stepCount * 6];
        for (int i = 0; i < data.stepCount; i++) {
            int v = i * 2;
            triangles[i * 6] = v;
            triangles[i * 6 + 1] = v + 1;
            triangles[i * 6 + 2] = v + 2;
            triangles[i * 6 + 3] = v + 2;
            triangles[i * 6 + 4] = v + 1;
            triangles[i * 6 + 5] = v + 3;
        }
        // Vertices are set first, because triangles may only index vertices the mesh already has.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
    }
}
