// Stand-in for the Unity engine (UnityEngine): Rect, only the members the project calls.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Stores position and size only; Unity's Rect adds xMax, center and Contains.
    /// </summary>
    public struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Rect(float left, float top, float width, float height)
        {
            x = left;
            y = top;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
