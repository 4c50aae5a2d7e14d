using System.Collections.Generic;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Preprocessor;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// 预处理预览通知内容: the enabled preprocessing steps to preview on the canvas
    /// </summary>
    public class PreprocessorPreviewNotification : INotificationData
    {
        public List<IPreprocessor> Preprocessors { get; set; }
    }
}
