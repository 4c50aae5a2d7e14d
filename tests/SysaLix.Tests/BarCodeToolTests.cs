/*
 * Tests the plug-in's code-reading tools end to end. Code draws a symbol encoded by ZXing's writer
 * into a 200×200 gray image with its corner at (Left, Top). Run adds the tool with one rectangle
 * covering the whole image, sets any inputs, runs it and fails the test unless the run succeeds.
 * Output then reads an output property by its code. The tests check the decoded content, the group
 * count, the centre in image pixels (also in a region turned a quarter), the content length and
 * that an image with no code leaves the outputs null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using Xunit;
using ZXing;
using ZXing.Common;

namespace SysaLix.Tests
{
    /// <summary>
    /// The identification tools of the plug-in, created by the factory by their code and run on a
    /// 200×200 image with a code drawn at (50, 30) by ZXing's writer, their region the whole image.
    /// </summary>
    [Collection("Plugin")]
    public class BarCodeToolTests
    {
        /// <summary>
        /// The symbol's corner is offset from the image corner, so a position output that ignored
        /// the offset would fall outside the ranges checked below.
        /// </summary>
        private const int Left = 50;
        private const int Top = 30;

        /// <summary>The code of the given format and size, black on white, at (Left, Top).</summary>
        private static Bitmap Code(BarcodeFormat format, string text, int width, int height)
        {
            // Margin = 0 keeps the writer from adding a quiet zone; the white image around the
            // code gives the border instead.
            BitMatrix code = new BarcodeWriterGeneric { Format = format, Options = new EncodingOptions { Width = width, Height = height, Margin = 0 } }.Encode(text);
            // The bounds checks come before the indexer and short-circuit, so pixels off the
            // matrix are white and never index it.
            return PreprocessorTests.Gray((x, y) => x >= Left && y >= Top && x - Left < code.Width && y - Top < code.Height && code[x - Left, y - Top] ? 0 : 255, 200);
        }

        private static IAlgorithmTool Run(string code, Bitmap image, Dictionary<string, object> inputs = null)
        {
            // The region is centred at (100, 100) and is 200 wide and high, so it covers the
            // 200×200 image exactly.
            IAlgorithmTool tool = GraspToolTests.Add(code, image, new SetRectRoi { Location = new PointF(100, 100), Width = 200, Height = 200 });
            // With no inputs given, the loop runs over an empty dictionary and the tool keeps its
            // defaults.
            foreach (var input in inputs ?? new Dictionary<string, object>())
            {
                tool.InputProperties[input.Key].Value = input.Value;
            }

            var result = tool.Run();

            // A failed run reports the tool's own message as the assertion text.
            Assert.True(result.Success, result.Message);
            return tool;
        }

        /// <summary>
        /// The value is returned as an object, so Assert.Equal compares it with the boxed expected
        /// value, and the output's type must match: 8 only equals an int.
        /// </summary>
        private static object Output(IAlgorithmTool tool, string code) => tool.OutputProperties[code].Value;

        [Fact]
        public void BarCodeAndGenericBarCodeReadCode128AndEan13()
        {
            var code128 = Code(BarcodeFormat.CODE_128, "EVS-128", 120, 60);
            var ean13 = Code(BarcodeFormat.EAN_13, "5901234123457", 120, 60);

            Assert.Equal("EVS-128", Output(Run("BarCode", code128), "ContentValue"));
            Assert.Equal("5901234123457", Output(Run("BarCode", ean13), "ContentValue"));
            // 一维码 and 商品码: the retail list holds EAN-13 but not Code 128.
            Assert.Equal("EVS-128", Output(Run("GenericBarCode", code128), "ContentValue"));
            // Format 2 still reads the EAN-13 symbol.
            Assert.Equal("5901234123457", Output(Run("GenericBarCode", ean13, new Dictionary<string, object> { ["Format"] = 2 }), "ContentValue"));
            // Under Format 2 the Code 128 symbol gives no content, yet the run still succeeds, so
            // a code outside the list is not a failure.
            Assert.Null(Output(Run("GenericBarCode", code128, new Dictionary<string, object> { ["Format"] = 2 }), "ContentValue"));
        }

        [Fact]
        public void QRCodeAndSuperQRCodeReadAQRCodeWithItsPosition()
        {
            // The matrix is 90 wide, so its centre is at about (Left + 45, Top + 45) = (95, 75);
            // the ranges allow 3 pixels either way.
            var qr = Code(BarcodeFormat.QR_CODE, "SysaLix QR 01", 90, 90);

            foreach (var code in new[] { "QRCode", "SuperQRCode" })
            {
                var tool = Run(code, qr);
                Assert.Equal("SysaLix QR 01", Output(tool, "ContentValue"));
                // Convert is used because the outputs' value types are not pinned down here.
                Assert.Equal(1, Convert.ToInt32(Output(tool, "GroupCount")));
                Assert.InRange(Convert.ToDouble(Output(tool, "CenterX")), Left + 42, Left + 48);
                Assert.InRange(Convert.ToDouble(Output(tool, "CenterY")), Top + 42, Top + 48);
            }
        }

        /// <summary>The code turned a quarter clockwise with the image, its centre now at (124, 95), read in the region turned alike.</summary>
        [Fact]
        public void QRCodeAndSuperQRCodeInATurnedRegionGiveThePositionInTheImage()
        {
            var qr = Code(BarcodeFormat.QR_CODE, "SysaLix QR 01", 90, 90);
            // A quarter turn clockwise sends (x, y) to (199 − y, x), so the centre (95, 75)
            // becomes (124, 95).
            qr.RotateFlip(RotateFlipType.Rotate90FlipNone);

            foreach (var code in new[] { "QRCode", "SuperQRCode" })
            {
                // The region is turned by 90 like the image, yet the centre is still expected in
                // image coordinates, not in the region's own frame.
                var tool = GraspToolTests.Run(GraspToolTests.Add(code, qr, MeasurementToolTests.Rect(100, 100, 200, 200, 90)));
                Assert.InRange(GraspToolTests.Output(tool, "CenterX"), 121, 127);
                Assert.InRange(GraspToolTests.Output(tool, "CenterY"), 92, 98);
            }
        }

        [Fact]
        public void DPMCodeReadsADataMatrix()
        {
            // "DPM-0042" has 8 characters, which is what ContentLength must report, as an int.
            var tool = Run("DPMCode", Code(BarcodeFormat.DATA_MATRIX, "DPM-0042", 100, 100));

            Assert.Equal("DPM-0042", Output(tool, "ContentValue"));
            Assert.Equal(8, Output(tool, "ContentLength"));
        }

        [Fact]
        public void AnImageWithoutACodeLeavesTheOutputsUnset()
        {
            // A uniform gray 200 image holds no code; Run still requires success, so only the
            // outputs tell that nothing was read.
            var tool = Run("BarCode", PreprocessorTests.Gray((x, y) => 200, 200));

            Assert.Null(Output(tool, "GroupCount"));
            Assert.Null(Output(tool, "ContentValue"));
        }
    }
}
