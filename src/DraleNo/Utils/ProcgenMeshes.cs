/*
 * Builds a flat, upward-facing grid mesh in code, with one vertex per corner laid out row by row
 * along Z and two triangles per cell, and switches to 32-bit indices when 16 bits cannot address
 * every vertex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraleNo.Utils
{
    public static class ProcgenMeshes
    {
        // A flat grid of resolutionX by resolutionY quads on the XZ plane, centred on the origin, facing up
        public static Mesh CreatePlane(int resolutionX, int resolutionY, float sizeX, float sizeY)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var colors = new List<Color>();
            var triangles = new List<int>();

            for (int y = 0; y <= resolutionY; y++)
            {
                for (int x = 0; x <= resolutionX; x++)
                {
                    // x / resolutionX runs from 0 to 1, and subtracting 0.5 centres it, so
                    // resolutionX 2 with sizeX 4 gives x positions -2, 0 and 2.
                    vertices.Add(new Vector3(((float)x / resolutionX - 0.5f) * sizeX, 0, ((float)y / resolutionY - 0.5f) * sizeY));
                    normals.Add(Vector3.up);
                    colors.Add(new Color(0, 0, 0, 1));
                }
            }

            for (int y = 0; y < resolutionY; y++)
            {
                for (int x = 0; x < resolutionX; x++)
                {
                    int i = y * (resolutionX + 1) + x;
                    // Each row holds resolutionX + 1 vertices, so i + resolutionX + 1 is the
                    // corner directly above i; both triangles wind clockwise seen from above,
                    // which is Unity's front face.
                    triangles.AddRange(new[] { i, i + resolutionX + 1, i + 1, i + 1, i + resolutionX + 1, i + resolutionX + 2 });
                }
            }

            var mesh = new Mesh();
            mesh.name = "Procgen Plane";
            if (vertices.Count > 65535)
                mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetColors(colors);
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
