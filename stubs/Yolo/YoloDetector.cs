// Stand-in for the detector of the SysaLix.AI.Yolo engine. The engine needs a trained model, which
// cannot be had here, so this detector runs none: it reports a box for each connected region of
// the image that stands out from the image's mean gray by at least Contrast, with a confidence
// taken from that region's contrast. What it reports comes from its input alone.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;
using SysaLix.AI.Yolo.Data;

namespace SysaLix.AI.Yolo
{
    public class YoloDetector
    {
        /// <summary>Least difference from the mean gray for a pixel to belong to a region.</summary>
        public const int Contrast = 40;

        /// <summary>Width of the model input; boxes are given in these pixels.</summary>
        public int ImageWidth { get; } = 640;

        /// <summary>
        /// One box per 8-connected region of pixels differing from the mean gray by at least
        /// Contrast, scaled to ImageWidth. Confidence = c / (c + Contrast) for the region's mean
        /// difference c, so 0.5 at the limit; the class is "dark" or "bright".
        /// </summary>
        public IEnumerable<BoundingBox> DetectByMat(Bitmap image)
        {
            var g = Gray8.ReadGray(image);
            double mean = 0;
            foreach (byte v in g.Data)
                mean += v;
            mean /= g.Data.Length;
            var mask = new Gray8(g.Width, g.Height);
            for (int i = 0; i < g.Data.Length; i++)
                mask.Data[i] = Math.Abs(g.Data[i] - mean) >= Contrast ? (byte)255 : (byte)0;
            int[] labels = Components.Label(mask, true, out List<int> sizes);
            int n = sizes.Count;
            var left = new int[n];
            var top = new int[n];
            var right = new int[n];
            var bottom = new int[n];
            var sum = new double[n];
            for (int i = 1; i < n; i++)
            {
                left[i] = top[i] = int.MaxValue;
                right[i] = bottom[i] = -1;
            }
            for (int i = 0; i < labels.Length; i++)
            {
                int l = labels[i], x = i % g.Width, y = i / g.Width;
                if (l == 0)
                    continue;
                left[l] = Math.Min(left[l], x);
                top[l] = Math.Min(top[l], y);
                right[l] = Math.Max(right[l], x);
                bottom[l] = Math.Max(bottom[l], y);
                sum[l] += g.Data[i] - mean;
            }
            float scale = (float)ImageWidth / g.Width;
            var boxes = new List<BoundingBox>();
            for (int l = 1; l < n; l++)
            {
                double c = sum[l] / sizes[l];
                boxes.Add(new BoundingBox
                {
                    Bounds = Rectangle.Round(new RectangleF(left[l] * scale, top[l] * scale,
                        (right[l] - left[l] + 1) * scale, (bottom[l] - top[l] + 1) * scale)),
                    Confidence = (float)(Math.Abs(c) / (Math.Abs(c) + Contrast)),
                    Class = new ObjectClass { Name = c < 0 ? "dark" : "bright" },
                });
            }
            return boxes;
        }
    }
}
