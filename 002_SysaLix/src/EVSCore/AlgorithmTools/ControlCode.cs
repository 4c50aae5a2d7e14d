namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Category codes that tool attributes name through this class.
    /// </summary>
    public static class ControlCode
    {
        public const string GeometricMeasurementDistance = "GeometricMeasurementDistance";
    }
}
