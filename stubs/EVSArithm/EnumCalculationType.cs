// Stand-in for the native library behind EVSArithmCaller: how getApproximateValue sums up the
// heights of a region (calcType), and which of its results the 3-D tools use.
namespace EVSArithmCaller
{
    public enum EnumCalculationType
    {
        Avg,
        Mid,
        Max,
        Min,
    }
}
