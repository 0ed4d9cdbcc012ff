/*
 * Grid cell position; Engine draws cell x at console column 2x.
 */
namespace CGE
{
    public struct Point
    {
        public int x;
        public int y;
    }
}
