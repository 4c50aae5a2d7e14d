/*
 * Holds the line, point, color and font settings used to draw ROIs, and hands out one shared
 * instance sized to the width of the bitmap being drawn on. GetDrawRoiInfo changes and returns a
 * single static object, so every caller shares the same values. A later call with a different
 * image width changes what earlier callers hold. Setting FontSize rebuilds Font from the current
 * family and size.
 */
using SysaLix.EVSCore.Common;
using SysaLix.EVSLib.Settings;
using System;
using System.Drawing;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// ROI 显示所需的属性
    /// </summary>
    public class ROIUIInfo : IDisposable
    {
        /// <summary>
        /// Built once when the type is first used. It takes both colors from
        /// AppSetting.Instance.Color4OK, so it reads the application settings at that point.
        /// </summary>
        private static readonly ROIUIInfo roiuiInfo = new ROIUIInfo
        {
            LineColor = AppSetting.Instance.Color4OK,
            PointColor = AppSetting.Instance.Color4OK,
        };

        /// <summary>
        /// An invalid bitmap returns the shared object with the sizes from the previous call
        /// unchanged. For a 1920-pixel-wide image, 1920 is not below 800 or 1000 but is below 2600,
        /// giving line width 5, point radius 3 and font size 48.
        /// </summary>
        public static ROIUIInfo GetDrawRoiInfo(Bitmap drawBitmap)
        {
            if (!drawBitmap.IsValidImage())
            {
                return roiuiInfo;
            }

            var size = drawBitmap.Size;

            if (size.Width < 800)
            {
                roiuiInfo.LineWidth = 1;
                roiuiInfo.PointRadius = 2;
                roiuiInfo.FontSize = 20;
            }
            else if (size.Width < 1000)
            {
                roiuiInfo.LineWidth = 2;
                roiuiInfo.PointRadius = 2;
                roiuiInfo.FontSize = 36;
            }
            else if (size.Width < 2600)
            {
                roiuiInfo.LineWidth = 5;
                roiuiInfo.PointRadius = 3;
                roiuiInfo.FontSize = 48;
            }
            else
            {
                roiuiInfo.LineWidth = 8;
                roiuiInfo.PointRadius = 8;
                roiuiInfo.FontSize = 60;
            }
            return roiuiInfo;
        }

        public int LineWidth { get; set; } = 1;

        public Color LineColor { get; set; } = Color.FromArgb(255, 0, 255, 0);

        public int PointRadius { get; set; } = 1;

        public Color PointColor { get; set; } = Color.FromArgb(255, 0, 255, 0);

        public int PenWidth { get; set; } = 3;

        private FontFamily _fontFamily = new FontFamily("Arial");
        public FontFamily FontFamily
        {
            get => _fontFamily;
            set
            {
                _fontFamily = value;
                _font = new Font(_fontFamily, _fontSize);
            }
        }

        private float _fontSize = 40;
        public float FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                // The old font is kept until the new one exists and is disposed afterwards, so
                // Font always refers to a usable object.
                var oldFont = _font;
                _font = new Font(_fontFamily, _fontSize);
                oldFont?.Dispose();
            }
        }

        private Font _font = new Font("Arial", 40);
        public Font Font => _font;

        /// <summary>
        /// Releases the GDI+ font and font family objects this instance currently holds.
        /// </summary>
        public void Dispose()
        {
            _font?.Dispose();
            _fontFamily?.Dispose();
        }
    }
}
