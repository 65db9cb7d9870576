// Stand-in for Unity's Terrain and TerrainData: store the settings and heights that are set and give them back; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public float heightmapPixelError { get; set; } = 5f;
        public int heightmapMaximumLOD { get; set; }

        // Height at a world position relative to the terrain's own y (as Unity's SampleHeight): 0 for a flat terrain
        // or one without data, else the heightmap set on its TerrainData, bilinearly sampled.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null)
            {
                return 0f;
            }
            Vector3 size = terrainData.size;
            float u = size.x > 0f ? Mathf.Clamp01((worldPosition.x - transform.position.x) / size.x) : 0f;
            float v = size.z > 0f ? Mathf.Clamp01((worldPosition.z - transform.position.z) / size.z) : 0f;
            return terrainData.GetInterpolatedHeight(u, v);
        }

        internal bool Covers(Vector3 worldPosition)
        {
            if (terrainData == null)
            {
                return true;
            }
            Vector3 local = worldPosition - transform.position;
            return local.x >= 0f && local.z >= 0f && local.x <= terrainData.size.x && local.z <= terrainData.size.z;
        }
    }

    public sealed class TerrainData : Object
    {
        private const int AlphamapResolution = 512;
        private float[,] heights;

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int alphamapWidth { get { return AlphamapResolution; } }
        public int alphamapHeight { get { return AlphamapResolution; } }

        // heights[z, x] in 0..1 of size.y, as Unity takes them.
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int rows = Math.Max(yBase + heights.GetLength(0), this.heights == null ? 0 : this.heights.GetLength(0));
            int columns = Math.Max(xBase + heights.GetLength(1), this.heights == null ? 0 : this.heights.GetLength(1));
            float[,] result = new float[rows, columns];
            for (int z = 0; this.heights != null && z < this.heights.GetLength(0); z++)
            {
                for (int x = 0; x < this.heights.GetLength(1); x++)
                {
                    result[z, x] = this.heights[z, x];
                }
            }
            for (int z = 0; z < heights.GetLength(0); z++)
            {
                for (int x = 0; x < heights.GetLength(1); x++)
                {
                    result[yBase + z, xBase + x] = heights[z, x];
                }
            }
            this.heights = result;
        }

        public float GetInterpolatedHeight(float x, float y)
        {
            if (heights == null)
            {
                return 0f;
            }
            float fx = Mathf.Clamp01(x) * (heights.GetLength(1) - 1);
            float fz = Mathf.Clamp01(y) * (heights.GetLength(0) - 1);
            int x0 = (int)fx, z0 = (int)fz;
            int x1 = Math.Min(x0 + 1, heights.GetLength(1) - 1), z1 = Math.Min(z0 + 1, heights.GetLength(0) - 1);
            float near = Mathf.Lerp(heights[z0, x0], heights[z0, x1], fx - x0);
            float far = Mathf.Lerp(heights[z1, x0], heights[z1, x1], fx - x0);
            return Mathf.Lerp(near, far, fz - z0) * size.y;
        }

        // The stand-in's terrains have no texture layers (art is blank): the splat map has none.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            return new float[height, width, 0];
        }
    }
}
