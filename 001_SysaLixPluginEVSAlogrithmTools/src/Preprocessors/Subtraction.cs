/*
 * Subtraction takes the reference image supplied by its ReferenceBasedPreprocessor base and
 * converts it to grayscale when it is 24-bit. It then cuts out the part under the detection
 * region's bounding box and passes the input and the cut-out to the native subtractGray routine.
 * Temporary bitmaps made along the way are disposed in finally, while the reference itself is left
 * alone.
 */
using System;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [PreprocessorAttribute(
        code: "Subtraction", name: "差分",
        description: "将基准图像和输入图像重合后得到的阶调差的查分图像",
        sequence: 999,
        visible: true)]
    [JsonSerializeFlag("57944f48-f6fc-46f4-b52c-605bb48c7d93")]
    public class Subtraction : ReferenceBasedPreprocessor
    {
        private static readonly InputProperty[] InputList = new InputProperty[] {};

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {
            // Starts as the reference itself and is replaced only by a converted copy; the finally
            // block uses that identity to decide what to dispose.
            var referGrayBitmap = ReferenceImage;
            Bitmap referTemplateBitmap = null;
            try
            {
                if (image == null)
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "缺少图像"
                    };
                }

                if (ReferenceImage == null)
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "缺少基准图像"
                    };
                }

                if (ReferenceImage.Is24Bitmap())
                {
                    referGrayBitmap = PictureProcessCaller.PictureProcessArithm.DIB2Gray(ReferenceImage);
                }

                // Run needs a region whose Region is RoiData: a null detectionRegion or another
                // Region type throws here and ends as a failed result. The int casts truncate the
                // float box values, so an X of 10.7 becomes 10.
                var region = ((RoiData)detectionRegion.Region).BoundingBox;
                // The arguments go width, height, x, y, not x first.
                referTemplateBitmap = PictureProcessCaller.PictureProcessArithm.getSub(referGrayBitmap, (int)region.Width, (int)region.Height, (int)region.X, (int)region.Y);
                if (referTemplateBitmap == null)
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "基准图像子图获取失败"
                    };
                }

                var success = PictureProcessCaller.PictureProcessArithm.subtractGray(image, referTemplateBitmap);
                return new OperationResult<Bitmap>
                {
                    Success = success,
                    Message = success ? "" : PictureProcessCaller.PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = ex.Message
                };
            }
            finally
            {
                // Disposes only a gray copy made by DIB2Gray. When no conversion happened,
                // including the early returns, the variable still points at ReferenceImage, which
                // the base class supplies.
                if (!ReferenceEquals(referGrayBitmap, ReferenceImage))
                {
                    referGrayBitmap.Dispose();
                }
                referTemplateBitmap?.Dispose();
            }
        }
    }
}
