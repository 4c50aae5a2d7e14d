using SysaLix.EVSCore.Notification;

namespace SysaLix.EVSLib.Notification
{
    /// <summary>
    /// 产品切换事件通知数据
    /// </summary>
    public class ProjectChangedEventNotificationData : INotificationData
    {
        /// <summary>
        /// 获取切换的目标产品名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 获取产品切换相关IO口编号
        /// </summary>
        public int IoPort { get; set; }


        /// <summary>
        /// 是否自动运行生产流程
        /// </summary>
        public bool AutoStart { get; set; }

        /// <summary>
        /// A null ProjectName prints as nothing, because interpolation formats null as an empty
        /// string.
        /// </summary>
        public override string ToString()
            => $"IO：{IoPort},ProjectName:{ProjectName}";
    }
}
