/*
 * Decodes one- or two-dimensional barcodes of a selected family inside the active ROI of an 8-bit
 * grayscale image and outputs their joined text, their count and a box for each one. DoRun
 * validates the pixel format, cuts out the ROI sub-image, turns the Format choice into a
 * comma-separated list of symbology names and calls BarCodeArithm.scan with that list. The XML
 * report's Data/Result nodes are walked in order: each Text is appended with the delimiter, and
 * each Position list of at least two points becomes a rectangle carrying the ROI angle. The
 * sub-image is released in finally, and exceptions become failed results with their message.
 */
using BarCodeCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Identification
{
    [JsonSerializeFlag("5d5851c6-49c6-4c64-8f42-895c67cca863")]
    [AlgorithmTool("Identification", "GenericBarCode", "通用条码识别", "通用条码识别，可以在一个图像中识别多种类型的条码，白底黑条纹的条码更容易识别", 999, true)]
    public class GenericBarCode : AbstractAlgorithmCanvasTool
    {
        // 输入属性列表
        private static readonly InputProperty[] InputList = new InputProperty[0]
        .Union(new InputProperty[]
        {
            // 条码图像格式
            new InputProperty()
            {
                // Values 0 to 3 select the matching case in DoRun's switch; CustomFormat is read
                // only when Format is 3.
                Code="Format",
                Name="条码类型",
                Description="图像中条码的类型",
                ValueType=PropertyValueType.枚举值,
                EnumItems=new EnumItem[]
                {
                    new EnumItem() {Name="一维码", Value=0},
                    new EnumItem() {Name="二维码", Value=1},
                    new EnumItem() {Name="商品码", Value=2},
                    new EnumItem() {Name="自定义", Value=3}
                },
                DefaultValue = 0,
            },
            new InputProperty()
            {
                Code="CustomFormat",
                Name="自定义条码类型",
                Description="人为指定条码类型",
                ValueType=PropertyValueType.文本,
                DefaultValue=""
            },
            // 图像中是否只有一个条码
            new InputProperty()
            {
                Code="SingleCharacter",
                Name="单个条码",
                Description="图像中是否只有一个条码",
                ValueType=PropertyValueType.布尔值,
                DefaultValue=false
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
                // DoRun writes these outputs by Code, so each Code must stay identical to the
                // string used there.
                Code="GroupCount",
                Name="条码个数",
                Description="条码个数",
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

        public override InputProperty[] GetInputProperties() => GenericBarCode.InputList;

        public override OutputProperty[] GetOutputProperties() => GenericBarCode.OutputList;

        /// <summary>
        /// Fails without outputs on a non-8bpp image, a failed cut or an empty delimiter; otherwise
        /// it returns success, including when scan reports no code.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            string content = null;
            // 获取当前选中的ROI
            IRoiData roi = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            // Kept outside try so that finally can dispose it after any return or exception inside
            // the block.
            Bitmap sub = null;
            // 非8位图无法使用
            if (Image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                // The return happens before try, when no sub-image has been created yet.
                return new OperationResult<Bitmap>() { Success = false, Message = "图像非8位灰度图" };
            }
            try
            {
                // 如果子图获取失败则返回
                if (!EVSArithmCaller.EVSArithm.Instance.getSub(Image, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, ref sub))
                {
                    // sub is filled through ref, and the finally block still runs after this
                    // return.
                    return new OperationResult<Bitmap>() { Success = false, Message = "子图获取失败" };
                }
                // 分割符
                if (InputProperties["Delimiter"].Value.ToString().Length == 0)
                {
                    // Checked before scanning because the first character of the delimiter is
                    // taken after a successful scan.
                    return new OperationResult() { Success = false, Message = "请输入分割符" };
                }
                var singleCharacter = !InputProperties["SingleCharacter"].Value.ParseBool();
                var fastMode = !InputProperties["FastMode"].Value.ParseBool();
                // Scale is bounded to 0.5 through 3 by its definition and is reused to divide
                // decoded coordinates.
                var scale = InputProperties["Scale"].Value.ParseFloat();
                var format = InputProperties["Format"].Value.ParseInt();

                // Starts empty, so a Format value outside 0 to 3 sends an empty list to scan.
                string formats = "";
                switch (format)
                {
                    // 一维码
                    case 0:
                        // Names are passed as one comma-separated string; this case lists linear
                        // symbologies only.
                        formats = "CODE_39, CODE_93, CODE_128, ITF, CODABAR, UPC_EAN_EXTENSION, UPC_A, UPC_E, EAN_13, EAN_8, RSS_14, RSS_EXPANDED";
                        break;
                    // 二维码
                    case 1:
                        // This case lists only two-dimensional symbologies.
                        formats = "AZTEC, DATA_MATRIX, MAXICODE, PDF_417, QR_CODE";
                        break;
                    // 商品码
                    case 2:
                        // The retail set is a subset of the case 0 list, limited to UPC, EAN and
                        // RSS.
                        formats = "UPC_A, UPC_E, EAN_13, EAN_8, RSS_14, RSS_EXPANDED";
                        break;
                    // 自定义
                    case 3:
                        // Upper-casing lets entries be typed in any case, so "qr_code, ean_13" is
                        // sent as "QR_CODE, EAN_13".
                        formats = InputProperties["CustomFormat"].Value.ToString().ToUpper();
                        break;
                }
                // Unlike scanDPM, scan takes no timeout; on a false return no outputs are written
                // and the run still reports success.
                if (BarCodeArithm.scan(sub, singleCharacter, fastMode, formats, out content, scale))
                {
                    // Only the first character counts, so a delimiter of " |" joins codes with a
                    // space.
                    char delimiter = InputProperties["Delimiter"].Value.ToString().ToCharArray()[0];
                    content = content ?? "";
                    // 过滤XML不支持的字符。
                    content = CodeHelper.FilterInvisibleChars(content);
                    XmlDocument xmlDoc = new XmlDocument();
                    // With the resolver cleared, LoadXml does not load DTDs or entities that the
                    // decoder's text refers to.
                    xmlDoc.XmlResolver = null;
                    // If scan gave back null, the empty string makes LoadXml throw, and the catch
                    // turns that into a failed result.
                    xmlDoc.LoadXml(content);
                    // Only Result elements directly under the root Data element are counted and
                    // read.
                    XmlNodeList resultNodes = xmlDoc.SelectNodes("Data/Result");
                    // 条码个数
                    OutputProperties["GroupCount"].Value = resultNodes.Count;
                    string resultContent = "";
                    foreach (XmlNode resultNode in resultNodes)
                    {
                        // Only the first Text child of each Result is used.
                        XmlNode textNode = resultNode.SelectNodes("Text").Item(0);
                        resultContent += textNode.InnerText + delimiter.ToString();
                        // Each Position holds ';'-separated "x,y" pairs, such as
                        // "12,8;40,8;40,30;12,30".
                        string[] positions = resultNode.SelectNodes("Position").Item(0).InnerText.Split(';');
                        // A Result with fewer than two points adds its text but no rectangle.
                        if (positions.Length >= 2)
                        {
                            // Starting each bound at the opposite extreme lets the first point set
                            // all four values.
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
                            // Dividing by scale maps corners back to sub-image pixels: with scale
                            // 0.5, a y range of 4 to 15 becomes 8 to 30.
                            minX /= scale;
                            maxX /= scale;
                            minY /= scale;
                            maxY /= scale;
                            // Adding the ROI bounding box's left and top moves the box into
                            // full-image coordinates.
                            float x1 = (float)(roi.BoundingBox.Left + minX);
                            float y1 = (float)(roi.BoundingBox.Top + minY);
                            float width = (float)(maxX - minX);
                            // A minimum of 5 for width and height keeps boxes from nearly
                            // collinear points visible.
                            width = width < 5f ? 5f : width;
                            float height = (float)(maxY - minY);
                            height = height < 5f ? 5f : height;
                            float centerX = x1 + width / 2;
                            float centerY = y1 + height / 2;
                            // The box comes from an axis-aligned min/max range but is drawn with
                            // the ROI's angle.
                            _outputRoiDatas.Add(new EVSCore.Shape.RenderRectangle(centerX, centerY, width, height, roi.Angle));
                        }
                    }
                    // TrimEnd removes all trailing delimiter characters, including any at the end
                    // of the last code's own text.
                    resultContent = resultContent.TrimEnd(delimiter);
                    OutputProperties["ContentValue"].Value = resultContent;
                    // The length counts the delimiters between codes, so two five-character codes
                    // give 11.
                    OutputProperties["ContentLength"].Value = resultContent?.Length;
                }
                // Success is returned even when no barcode was decoded and the outputs kept their
                // earlier values.
                return new OperationResult() { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (Exception ex)
            {
                return new OperationResult() { Success = false, Message = ex.Message };
            }
            finally
            {
                // Disposing here releases the sub-image on every exit from the try block,
                // including exceptions.
                sub?.Dispose();
            }
        }
    }
}
