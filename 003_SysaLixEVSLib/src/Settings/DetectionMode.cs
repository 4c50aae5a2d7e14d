namespace SysaLix.EVSLib.Settings
{
    /// <summary>
    /// Values are set explicitly; keep them fixed so stored settings still map to the same mode.
    /// </summary>
    public enum DetectionMode
    {
        /// <summary>
        /// 手动
        /// </summary>
        Manual = 0,

        /// <summary>
        /// 自动
        /// </summary>
        Automatic = 1,

        /// <summary>
        /// 转盘
        /// </summary>
        Turntable = 2
    }
}
