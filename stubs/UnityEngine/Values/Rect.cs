// Stand-in for Unity's Rect: a 2D rectangle by position and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        /// <summary>
        /// Read-only here, while Unity's Rect lets position and size be set.
        /// </summary>
        public Vector2 position { get { return new Vector2(x, y); } }
        public Vector2 size { get { return new Vector2(width, height); } }

        public override string ToString()
        {
            return "(x:" + Format.F(x) + ", y:" + Format.F(y) + ", width:" + Format.F(width) + ", height:" + Format.F(height) + ")";
        }
    }
}
