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
    }
}
