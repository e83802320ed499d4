// Stand-in for Unity's Rect: an axis-aligned 2D rectangle given by its corner position and size.

namespace UnityEngine
{
    /// <summary>A 2D rectangle, as Unity's Rect (x, y is the minimum corner).</summary>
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

        /// <summary>Left edge; setting it keeps the right edge.</summary>
        public float xMin
        {
            get => x;
            set { float old = xMax; x = value; width = old - x; }
        }

        /// <summary>Bottom edge; setting it keeps the top edge.</summary>
        public float yMin
        {
            get => y;
            set { float old = yMax; y = value; height = old - y; }
        }

        /// <summary>Right edge; setting it keeps the left edge.</summary>
        public float xMax
        {
            get => x + width;
            set => width = value - x;
        }

        /// <summary>Top edge; setting it keeps the bottom edge.</summary>
        public float yMax
        {
            get => y + height;
            set => height = value - y;
        }

        /// <summary>The middle point; setting it moves the rectangle.</summary>
        public Vector2 center
        {
            get => new Vector2(x + width / 2f, y + height / 2f);
            set { x = value.x - width / 2f; y = value.y - height / 2f; }
        }

        /// <summary>Width and height.</summary>
        public Vector2 size
        {
            get => new Vector2(width, height);
            set { width = value.x; height = value.y; }
        }

        /// <summary>The minimum corner (x, y).</summary>
        public Vector2 position
        {
            get => new Vector2(x, y);
            set { x = value.x; y = value.y; }
        }

        /// <summary>True when the point lies inside: min edges included, max edges excluded.</summary>
        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
    }
}
