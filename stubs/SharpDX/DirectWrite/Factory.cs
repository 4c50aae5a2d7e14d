// Stands in for SharpDX.DirectWrite.Factory (SharpDX): the source of text formats and layouts.
using System;

namespace SharpDX.DirectWrite
{
    public class Factory : IDisposable
    {
        public Factory(FactoryType factoryType)
        {
        }

        public void Dispose()
        {
        }
    }
}
