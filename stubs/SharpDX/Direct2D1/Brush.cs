// Stands in for SharpDX.Direct2D1.Brush (SharpDX): what strokes and fills are painted with.
using System;
using System.Drawing;

namespace SharpDX.Direct2D1
{
    public abstract class Brush : IDisposable
    {
        internal abstract Color GdiColor { get; }

        public virtual void Dispose()
        {
        }
    }
}
