namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>On which side of a border a border-flaw tool looks for flaws; bit flags, both may be set.</summary>
    public enum FlatBorderDetectPosition
    {
        Internal = 1,
        External = 2,
    }
}
