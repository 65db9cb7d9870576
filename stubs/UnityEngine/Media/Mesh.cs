// Stand-in for Unity's Mesh: stores its vertex data, computes bounds and normals from it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] verticesValue = new Vector3[0];
        private Vector3[] normalsValue = new Vector3[0];
        private Color[] colorsValue = new Color[0];
        private int[] trianglesValue = new int[0];

        public Bounds bounds { get; private set; }

        public Rendering.IndexFormat indexFormat { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])verticesValue.Clone(); }
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(verticesValue);
        }

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(normalsValue);
        }

        public void GetColors(List<Color> colors)
        {
            colors.Clear();
            colors.AddRange(colorsValue);
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            verticesValue = inVertices.ToArray();
        }

        public void SetNormals(List<Vector3> inNormals)
        {
            normalsValue = inNormals.ToArray();
        }

        public void SetColors(List<Color> inColors)
        {
            colorsValue = inColors.ToArray();
        }

        // The stand-in keeps one submesh; as in Unity, setting triangles recalculates the bounds.
        public void SetTriangles(List<int> triangles, int submesh)
        {
            // The indices are not checked against the vertex count here, unlike Unity, which
            // rejects triangles that point at vertices that don't exist. Here an index that is out
            // of range only fails later, when RecalculateNormals reads it.
            trianglesValue = triangles.ToArray();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            Bounds result = new Bounds(verticesValue.Length > 0 ? verticesValue[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 vertex in verticesValue)
            {
                result.Encapsulate(vertex);
            }
            bounds = result;
        }

        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[verticesValue.Length];
            for (int i = 0; i + 2 < trianglesValue.Length; i += 3)
            {
                int a = trianglesValue[i], b = trianglesValue[i + 1], c = trianglesValue[i + 2];
                Vector3 face = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
                result[a] += face;
                result[b] += face;
                result[c] += face;
            }
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }
            normalsValue = result;
        }

        /// <summary>
        /// This does nothing and stores no tangents. Unity recalculates the tangents from the
        /// mesh's normals and texture coordinates.
        /// </summary>
        public void RecalculateTangents()
        {
        }

        // A copy sharing the arrays: they are only ever replaced, never written in place.
        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                verticesValue = verticesValue,
                normalsValue = normalsValue,
                colorsValue = colorsValue,
                trianglesValue = trianglesValue,
                bounds = bounds
            };
        }
    }
}
