/*
 * Measures repeated edge gaps inside one rotated rectangular region of an image and reports them
 * as pitch values. DoRun crops the region set on the first canvas tool and passes the crop to the
 * native edge detector. It turns the returned gaps into a count, a minimum, a mean and a maximum,
 * plus two delimited strings. Each edge point is mapped back from crop coordinates to image
 * coordinates and drawn, and consecutive points are joined by lines. The property codes in the
 * static tables must match the strings that DoRun looks up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("ae7daa73-b33f-4ad8-8ced-7d31e9d4c815")]
    [AlgorithmTool("GeometricMeasurementWidth", "EdgeInterval", "间隔节距", "当检测到复数边缘时，将奇数个到偶数个边缘的距离作为间隔节距输出", Version = 999)]
    public class EdgeInterval : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// ScanType and ScanDirection reach the detector as their integer enum values, so choosing
        /// 从左往右 passes 3.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[0].Union(new[] { new InputProperty
        {
            Code = "ScanType",
            Name = "检测方式",
            Description = "检测方式",
            ValueType = PropertyValueType.Enum,
            EnumItems = new[]
            {
                new EnumItem { Name = "暗到明", Value = 1 },
                new EnumItem { Name = "明到暗", Value = -1 },
                new EnumItem { Name = "不区别", Value = 0 }
            },
            DefaultValue = 0
        },
            new InputProperty
            {
                Code = "ScanDirection",
                Name = "检测方向",
                Description = "检测方向",
                ValueType = PropertyValueType.Enum,
                EnumItems = new[]
                {
                    new EnumItem {Name = "从上往下", Value = 1},
                    new EnumItem {Name = "从下往上", Value = 0},
                    new EnumItem {Name = "从左往右", Value = 3},
                    new EnumItem {Name = "从右往左", Value = 2}
                },
                DefaultValue = 0
            },
            new InputProperty
            {
                Code = "Contrast",
                Name = "边界浓淡差",
                ValueType = PropertyValueType.Int,
                Description = "边缘处的像素与周围的最小浓淡差",
                DefaultValue = 30,
                MinValue = 1,
                MaxValue = 255,
            },
            new InputProperty
            {
                Code = "DenoiseWidth",
                Name = "去噪宽度",
                ValueType = PropertyValueType.Int,
                Description = "去噪宽度",
                DefaultValue = 5,
                MinValue = 1,
                MaxValue = 999,
            },
            new InputProperty
            {
                Code = "Delimiter",
                Name = "分割符",
                Description = "多个条码之间的分割符",
                ValueType = PropertyValueType.String,
                DefaultValue = ",",
            }
        }).ToArray();

        /// <summary>
        /// Written only at the end of a successful DoRun. Widths and Points hold the same data as
        /// the numeric outputs, but as delimited text.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[] {
            new OutputProperty
            {
                Code = "Count",
                Name = "个数",
                Description = "个数",
                ValueType = PropertyValueType.Int,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Widths",
                Name = "节距",
                Description = "节距，用,号分隔",
                ValueType = PropertyValueType.String
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "MinWidth",
                Name = "最小节距",
                Description = "最小节距",
                ValueType = PropertyValueType.PhysicalLengthUnit,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "AvgWidth",
                Name = "平均节距",
                Description = "平均节距",
                ValueType = PropertyValueType.PhysicalLengthUnit,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "MaxWidth",
                Name = "最大节距",
                Description = "最大节距",
                ValueType = PropertyValueType.PhysicalLengthUnit,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Points",
                Name = "边缘点坐标",
                Description = "边缘点坐标，用,号分隔",
                ValueType = PropertyValueType.String
            }
        };

        public override InputProperty[] GetInputProperties() => InputList;
        public override OutputProperty[] GetOutputProperties() => OutputList;

        /// <summary>
        /// No default list is set here, yet DoRun reads entry 0, so at least one canvas tool must
        /// be assigned before a run.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // Supplies the centre, size and angle of the region. They are truncated to int for the
            // crop, but the unrounded centre and angle are used again when points are mapped back.
            var autoRoiData = CanvasTools[0].AutoRoiData;

            var scanType = InputProperties[ "ScanType" ].Value.ParseInt();
            var scanDirection = InputProperties[ "ScanDirection" ].Value.ParseInt();
            var edgeDifference = InputProperties[ "Contrast" ].Value.ParseInt();
            var denoiseWidth = InputProperties[ "DenoiseWidth" ].Value.ParseInt();

            if ( !EVSArithmCaller.EVSArithm.Instance.getSub(Image,
              ( int )autoRoiData.CenterX,
               ( int )autoRoiData.CenterY,
               ( int )autoRoiData.Width,
               ( int )autoRoiData.Height,
               autoRoiData.Angle,
               out Bitmap subBitmap ) )
            {
                // The out bitmap may still be set when the call fails, so it is released before
                // returning.
                subBitmap?.Dispose();
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = $"子图获取失败",
                };
            }

            // The using block owns the crop, so every early return below still disposes it,
            // including the delimiter check.
            using ( Bitmap img = subBitmap )
            {
                if ( InputProperties[ "Delimiter" ].Value.ToString().Length == 0 )
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = $"请输入分割符"
                    };
                }

                // The detector gets Rectangle.Empty rather than a sub-area, because the crop holds
                // only the region. It fills outputPoints with edge positions in crop pixels and
                // outputWidths with the gaps. On failure, LastError becomes the message.
                if ( !EVSArithmCaller.EVSArithm.Instance.detectIntevalInterceptXY( img, Rectangle.Empty, scanType, scanDirection, edgeDifference, denoiseWidth, out var outputPoints, out var outputWidths ) )
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError
                    };
                }

                // Without at least one point and one gap there is nothing to format or draw, so the run fails.
                if ( outputPoints.Length == 0 || outputWidths.Length == 0 )
                {
                    // This guard also keeps Min, Average and Max below from throwing, because LINQ
                    // raises InvalidOperationException on an empty sequence.
                    return new OperationResult
                    {
                        Success = false,
                        Message = $"未找到边缘点",
                    };
                }

                // Only the first character of the setting is used, so a delimiter of "; " acts as
                // ';'.
                var delimiter = InputProperties["Delimiter"].Value.ToString().ToCharArray()[0];
                var widths = string.Empty;
                foreach (var width in outputWidths)
                {
                    // Each gap gets two decimals and a trailing delimiter: 12.345 and 7 give
                    // "12.35,7.00," before the trim.
                    widths += $"{width.ToString("F2")}{delimiter}";
                }

                widths = widths.TrimEnd(delimiter);

                var points = string.Empty;
                foreach (var point in outputPoints)
                {
                    // Coordinates are truncated toward zero and flattened into x,y pairs, so
                    // (10.9, 4.2) and (30.1, 4.8) become "10,4,30,4" after the trim.
                    points += $"{(int)point.X}{delimiter}{(int)point.Y}{delimiter}";
                }

                points = points.TrimEnd(delimiter);

                // Count is the number of gaps, not the number of edge points.
                OutputProperties[ "Count" ].Value = outputWidths.Length;
                OutputProperties[ "Widths" ].Value = widths;
                OutputProperties[ "MinWidth" ].Value = outputWidths.Min();
                OutputProperties[ "AvgWidth" ].Value = outputWidths.Average();
                OutputProperties[ "MaxWidth" ].Value = outputWidths.Max();
                OutputProperties[ "Points" ].Value = points;

                var points2 = new PointF[outputPoints.Length];

                for ( var i = 0; i < outputPoints.Length; i++ )
                {
                    // Offsets are taken from the crop centre using integer halves. A 101×41 crop
                    // has centre (50, 20), so a point at (60, 25) becomes (10, 5) before rotation.
                    double pointX = outputPoints[ i ].X - img.Width / 2;
                    double pointY = outputPoints[ i ].Y - img.Height / 2;
                    // Turning the offset by the region angle and adding the region centre puts the
                    // point in source-image coordinates.
                    VectorUtility.RotateVector( ref pointX, ref pointY, autoRoiData.Angle );
                    RenderPoint rp = new RenderPoint
                    {
                        Location = new PointF(( float )( pointX + autoRoiData.CenterX ), ( float )( pointY + autoRoiData.CenterY )),
                        Radius = 3
                    };
                    _outputRoiDatas.Add( rp );
                    points2[ i ] = new PointF( rp.CenterX, rp.CenterY );
                }

                // Points are joined in consecutive pairs, 0–1, 2–3 and so on. With an odd count
                // the last point is drawn but gets no line, so 5 points give 2 lines.
                for ( var i = 0; i < points2.Length / 2; i++ )
                {
                    _outputRoiDatas.Add( new RenderLine( points2[ i * 2 ], points2[ i * 2 + 1 ] ) );
                }
            }

            return new OperationResult
            {
                Success = true
            };
        }
    }
}
