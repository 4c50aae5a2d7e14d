namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Which flaws a border-flaw tool looks for; bit flags, ALL_MASK is both.</summary>
    public enum FlatBorderDetectType
    {
        BRIGHT_MASK = 1,
        DARK_MASK = 2,
        ALL_MASK = BRIGHT_MASK | DARK_MASK,
    }
}
