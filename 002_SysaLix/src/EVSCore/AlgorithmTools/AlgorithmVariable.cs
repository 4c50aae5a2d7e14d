namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A named value of the project that the Lua scripts of the tools can read.</summary>
    public class AlgorithmVariable
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
