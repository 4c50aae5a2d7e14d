// Stands in for SharpDX.DirectWrite.FactoryType (SharpDX).
namespace SharpDX.DirectWrite
{
    public enum FactoryType
    {
        Isolated = 1,
    }
}
