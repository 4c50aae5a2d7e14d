/*
 * Carries one image plus the drawing and format options for saving it. It owns the bitmap by
 * default: Dispose releases Image only while AutoDispose is true, so a caller that still needs the
 * bitmap afterwards must set AutoDispose to false first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.ScriptLua;

namespace SysaLix.EVSLib.Output
{
    public class ImageSaveParam : IDisposable
    {
        public string FileName { get; set; }
        public Bitmap Image { get; set; }
        public int ZoomFactor { get; set; }
        public ImageFormat SaveFormat { get; set; } = ImageFormat.Png;
        public int Quality { get; set; } = 50;
        public int PenWidth { get; set; } = 3;
        public bool AutoDispose { get; set; } = true;
        //AlgorithmTool
        public bool DisplayAlgorithmIds { get; set; } = true;
        public IReadOnlyList<IAlgorithmTool> AlgorithmTools { get; set; }
        public Point AlgorithmToolIdsStringLocation { get; set; } = new Point(50, 50);
        public  int FontSize { get; set; } = 32;

        /// <summary>
        /// Nullable, so the result can be left unset as well as true or false.
        /// </summary>
        public bool? IsNg { get; set; }

        public bool SaveResultImageOkAlgorithmRoi { get; set; } = true;
        public bool SaveResultImageNgAlgorithmRoi { get; set; } = true;
        public bool SaveResultImageOkAlgorithmResult { get; set; } = true;
        public bool SaveResultImageNgAlgorithmResult { get; set; } = true;

        public bool Is3DImage { get; set; } = false;

        public void Dispose()
        {
            if (AutoDispose)
            {
                Image?.Dispose();
            }
        }
    }
}
