using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Code that generates a border mesh at runtime.
/// </summary>
public static class BorderBuilder
{
    /// <summary>
    /// Builds a border mesh from a list of vertex positions, essentially defining which vertices are connected
    /// by quadliteral with a specified width.
    /// </summary>
    public static Mesh BuildMesh(IList<Vector3> positions, float width)
    {
        // One quad per point, with the last one closing the loop back to the first point. For
        // example, 3 points give 12 vertices and 18 indices.
        int pointCount = positions.Count;
        int vertexCount = pointCount * 4;
        Vector3[] vertices = Memory.NewArray<Vector3>(vertexCount);
        Vector2[] uvs = Memory.NewArray<Vector2>(vertexCount);
        Vector3[] normals = Memory.NewArray<Vector3>(vertexCount);

        // Triangle indices
        int triangleIndexCount = pointCount * 2 * 3;
        int[] indices = Memory.NewArray<int>(triangleIndexCount);

        // Add triangle indices (two half quads for each border quad)
        for (int i = 0, v = 0; i < triangleIndexCount; i += 6, v += 4)
        {
            int a = v;
            int b = v + 1;
            int c = v + 2;
            int d = v + 3;
            indices[i + 0] = a;
            indices[i + 1] = b;
            indices[i + 2] = d;
            indices[i + 3] = b;
            indices[i + 4] = c;
            indices[i + 5] = d;
        }

        Vector3 up = Vector3.up;

        Vector3 lastPos = Vector3.zero;
        Vector3 lastSize = Vector3.zero;
        // Starts at -1 to prime lastPos, and ends at pointCount so the last quad joins the last
        // point to the first. Quads are written one step late, once the next point's direction is
        // known. The zero lastPos at -1 only affects an offset that is never written.
        for (int i = -1; i <= pointCount; ++i)
        {
            var pos = positions[MathfExt.Repeat(i, pointCount)];
            var nextPos = positions[MathfExt.Repeat(i + 1, pointCount)];

            var toLastDirSize = GetSize(pos, lastPos, up, width);
            var toNextDirSize = GetSize(nextPos, pos, up, width);
            // Averaging the perpendiculars of both adjoining segments lets neighbouring quads
            // share corners, but it narrows bends. At a right angle the offset is about 0.71 of
            // width. Each side is offset by width, so a straight band is 2 * width across.
            var mySize = Vector3.Lerp(toLastDirSize, toNextDirSize, 0.5f);

            if (i > 0)
            {
                int v = (i - 1) * 4;

                // vertices
                // we are always a bit delayed so that we can calculate the real direction we are pointing
                vertices[v + 0] = lastPos + lastSize;
                vertices[v + 1] = lastPos - lastSize;
                vertices[v + 2] = pos - mySize;
                vertices[v + 3] = pos + mySize;

                normals[v + 0] = up;
                normals[v + 1] = up;
                normals[v + 2] = up;
                normals[v + 3] = up;

                // U runs from 0 to 1 once around the loop. With 4 points the second quad spans
                // 0.25 to 0.5.
                float leftU = (i - 1f) / (float)pointCount;
                float rightU = (i) / (float)pointCount;
                uvs[v + 0].Set(leftU, 1); // bottom left
                uvs[v + 1].Set(leftU, 0); // top left
                uvs[v + 2].Set(rightU, 0); // top right
                uvs[v + 3].Set(rightU, 1); // bottom right
            }

            lastPos = pos;
            lastSize = mySize;
        }

        Mesh m = Memory.New<Mesh>();
        m.name = "Border";
        m.vertices = vertices;
        m.uv = uvs;
        m.normals = normals;
        m.triangles = indices; // Assigning the triangles last!
        m.RecalculateBounds();
        m.RecalculateTangents();

        return m;
    }

    private static Vector3 GetSize(Vector3 pos, Vector3 lastPos, Vector3 normal, float width)
    {
        var toLastDir = (pos - lastPos);

        // Crossing with the normal drops any height difference, so the offset stays horizontal for
        // Vector3.up. Two equal consecutive points normalize to zero and give no offset on that
        // side.
        var toLastDirSize = Vector3.Cross(toLastDir, -normal).normalized;

        Vector3 size = toLastDirSize * width;
        return size;
    }
}
