/*
 * Reads DPM codes from the active ROI of an 8-bit grayscale image and publishes the decoded text,
 * the code count and one box per code. DoRun checks the pixel format, cuts the ROI out as a
 * sub-image, reads the inputs and passes the sub-image to BarCodeArithm.scanDPM, which hands back
 * an XML report. Each Data/Result node adds its Text to a delimiter-joined string and, when it has
 * at least two Position points, adds a rectangle in full-image coordinates to _outputRoiDatas.
 * Once the try block is entered, finally disposes the sub-image, and any exception becomes a
 * failed result carrying its message.
 */
using BarCodeCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Identification
{
    [JsonSerializeFlag("3f4674d7-d79d-4441-97d4-f48e7c4b6178")]
    [AlgorithmTool("Identification", "DPMCode", "DPM工业码识别", "DPM工业码识别，白底黑点，码点偏大更容易识别", 999, true)]
    public class DPMCode : AbstractAlgorithmCanvasTool
    {
        // 输入属性列表
        private static readonly InputProperty[] InputList = new InputProperty[0]
        .Union(new InputProperty[]
        {
            // 图像中是否只有一个条码
            new InputProperty()
            {
                // Code is the key DoRun uses to read each value from InputProperties, so renaming
                // a Code here means changing the matching string in DoRun.
                Code="SingleCharacter",
                Name="单个二维码",
                Description="图像中是否只有一个二维码",
                ValueType=PropertyValueType.布尔值,
                DefaultValue=true
            },
            // 快速模式
            new InputProperty()
            {
                Code="FastMode",
                Name="快速模式",
                Description="快速模式下检测速度快，但是解码能力稍微弱一些",
                ValueType=PropertyValueType.布尔值,
                DefaultValue=true
            },
            // 多个条码之间的分割符
            new InputProperty()
            {
                Code="Delimiter",
                Name="分割符",
                Description="多个条码之间的分割符",
                ValueType=PropertyValueType.文本,
                DefaultValue=","
            },
            // 放大/缩小
            new InputProperty()
            {
                Code="Scale",
                Name="放大/缩小",
                Description="解码前缩放图像",
                ValueType=PropertyValueType.浮点数,
                DefaultValue=1f,
                MinValue=0.5f,
                MaxValue=3
            },
        }).ToArray();

        // 输出属性列表
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            // 条码个数
            new OutputProperty()
            {
                // These Codes are the keys DoRun writes into OutputProperties, so they must match
                // the strings used there.
                Code="GroupCount",
                Name="二维码个数",
                Description="二维码个数",
                ValueType = PropertyValueType.文本
            },
            // 字符内容
            new OutputProperty()
            {
                Code="ContentValue",
                Name="字符内容",
                Description="不同条码之间的字符用输入条件中的分割符隔开",
                ValueType = PropertyValueType.文本
            },
            // 字符个数
            new OutputProperty()
            {
                Code="ContentLength",
                Name="字符个数",
                Description="总字符个数，如果有多个条码的话，分割符也计算在内",
                ValueType = PropertyValueType.整数
            },
        };

        public override List<CanvasToolInfo> CanvasTools { get; set; }

        public override InputProperty[] GetInputProperties() => DPMCode.InputList;

        public override OutputProperty[] GetOutputProperties() => DPMCode.OutputList;

        /// <summary>
        /// Returns a failed result for a non-8bpp image, a failed cut or an empty delimiter; in
        /// every other case without an exception it returns success, whether or not a code was
        /// found.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            string content = null;
            // 获取当前选中的ROI
            IRoiData roi = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            // Declared outside try so that finally can dispose it on every exit from the try
            // block.
            Bitmap sub = null;
            // 非8位图无法使用
            if (Image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                // This check runs before try, so no sub-image exists yet and nothing needs
                // disposing.
                return new OperationResult<Bitmap>() { Success = false, Message = "图像非8位灰度图" };
            }
            try
            {
                // 如果子图获取失败则返回
                if (!EVSArithmCaller.EVSArithm.Instance.getSub(Image, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, ref sub))
                {
                    // getSub fills sub through ref; after a false return, finally still disposes
                    // whatever sub holds.
                    return new OperationResult<Bitmap>() { Success = false, Message = "子图获取失败" };
                }
                // 分割符
                if (InputProperties["Delimiter"].Value.ToString().Length == 0)
                {
                    // An empty delimiter is rejected up front because its first character is read
                    // later, after a successful scan.
                    return new OperationResult() { Success = false, Message = "请输入分割符" };
                }
                var singleCharacter = !InputProperties["SingleCharacter"].Value.ParseBool();
                var fastMode = InputProperties["FastMode"].Value.ParseBool();
                // The property definition limits Scale to 0.5 through 3, and the same value later
                // maps decoded corners back to sub-image pixels.
                var scale = InputProperties["Scale"].Value.ParseFloat();

                // This fixed value is passed to scanDPM on every run and cannot be changed through
                // the inputs.
                int timeout = 3000;
                // When scanDPM returns false, no output is written and the run still ends with
                // success.
                if (BarCodeArithm.scanDPM(sub, singleCharacter, fastMode, timeout, out content, scale))
                {
                    // Only the first character is used, so a delimiter of "; " joins codes with
                    // ';'.
                    char delimiter = InputProperties["Delimiter"].Value.ToString().ToCharArray()[0];
                    content = content ?? "";
                    // 过滤XML不支持的字符。
                    content = CodeHelper.FilterInvisibleChars(content);
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities named in
                    // the decoder's text.
                    xmlDoc.XmlResolver = null;
                    // If the scanner gave back null, the empty string makes LoadXml throw, and the
                    // catch turns that into a failed result.
                    xmlDoc.LoadXml(content);
                    // Only Result elements directly under a root Data element are counted and
                    // read.
                    XmlNodeList resultNodes = xmlDoc.SelectNodes("Data/Result");
                    // 条码个数
                    OutputProperties["GroupCount"].Value = resultNodes.Count;
                    string resultContent = "";
                    foreach (XmlNode resultNode in resultNodes)
                    {
                        XmlNode textNode = resultNode.SelectNodes("Text").Item(0);
                        resultContent += textNode.InnerText + delimiter.ToString();
                        // Position is a ';'-separated list of "x,y" points, for example
                        // "10,20;50,20;50,60;10,60".
                        string[] positions = resultNode.SelectNodes("Position").Item(0).InnerText.Split(';');
                        // With fewer than two points no rectangle is added, but this code's text
                        // has already been appended.
                        if (positions.Length >= 2)
                        {
                            // Starting at the opposite extremes lets the first point set all four
                            // bounds.
                            double minX = double.MaxValue;
                            double maxX = double.MinValue;
                            double minY = double.MaxValue;
                            double maxY = double.MinValue;
                            for (int p = 0; p < positions.Length; p++)
                            {
                                var pot = positions[p].Split(',');
                                double x = Convert.ToDouble(pot[0]);
                                double y = Convert.ToDouble(pot[1]);
                                minX = minX < x ? minX : x;
                                maxX = maxX > x ? maxX : x;
                                minY = minY < y ? minY : y;
                                maxY = maxY > y ? maxY : y;
                            }
                            // Dividing by scale undoes the decode-time resize: with scale 2 and x
                            // from 10 to 50, the box spans 5 to 25 in sub-image pixels.
                            minX /= scale;
                            maxX /= scale;
                            minY /= scale;
                            maxY /= scale;
                            // Adding the ROI bounding box's left and top moves the box from
                            // sub-image to full-image coordinates.
                            float x1 = (float)(roi.BoundingBox.Left + minX);
                            float y1 = (float)(roi.BoundingBox.Top + minY);
                            float width = (float)(maxX - minX);
                            // Width and height are raised to at least 5, so a one-line or
                            // one-point spread still draws a visible box.
                            width = width < 5f ? 5f : width;
                            float height = (float)(maxY - minY);
                            height = height < 5f ? 5f : height;
                            float centerX = x1 + width / 2;
                            float centerY = y1 + height / 2;
                            // The rectangle is built from its center with angle 0, so it is
                            // axis-aligned in the image.
                            _outputRoiDatas.Add(new EVSCore.Shape.RenderRectangle(centerX, centerY, width, height, 0f));
                        }
                    }
                    // TrimEnd removes every trailing delimiter character, so a code whose own text
                    // ends with that character loses it too.
                    resultContent = resultContent.TrimEnd(delimiter);
                    OutputProperties["ContentValue"].Value = resultContent;
                    OutputProperties["ContentLength"].Value = resultContent?.Length;
                }
                // Success is reported even when scanDPM found nothing and the outputs were left
                // untouched.
                return new OperationResult() { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (Exception ex)
            {
                return new OperationResult() { Success = false, Message = ex.Message };
            }
            finally
            {
                // The sub-image comes from getSub and belongs to this method, so it is disposed
                // here on every exit from the try block.
                sub?.Dispose();
            }
        }
    }
}
