// Stands in for SharpDX.Direct2D1.StrokeStyle (SharpDX): how a stroke is dashed.
using System;

namespace SharpDX.Direct2D1
{
    public class StrokeStyle : IDisposable
    {
        public StrokeStyle(Factory factory, StrokeStyleProperties properties)
        {
            DashStyle = properties.DashStyle;
        }

        public DashStyle DashStyle { get; }

        public void Dispose()
        {
        }
    }
}
