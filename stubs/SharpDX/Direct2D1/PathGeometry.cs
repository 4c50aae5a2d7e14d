// Stands in for SharpDX.Direct2D1.PathGeometry (SharpDX): a geometry written through a sink.
namespace SharpDX.Direct2D1
{
    public class PathGeometry : Geometry
    {
        public PathGeometry(Factory factory) : base(factory)
        {
        }

        public GeometrySink Open()
        {
            return new GeometrySink(this);
        }
    }
}
