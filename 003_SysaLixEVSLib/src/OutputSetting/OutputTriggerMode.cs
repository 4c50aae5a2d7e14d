namespace SysaLix.EVSLib.OutputSetting
{
    /// <summary>
    /// The numeric values are set explicitly and should stay as they are if they are stored in
    /// saved settings.
    /// </summary>
    public enum OutputTriggerMode
    {
        /// <summary>
        /// 检测触发
        /// </summary>
        Detection = 0,
        /// <summary>
        /// 相机触发
        /// </summary>
        CCD = 1,
        /// <summary>
        /// 算法工具触发
        /// </summary>
        AlgorithmTool = 2
    }
}
