namespace SysaLix.EVSLib.Project
{
    /// <summary>
    /// When a CCD's image process flow runs.
    /// </summary>
    public enum ExecutionType
    {
        /// <summary>
        /// 总是执行
        /// </summary>
        Always = 0,
        /// <summary>
        /// 不执行
        /// </summary>
        DoNotExecute = 1,
        /// <summary>
        /// 依赖其他CCD的结果执行
        /// </summary>
        Conditional = 2
    }
}
