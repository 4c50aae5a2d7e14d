namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Category codes that tool attributes name through this class.
    /// </summary>
    public static class AlgorithmType
    {
        public const string GeometricMeasurementCircle = "GeometricMeasurementCircle";

        public const string GeometricMeasurementWidth = "GeometricMeasurementWidth";
    }
}
