/*
 * Reads QR codes inside the active canvas ROI of an 8-bit indexed grey image and publishes their
 * text, count and first centre as outputs. DoRun cuts the ROI out as a rotated sub-image through
 * EVSArithm.getSub and passes it, with the input settings, to BarCodeArithm.scan. It then parses
 * the XML text that scan returns. Each Result node adds its text to a delimiter-joined string.
 * When a Result has at least two position points, it also yields a box that is mapped back to
 * full-image coordinates and added to _outputRoiDatas. The sub-image is disposed in finally on
 * every exit from the try block.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Identification
{
    /// <summary>
    /// QR二维码识别
    /// </summary>
    [JsonSerializeFlag("dea2ac0d-af6d-4742-bd16-e244c986933b")]
    [AlgorithmTool("Identification", "QRCode", "QR二维码识别", "QR二维码识别", 999, true)]
    public class QRCode : AbstractAlgorithmCanvasTool
    {
        //输入参数
        static readonly InputProperty[] InputList = new InputProperty[]
            {
                new InputProperty()
                {
                    // These Code strings are the keys DoRun uses to read InputProperties, so
                    // renaming one breaks its lookup there.
                    Code = "SingleCharacter",
                    Name = "单个二维码",
                    Description = "图像中是否只有一个二维码",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = true
                },
                new InputProperty()
                {
                    Code = "FastMode",
                    Name = "快速模式",
                    Description = "快速模式下检测速度快，但是解码能力稍微弱一些",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = false
                },
                new InputProperty()
                {
                    Code = "Delimiter",
                    Name = "分割符",
                    Description = "多个条码之间的分割符",
                    ValueType = PropertyValueType.String,
                    DefaultValue = ",",
                },
                new InputProperty()
                {
                    Code = "Scale",
                    Name = "放大/缩小",
                    Description = "解码前缩放图像",
                    ValueType = PropertyValueType.Float,
                    DefaultValue = 1.0f,
                    MinValue = 0.5f,
                    MaxValue = 3
                },
            }
                .Union(new InputProperty[][] { }.SelectMany(array => array))
                .ToArray();

        //输出参数
        static readonly OutputProperty[] OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    // These Code strings are the keys DoRun writes through OutputProperties.
                    // CenterX and CenterY are written only when at least one code produced a box.
                    Code = "GroupCount",
                    Name = "二维码个数",
                    Description = "二维码个数",
                    ValueType = PropertyValueType.Int,
                },
                new OutputProperty()
                {
                    Code = "ContentValue",
                    Name = "字符内容",
                    Description = "不同条码之间的字符用输入条件中的分割符隔开",
                    ValueType = PropertyValueType.String,
                },
                new OutputProperty()
                {
                    Code = "ContentLength",
                    Name = "字符个数",
                    Description = "总字符个数，如果有多个二维码的话，分割符也计算在内",
                    ValueType = PropertyValueType.Int,
                },
                new OutputProperty()
                {
                    Code = "CenterX",
                    Name = "第一个二维码中心X坐标",
                    Description = "第一个二维码中心X坐标",
                    ValueType = PropertyValueType.Float,
                },
                new OutputProperty()
                {
                    Code = "CenterY",
                    Name = "第一个二维码中心Y坐标",
                    Description = "第一个二维码中心Y坐标",
                    ValueType = PropertyValueType.Float,
                }
            };
        /// <summary>
        /// DoRun takes the AutoRoiData of the first tool marked active as the detection region.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        /// <summary>
        /// Both getters hand out the same static arrays, shared by every instance of this tool.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Checks run in order: pixel format, sub-image extraction, then delimiter, and each
        /// failure returns Success false with a message. Any exception in the try block, including
        /// XML parsing and coordinate conversion, becomes a failed result carrying the exception
        /// message.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Stays null until scan sets it through its out parameter.
            string content = null;
            //获取ROI
            var detectRoi = this.CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            //检测图
            Bitmap searchImg = null;
            //检查图像
            if (Image.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                // This check sits outside the try, so it returns before any sub-image exists.
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = "图像非8位灰度图",
                };
            }
            try
            {
                //获取检测区域子图
                if (EVSArithmCaller.EVSArithm.Instance.getSub(Image, (int)detectRoi.CenterX, (int)detectRoi.CenterY, (int)detectRoi.Width, (int)detectRoi.Height, detectRoi.Angle, ref searchImg) == false)
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }
                // Only an empty delimiter is rejected; later, only its first character is used.
                if (InputProperties["Delimiter"].Value.ToString().Length == 0)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "请输入分割符",
                    };
                }
                //包含一个条码，设置为false，能提高识别速度
                var TryHarder = !InputProperties["SingleCharacter"].Value.ParseBool(false);

                // TryHarder is the inverse of SingleCharacter and Accurate is the inverse of
                // FastMode, so the defaults (true, false) scan with try-harder off and accurate
                // on.
                var Accurate = !InputProperties["FastMode"].Value.ParseBool(false);
                // Scale is passed to scan and also divides the decoded coordinates below, bringing
                // them back to sub-image pixels.
                var Scale = InputProperties["Scale"].Value.ParseFloat(0f);
                var Type = "QR_CODE";
                // Holds the mapped centre of each code that produced a box, in decode order; only
                // index 0 is published.
                List<PointF> firstCenter = new List<PointF>();
                //扫描条码
                if (BarCodeCaller.BarCodeArithm.scan(searchImg, TryHarder, Accurate, Type, out content, Scale))
                {
                    // A multi-character delimiter is cut down to its first character.
                    char Separater = InputProperties["Delimiter"].Value.ToString().ToCharArray()[0];
                    content = content ?? "";
                    content = CodeHelper.FilterInvisibleChars(content);
                    XmlDocument xmlDoc = new XmlDocument();
                    // A null resolver keeps LoadXml from resolving external entities or DTDs
                    // referenced in the decoder output.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(content);
                    // The expected shape is a Data root with Result children, each holding a Text
                    // node and a Position node of "x,y" pairs joined by ';'. A missing Text or
                    // Position node gives a null node, and the resulting exception makes the run
                    // fail.
                    XmlNodeList resultList = xmlDoc.SelectNodes("Data/Result");

                    // GroupCount counts every Result node, including ones whose position is too
                    // short to draw a box.
                    OutputProperties["GroupCount"].Value = resultList.Count;
                    string csv = "";
                    //获得所有条码
                    foreach (XmlNode result in resultList)
                    {
                        XmlNode text = result.SelectNodes("Text").Item(0);
                        // Every text is followed by the separator; the trailing one is trimmed
                        // after the loop.
                        csv += $"{text.InnerText}{Separater}";
                        var PositionNode = result.SelectNodes("Position").Item(0);
                        var Positions = PositionNode.InnerText.Split(';');
                        // Fewer than two points gives no box, though the text is still kept in the
                        // joined string.
                        if (Positions.Length >= 2)
                        {
                            //获得最小、最大坐标
                            double right = double.MaxValue;
                            double left = double.MinValue;
                            double bottom = double.MaxValue;
                            double top = double.MinValue;
                            for (int i = 0; i < Positions.Length; ++i)
                            {
                                var array = Positions[i].Split(',');
                                double x = Convert.ToDouble(array[0]);
                                double y = Convert.ToDouble(array[1]);
                                right = right < x ? right : x;
                                left = left > x ? left : x;
                                bottom = bottom < y ? bottom : y;
                                top = top > y ? top : y;
                            }
                            //坐标修正
                            right /= Scale;
                            // Example with Scale 2: points 10,20;50,20;50,60;10,60 give an x range
                            // of 10..50 and a y range of 20..60, which become 5..25 and 10..30.
                            left /= Scale;
                            bottom /= Scale;
                            top /= Scale;
                            //获得区域
                            var renderX = (float)(right - searchImg.Width / 2);
                            // The box is placed about the sub-image centre, and its centre is
                            // turned back by the ROI angle about the ROI centre below.
                            var renderY = (float)(bottom - searchImg.Height / 2);
                            // Continuing with a 100 by 80 sub-image: renderX = 5 - 50 = -45 and
                            // renderY = 10 - 40 = -30, width and height are 20, so the centre
                            // before rotation is (-35, -20). Width / 2 and Height / 2 are integer
                            // divisions.
                            var renderWidth = (float)(left - right);
                            // Boxes narrower or shorter than 10 pixels are widened to 10, and the
                            // centre is computed from the widened size.
                            renderWidth = renderWidth < 10 ? 10 : renderWidth;
                            var renderHeight = (float)(top - bottom);
                            renderHeight = renderHeight < 10 ? 10 : renderHeight;
                            var centerX = renderX + renderWidth / 2;
                            var centerY = renderY + renderHeight / 2;
                            // Only the centre goes through the rotation and ROI-centre offset.
                            // RenderRectangle receives the width and height measured in the
                            // sub-image, with no angle.
                            VectorUtility.RotateVector(ref centerX, ref centerY, detectRoi.Angle);
                            centerX += detectRoi.CenterX;
                            centerY += detectRoi.CenterY;
                            _outputRoiDatas.Add(new RenderRectangle(centerX, centerY, renderWidth, renderHeight));
                            firstCenter.Add(new PointF(centerX, centerY));
                        }
                    }
                    // Removes the separator left after the last code.
                    csv = csv.TrimEnd(Separater);
                    OutputProperties["ContentValue"].Value = csv;
                    // ContentLength counts the delimiters between codes as well as the text.
                    OutputProperties["ContentLength"].Value = csv?.Length;
                    //获得第一个条码的中心
                    if (firstCenter.Count > 0)
                    {
                        var pt = firstCenter[0];
                        OutputProperties["CenterX"].Value = pt.X;
                        OutputProperties["CenterY"].Value = pt.Y;
                    }
                }
                // Also reached when scan returns false; in that case no outputs are written and
                // the run still reports success.
                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = $"SUCCESS",
                };
            }
            catch (Exception ex)
            {
                // Malformed XML or an unparsable coordinate ends up here, reported with its
                // exception message.
                return new OperationResult
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
            finally
            {
                // Runs on every exit from the try, including the early failures, and releases the
                // sub-image that getSub produced.
                searchImg?.Dispose();
            }
        }
    }
}
