// Stands in for SharpDX.DirectWrite.FactoryType (SharpDX).
namespace SharpDX.DirectWrite
{
    public enum FactoryType
    {
        Shared = 0,
        Isolated = 1,
    }
}
