namespace SysaLix.Geometry
{
    /// <summary>
    /// A 2D vector in image coordinates (x to the right, y downward).
    /// </summary>
    public struct Vector2D
    {
        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
