/*
 * Measures repeated edge gaps along a ring sector of an image and reports them as pitch values.
 * DoRun takes the sector held by the first canvas tool and crops a square around its centre, sized
 * from the larger radius. It then asks the native ring detector for edge points and gaps within
 * the sector's radii and angle span. The gaps become a count, a minimum, a mean and a maximum,
 * plus delimited text. The points are mapped back into the source image, drawn as dots and joined
 * pairwise by lines.
 */
using System;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("901fec08-efd7-41a6-b841-014dd4ed9ac2")]
    [AlgorithmTool("GeometricMeasurementWidth", "EdgeInterval4Circle", "间隔节距（圆环）", "当检测到复数边缘时，将奇数个到偶数个边缘的距离作为间隔节距输出", Version = 999)]
    public class EdgeInterval4Circle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// There is no scan direction here, and the contrast setting is read under the code
        /// ContrastThreshold rather than Contrast.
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
                Code = "ContrastThreshold",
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
        /// The list starts with one sector canvas tool holding a new SetSectorRoi and a fresh GUID
        /// string, so CanvasTools[0] exists by default.
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools { get; set; } = new System.Collections.Generic.List<CanvasToolInfo> { new CanvasToolInfo(new SetSectorRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Sector } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The as-cast yields null when the first tool's ROI is not a SetSectorRoi, so a sector
            // ROI is a precondition for every line that follows.
            var sectorRoi = CanvasTools[0].AutoRoiData as SetSectorRoi;

            var scanType = InputProperties[ "ScanType" ].Value.ParseInt();
            var edgeDifference = InputProperties[ "ContrastThreshold" ].Value.ParseInt();
            var denoiseWidth = InputProperties[ "DenoiseWidth" ].Value.ParseInt();

            // Picks the larger radius whichever field holds it, so radii 40 and 25 give 40 in
            // either order. Only the crop size uses this value; both radii reach the detector as
            // stored.
            var outerRadius = sectorRoi.InnerRadius > sectorRoi.OuterRadius ? sectorRoi.InnerRadius : sectorRoi.OuterRadius;

            // The cast binds before the multiply, so a radius of 10.7 gives a 20-pixel side. The
            // crop is turned by the sector's angle and centred on the ring centre.
            if ( !EVSArithmCaller.EVSArithm.Instance.getSub(Image,
               ( int )sectorRoi.CenterX,
               ( int )sectorRoi.CenterY,
               ( int )outerRadius * 2,
               ( int )outerRadius * 2,
               sectorRoi.Angle,
               out Bitmap subBitmap ) )
            {
                // A failed crop may still leave a bitmap in the out value, so it is disposed
                // before the failure result is returned.
                subBitmap?.Dispose();
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = $"子图获取失败",
                };
            }

            // Every return inside this block disposes the crop, so the delimiter check placed here
            // releases it too when it fails.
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

                // The ring centre is the crop's integer midpoint: a 40×40 crop gives (20, 20). The
                // radii and the start and end angles are passed unchanged. Gaps come back in
                // outputWidths and edge points, in crop pixels, in outputPoints.
                if ( !EVSArithmCaller.EVSArithm.Instance.detectIntevalInterceptCircle( img, new Point( img.Width / 2, img.Height / 2 ),
                     sectorRoi.InnerRadius, sectorRoi.OuterRadius,
                     sectorRoi.StartAngle, sectorRoi.EndAngle,
                     scanType, edgeDifference, denoiseWidth,
                     out var outputPoints, out var outputWidths ) )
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
                    // Besides reporting that no edges were found, this stops Min, Average and Max
                    // from throwing on an empty array.
                    return new OperationResult
                    {
                        Success = false,
                        Message = $"未找到边缘点",
                    };
                }

                // Only the first character counts, so " | " would split on a space.
                var delimiter = InputProperties[ "Delimiter" ].Value.ToString().ToCharArray()[0];
                var widths = string.Empty;
                foreach (var width in outputWidths)
                {
                    // Widths are written with two decimals, so 3.456 becomes "3.46", and each is
                    // followed by the delimiter.
                    widths += $"{width.ToString("F2")}{delimiter}";
                }

                widths = widths.TrimEnd(delimiter);

                var points = string.Empty;
                foreach (var point in outputPoints)
                {
                    // Coordinates are cast to int, which drops fractions, and written as flat x,y
                    // pairs, so (12.8, 40.3) gives "12,40".
                    points += $"{( int )point.X}{delimiter}{( int )point.Y}{delimiter}";
                }

                points = points.TrimEnd(delimiter);

                // Count reports gaps, so it can differ from the number of edge points listed in
                // Points.
                OutputProperties[ "Count" ].Value = outputWidths.Length;
                OutputProperties[ "Widths" ].Value = widths;
                OutputProperties[ "MinWidth" ].Value = outputWidths.Min();
                OutputProperties[ "AvgWidth" ].Value = outputWidths.Average();
                OutputProperties[ "MaxWidth" ].Value = outputWidths.Max();
                OutputProperties[ "Points" ].Value = points;

                var points2 = new PointF[outputPoints.Length];

                for ( var i = 0; i < outputPoints.Length; i++ )
                {
                    // Offsets are measured from the crop's integer midpoint, the same point given
                    // to the detector as the ring centre, so the detection and the mapping agree.
                    double pointX = outputPoints[ i ].X - img.Width / 2;
                    double pointY = outputPoints[ i ].Y - img.Height / 2;
                    // Turning each offset by the sector angle and shifting it by the unrounded
                    // sector centre gives the dot's position in the source image.
                    VectorUtility.RotateVector( ref pointX, ref pointY, sectorRoi.Angle );
                    RenderPoint rp = new RenderPoint
                    {
                        Location = new PointF(( float )( pointX + sectorRoi.CenterX ), ( float )( pointY + sectorRoi.CenterY )),
                        Radius = 3
                    };
                    _outputRoiDatas.Add( rp );
                    points2[ i ] = new PointF( rp.CenterX, rp.CenterY );
                }

                // Lines join points 0–1, 2–3 and so on. Integer halving means that with 7 points
                // the seventh is drawn but left unpaired.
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
