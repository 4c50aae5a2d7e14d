// Stands in for LBTQRCodeCaller.Caller, the native QR code reader: the decoding is handed on to
// ZXing.Net, trying hard and reading every QR code of the image.
using System.Drawing;
using System.Linq;
using ZXing;

namespace LBTQRCodeCaller
{
    public static class Caller
    {
        /// <summary>
        /// A QR code read: its text, and the centres of its finder patterns in image pixels, the
        /// top-left one first, then the one on the right, then the one at the bottom.
        /// </summary>
        public class Code
        {
            public string Content { get; set; }

            public PointF[] Verts { get; set; }
        }

        /// <summary>False when no QR code is found.</summary>
        public static bool scan(Bitmap img, out Code[] codes)
        {
            var reader = new BarcodeReader();
            reader.Options.TryHarder = true;
            reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
            Result[] results;
            using (var image = new Bitmap(img))
            {
                results = reader.DecodeMultiple(image) ?? new Result[0];
            }
            // ZXing gives the finder patterns bottom-left, top-left, top-right.
            codes = results.Select(x => new Code
            {
                Content = x.Text,
                Verts = new[] { 1, 2, 0 }.Select(i => new PointF(x.ResultPoints[i].X, x.ResultPoints[i].Y)).ToArray(),
            }).ToArray();
            return codes.Length > 0;
        }
    }
}
