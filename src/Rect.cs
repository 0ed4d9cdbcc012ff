/*
 * Cell-grid rectangle: origin x and y, and its size in cells.
 */
namespace CGE
{
    public struct Rect
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }
}
