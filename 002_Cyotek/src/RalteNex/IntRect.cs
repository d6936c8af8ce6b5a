/*
 * A rectangle in whole pixels: x and y of its corner, width and height.
 */
namespace RalteNex
{
    public struct IntRect
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public IntRect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
