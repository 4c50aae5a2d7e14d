/*
 * Event data carrying a command sequence, its NG flag and the accompanying statistics object.
 */
using SysaLix.EVSCore.Project;
using System;

namespace SysaLix.EVSLib
{
    public class DetectRenderStatisticsUiEventArgs : EventArgs
    {
        public long Sequence { get; set; }
        public bool IsNG { get; set; }
        public Statistics StatisticsInfo { get; set; }
    }
}
