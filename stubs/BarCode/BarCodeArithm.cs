// Stands in for BarCodeCaller.BarCodeArithm, the native 1-D/2-D barcode reader: the decoding is
// handed on to ZXing.Net. The image is scaled by scale first; each code found is one
// <Result><Text>…</Text><Position>x,y;x,y;…</Position></Result> of <Data>, its points in the
// scaled image.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ZXing;

namespace BarCodeCaller
{
    public static class BarCodeArithm
    {
        /// <summary>
        /// Reads the codes of the formats named in formats (ZXing format names, comma-separated);
        /// all of them with multi, else the first. False when none is found.
        /// </summary>
        public static bool scan(Bitmap img, bool multi, bool tryHarder, string formats, out string xml, float scale)
        {
            var names = (formats ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return Decode(img, multi, tryHarder, names.Select(x => (BarcodeFormat)Enum.Parse(typeof(BarcodeFormat), x.Trim())).ToArray(), out xml, scale);
        }

        /// <summary>
        /// Reads Data Matrix codes marked on parts. ZXing's decode ends on its own, so no time
        /// limit is needed.
        /// </summary>
        public static bool scanDPM(Bitmap img, bool multi, bool fastMode, int timeout, out string xml, float scale)
        {
            return Decode(img, multi, !fastMode, new[] { BarcodeFormat.DATA_MATRIX }, out xml, scale);
        }

        private static bool Decode(Bitmap img, bool multi, bool tryHarder, BarcodeFormat[] formats, out string xml, float scale)
        {
            var reader = new BarcodeReader();
            reader.Options.TryHarder = tryHarder;
            reader.Options.PossibleFormats = formats;
            Result[] results;
            using (var scaled = new Bitmap(img, (int)Math.Round(img.Width * scale), (int)Math.Round(img.Height * scale)))
            {
                results = multi ? reader.DecodeMultiple(scaled) : new[] { reader.Decode(scaled) };
            }
            results = (results ?? new Result[0]).Where(x => x != null).ToArray();
            xml = new XElement("Data", results.Select(x => new XElement("Result",
                new XElement("Text", x.Text),
                new XElement("Position", string.Join(";", x.ResultPoints.Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y))))))).ToString();
            return results.Length > 0;
        }
    }
}
