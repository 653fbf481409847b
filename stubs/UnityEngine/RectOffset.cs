// Stand-in for UnityEngine.RectOffset: left, right, top and bottom margins (IMGUI).

namespace UnityEngine
{
    public class RectOffset
    {
        /// <summary>
        /// Plain fields here, unlike Unity, where left, right, top and bottom are properties.
        /// </summary>
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal
        {
            get { return left + right; }
        }

        public int vertical
        {
            get { return top + bottom; }
        }

        internal RectOffset Clone()
        {
            return new RectOffset(left, right, top, bottom);
        }
    }
}
