namespace SysaLix.EVSLib
{
    /// <summary>
    /// 触发算法工具刷新UI界面
    /// </summary>
    public enum DetectRenderUiCommand
    {
        /// <summary>
        /// 仅刷新图像
        /// </summary>
        RefreshImage,
        /// <summary>
        /// 刷新结果
        /// </summary>
        RefreshResult,
        /// <summary>
        /// 刷新统计
        /// </summary>
        RefreshStatistics,
    }
}
