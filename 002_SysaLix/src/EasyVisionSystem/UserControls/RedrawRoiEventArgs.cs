/*
 * Carries the ROI id and whether redrawing started or stopped when the redraw menu toggles.
 */
using System;

namespace SysaLix.EasyVisionSystem.UserControls
{
    public class RedrawRoiEventArgs : EventArgs
    {
        public bool IsDrawing { get; set; }

        /// <summary>
        /// ROI工具ID
        /// </summary>
        public string RoiId { get; set; }
    }
}
