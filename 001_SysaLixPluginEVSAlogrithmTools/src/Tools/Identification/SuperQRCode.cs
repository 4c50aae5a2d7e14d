/*
 * Reads QR codes inside the active canvas ROI of an 8-bit indexed grey image using
 * LBTQRCodeCaller, and publishes the count, the joined text and the first centre. DoRun extracts
 * the rotated ROI as a sub-image through EVSArithm.getSub and scans it. For each returned code, it
 * joins the Content with the delimiter and turns the Verts into a box mapped back to full-image
 * coordinates, added to _outputRoiDatas. The delimiter is the only input; the scanner gets no
 * tuning flags. The sub-image is disposed in finally on every exit from the try.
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

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Identification
{
    /// <summary>
    /// 超強QR二维码识别
    /// </summary>

    [JsonSerializeFlag("2b3e4e0c-839d-4ec7-8fa5-fa0692408298")]
    [AlgorithmTool("Identification", "SuperQRCode", "超强QR二维码识别", "超强QR二维码识别", 999, true)]
    public class SuperQRCode : AbstractAlgorithmCanvasTool
    {
        //输入参数
        static readonly InputProperty[] InputList = new InputProperty[]
            {
                new InputProperty()
                {
                    // DoRun rejects only an empty value, and uses only its first character.
                    Code = "Delimiter",
                    Name = "分割符",
                    Description = "多个条码之间的分割符",
                    ValueType = PropertyValueType.String,
                    DefaultValue = ",",
                },
            }
                .Union(new InputProperty[][] { }.SelectMany(array => array))
                .ToArray();

        //输出参数
        static readonly OutputProperty[] OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    // Written only after a successful scan. CenterX and CenterY are written only
                    // when at least one code was returned.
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
                    Description = "总字符个数，如果有多个条码的话，分割符也计算在内",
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
        /// DoRun takes the AutoRoiData of the first active tool as the detection region.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        /// <summary>
        /// Returns the same static array on every call, shared by all instances.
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
        /// failure returns Success false with a message. Exceptions inside the try become a failed
        /// result carrying the exception message.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            //获取ROI
            var detectRoi = this.CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            //检测图
            Bitmap searchImg = null;
            //检查图像
            if (Image.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                // Outside the try, so this return happens before any sub-image exists.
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
                if (InputProperties["Delimiter"].Value.ToString().Length == 0)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "请输入分割符",
                    };
                }
                // Filled by scan through its out parameter; each code exposes a Content string and
                // a Verts point collection.
                LBTQRCodeCaller.Caller.Code[] codes;
                //扫描条码
                if (LBTQRCodeCaller.Caller.scan(searchImg, out codes))
                {
                    // A multi-character delimiter is cut down to its first character.
                    char Separater = InputProperties["Delimiter"].Value.ToString().ToCharArray()[0];



                    // GroupCount is the array length. Every code also gets a box, as there is no
                    // point-count check here.
                    OutputProperties["GroupCount"].Value = codes.Length;
                    string csv = "";
                    List<PointF> firstCenter = new List<PointF>();
                    //获得所有条码
                    foreach (LBTQRCodeCaller.Caller.Code code in codes)
                    {
                        
                        
                       // Each content is followed by the separator; the trailing one is trimmed
                       // after the loop.
                       csv += $"{code.Content}{Separater}";
                        // The box spans the extremes of all vertices, whatever the code's
                        // orientation. The points are in sub-image pixels and no
                        // scale correction is applied.
                        double minX = code.Verts.Min(v => (double)v.X);
                        // Min and Max throw on an empty Verts, which sends the run to the catch as
                        // a failure.
                        double maxX = code.Verts.Max(v => (double)v.X);
                        double minY = code.Verts.Min(v => (double)v.Y);
                        double maxY = code.Verts.Max(v => (double)v.Y);
                        // The box is placed about the sub-image centre, and its centre is turned
                        // back by the ROI angle about the ROI centre below.
                        var renderX = (float)(minX - searchImg.Width / 2);
                        var renderY = (float)(minY - searchImg.Height / 2);
                        // Example: verts (30,40), (70,35), (75,80), (35,85) in a 200 by 100
                        // sub-image give x 30..75 and y 35..85. So renderX = 30 - 100 = -70,
                        // renderY = 35 - 50 = -15, width 45, height 50, and the centre before
                        // rotation is (-47.5, 10).
                        var renderWidth = (float)(maxX - minX);
                        renderWidth = renderWidth < 10 ? 10 : renderWidth;
                        var renderHeight = (float)(maxY - minY);
                        // Sides under 10 pixels are raised to 10, and the centre uses the widened
                        // size.
                        renderHeight = renderHeight < 10 ? 10 : renderHeight;
                        var centerX = renderX + renderWidth / 2;
                        var centerY = renderY + renderHeight / 2;
                        // Only the centre is rotated and offset; the rectangle carries no angle.
                        VectorUtility.RotateVector(ref centerX, ref centerY, detectRoi.Angle);
                        centerX += detectRoi.CenterX;
                        centerY += detectRoi.CenterY;
                        _outputRoiDatas.Add(new RenderRectangle(centerX, centerY, renderWidth, renderHeight));
                        firstCenter.Add(new PointF(centerX, centerY));
                        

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
                // success is still reported.
                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = $"SUCCESS",
                };
            }
            catch (Exception ex)
            {
                // An exception from getSub, scan or the Min/Max calls ends here with its message.
                return new OperationResult
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
            finally
            {
                // Disposes the sub-image on every exit from the try.
                searchImg?.Dispose();
            }
        }
    }
}
