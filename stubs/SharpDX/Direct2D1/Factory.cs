// Stands in for SharpDX.Direct2D1.Factory (SharpDX): the source of geometries and stroke styles.
using System;

namespace SharpDX.Direct2D1
{
    public class Factory : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
