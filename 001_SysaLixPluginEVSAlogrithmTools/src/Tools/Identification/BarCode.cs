/*
 * Reads 1D barcodes from the region of the active canvas tool on an 8-bit grayscale image and
 * publishes their count, joined text and text length. DoRun cuts the ROI out with getSub, passes
 * that sub-image to BarCodeArithm.scan, and reads back an XML string.
 * CodeHelper.FilterInvisibleChars cleans the XML before it is parsed. For each result, DoRun turns
 * the reported corner points into a rectangle in full-image coordinates, which is added to the
 * drawn output. The sub-image is disposed on every exit path.
 */
using BarCodeCaller;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using SysaLix.EVSLib;
using SysaLix.EVSCore.Shape;
using System.Xml;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Identification
{
    /// <summary>
    /// 条形码识别
    /// </summary>
    [JsonSerializeFlag("a7b3de6b-2a38-4eb6-b8d3-7344a39b616f")]
    [AlgorithmTool("Identification", "BarCode", "条形码识别", "条形码识别，白底黑条纹的条码更容易识别", 999, true)]
    public class BarCode : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Builds the input and output property arrays once per type, so every BarCode instance
        /// returns the same arrays.
        /// </summary>
        static BarCode()
        {
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "GroupCount",
                    Name = "条码个数",
                    Description = "条码个数",
                    ValueType = PropertyValueType.String
                },
                new OutputProperty()
                {
                    Code = "ContentValue",
                    Name = "字符内容",
                    Description = "不同条码之间的字符用输入条件中的分割符隔开",
                    ValueType = PropertyValueType.String
                },
                new OutputProperty()
                {
                    Code = "ContentLength",
                    Name = "字符个数",
                    Description = "总字符个数，如果有多个条码的话，分割符也计算在内",
                    ValueType = PropertyValueType.Int32
                }
            };

            // The first sequence flattens to nothing, so the array holds exactly the four inputs
            // listed below, in order.
            InputList = Enumerable.Union(new InputProperty[][]
            {
                new InputProperty[0]
            }.SelectMany(array => array), new InputProperty[]
            {
                new InputProperty
                {
                    Code = "SingleCharacter",
                    Name = "单个条码",
                    Description = "图像中是否只有一个条码",
                    ValueType = PropertyValueType.Boolean,
                    DefaultValue = true
                },
                new InputProperty
                {
                    Code = "FastMode",
                    Name = "快速模式",
                    Description = "快速模式下检测速度快，但是解码能力稍微弱一些",
                    ValueType = PropertyValueType.Boolean,
                    DefaultValue = true
                },
                new InputProperty
                {
                    Code = "Delimiter",
                    Name = "分割符",
                    Description = "多个条码之间的分割符",
                    ValueType = PropertyValueType.String,
                    DefaultValue = ","
                },
                new InputProperty
                {
                    Code = "Scale",
                    Name = "放大/缩小",
                    Description = "解码前缩放图像",
                    ValueType = PropertyValueType.Double,
                    DefaultValue = 1.0f,
                    MinValue = 0.5f,
                    MaxValue = 3
                }
            }).ToArray();
        }

        public override List<CanvasToolInfo> CanvasTools { get; set; }

        private static readonly InputProperty[] InputList;
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }
        private static readonly OutputProperty[] OutputList;
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        protected override OperationResult DoRun(bool editMode = false)
        {
            string result = null;
            // If no canvas tool is active, roiData is null and the first dereference inside the
            // try throws; the catch turns that into a failed result carrying the exception
            // message.
            var roiData = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;

            Bitmap image2 = null;
            // This check runs before the try because no sub-image exists yet, so there is nothing
            // to dispose.
            if (Image.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                return new OperationResult<Bitmap> { Success = false, Message = "图像非8位灰度图" };
            }

            try
            {
                // Fills image2 from the ROI's integer-truncated centre and size plus its angle, so
                // the scan sees only the region.
                if (!EVSArithm.Instance.getSub(Image,
                    (int)roiData.CenterX, (int)roiData.CenterY,
                    (int)roiData.Width, (int)roiData.Height, roiData.Angle, ref image2))
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "子图获取失败" };
                }
                string delimiter = InputProperties["Delimiter"].Value.ToString();
                // An empty delimiter is rejected here because its first character is read below.
                if (delimiter.Length == 0)
                {
                    return new OperationResult { Success = false, Message = "请输入分割符" };
                }
                // Both flags are inverted: the default SingleCharacter = true means a single-code
                // scan, and the default FastMode = true means tryHarder is off.
                bool multi = !InputProperties["SingleCharacter"].Value.ParseBool();
                bool tryHarder = !InputProperties["FastMode"].Value.ParseBool();
                float scale = InputProperties["Scale"].Value.ParseFloat();

                // Only these symbologies are passed to the scanner, as a comma-separated list.
                string type = "CODE_39, CODE_93, CODE_128, ITF, CODABAR, UPC_EAN_EXTENSION, UPC_A, UPC_E, EAN_13, EAN_8, RSS_14, RSS_EXPANDED";
                // Outputs are written only when scan reports true; the method returns success
                // either way.
                if (BarCodeArithm.scan(image2, multi, tryHarder, type, out result, scale))
                {


                    // Only the first character of Delimiter is used, so ";;" joins results with a
                    // single ';'.
                    char d = InputProperties["Delimiter"].Value.ToString()[0];
                    string xml = result ?? "";
                    // Any non-ASCII character becomes '?' and any control character becomes a
                    // space before parsing.
                    xml = CodeHelper.FilterInvisibleChars(xml);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);

                    // The expected shape is a Data root with Result children, each holding a Text
                    // node and a Position node.
                    var nodes = doc.SelectNodes("Data/Result");

                    OutputProperties["GroupCount"].Value = nodes.Count;

                    string str = "";
                    foreach (XmlNode node in nodes)
                    {
                        var txtNode = node.SelectNodes("Text").Item(0);
                        // Every text gets a trailing separator, which TrimEnd removes after the
                        // loop.
                        str += txtNode.InnerText + d;

                        var positionStr = node.SelectNodes("Position").Item(0);

                        // Position holds points as "x,y" pairs separated by ';'. Fewer than two
                        // points adds no rectangle, but the text is still kept.
                        string[] pArray = positionStr.InnerText.Split(';');
                        if (pArray.Length >= 2)
                        {
                            double left = double.MaxValue;
                            double right = double.MinValue;
                            double top = double.MaxValue;
                            double bottom = double.MinValue;
                            for (int i = 0; i < pArray.Length; i++)
                            {
                                string[] xy = pArray[i].Split(',');
                                double px = Convert.ToDouble(xy[0]);
                                double py = Convert.ToDouble(xy[1]);
                                left = left < px ? left : px;
                                right = right > px ? right : px;

                                top = top < py ? top : py;
                                bottom = bottom > py ? bottom : py;
                            }
                            // The scanner works on the image resized by scale, so dividing maps
                            // points back to sub-image pixels. With scale 2, x from 40 to 140
                            // becomes 20 to 70.
                            left /= scale;
                            right /= scale;
                            top /= scale;
                            bottom /= scale;
                            // Offsets the box by the ROI's bounding-box corner. With Left 100 and
                            // left 20, x is 120; with width 50, centerX is 145.
                            float x = (float)(roiData.BoundingBox.Left + left);
                            float y = (float)(roiData.BoundingBox.Top + top);
                            float width = (float)(right - left);
                            // Width and height are clamped to at least 5, so a degenerate point
                            // set still draws a visible box.
                            width = width < 5 ? 5 : width;
                            float height = (float)(bottom - top);
                            height = height < 5 ? 5 : height;
                            float centerX = x + width / 2;
                            float centerY = y + height / 2;
                            // The ROI's angle is reused for the drawn rectangle.
                            _outputRoiDatas.Add(new RenderRectangle(centerX, centerY, width, height, roiData.Angle));
                        }
                    }
                    // For texts "A" and "B" with ',', "A,B," becomes "A,B". ContentLength is then
                    // 3, because the separator is counted.
                    str = str.TrimEnd(d);
                    OutputProperties["ContentValue"].Value = str;
                    OutputProperties["ContentLength"].Value = str?.Length;
                }
                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (System.Exception e)
            {
                return new OperationResult { Success = false, Message = e.Message };
            }
            finally
            {
                // Runs on every return and on exceptions, releasing the sub-image created by
                // getSub.
                image2?.Dispose();
            }
        }
    }

    public static class CodeHelper
    {
        /// <summary>
        /// Round-trips the string through ASCII, so any character outside ASCII becomes '?'. It
        /// then replaces codes 0–32 with spaces, which turns tabs and line breaks into plain
        /// spaces.
        /// </summary>
        public static string FilterInvisibleChars(string unicodeString)
        {
            //Unicode：转成ASCII则为 ?
            var unicodeBytes = Encoding.Unicode.GetBytes(unicodeString);
            //【Unicode】转编码为【ASCII】  
            var asciiBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, unicodeBytes);
            // ASCII uses one byte per character, so this count equals the byte count.
            var chars = new char[Encoding.ASCII.GetCharCount(asciiBytes, 0, asciiBytes.Length)];

            Encoding.ASCII.GetChars(asciiBytes, 0, asciiBytes.Length, chars, 0);
            for (int i = 0; i < chars.Length; i++)
            {
                // The range includes 32, so existing spaces stay spaces.
                if (chars[i] <= 32)
                {
                    chars[i] = ' ';
                }
            }
            return new string(chars);
        }
    }
}
