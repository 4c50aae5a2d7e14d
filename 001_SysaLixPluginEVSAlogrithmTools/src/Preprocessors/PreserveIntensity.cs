/*
 * Shifts the gray level of the input bitmap so that its mean matches the mean of the same region
 * in a reference image. The host sets the reference through ReferenceImage. A 24-bit reference is
 * first converted to gray. It is then cropped to the detection region's bounding box with getSub
 * and averaged, and the difference of the two means goes to AdjustGray, which changes the input in
 * place. Bitmaps created along the way are disposed in the finally block, and the shared reference
 * is left alone.
 */
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Contracts;
using System.Drawing;
using PictureProcessCaller;


namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("ae3a53ac-0510-48f3-937d-980060d9fc98")]
    [Preprocessor("PreserveIntensity", "明亮补正", "根据基准图像的浓淡调整明度", 999, true)]
    public class PreserveIntensity : ReferenceBasedPreprocessor
    {

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {


            // Starts as the shared reference and is replaced only by a converted copy. The finally
            // block compares the two to decide whether this method owns the bitmap and must
            // dispose it.
            Bitmap referenceImage = ReferenceImage;
            Bitmap tempImage = null;
            try
            {
                if (image == null)
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "缺少图像" };
                }
                // The check is on the property itself; at this point the local still holds the
                // same reference.
                if (ReferenceImage == null)
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "缺少基准图像" };
                }
                if (ReferenceImage.Is24Bitmap())
                {
                    referenceImage = PictureProcessArithm.DIB2Gray(ReferenceImage);
                }
                // detectionRegion defaults to null, and Region is cast to RoiData. A null region
                // or another Region type throws, and the catch turns that into a failed result.
                RectangleF rf = ((RoiData)detectionRegion.Region).BoundingBox;
                // The bounding box values are truncated by the int casts. For example, X 10.7 and
                // Width 50.9 become 10 and 50. The arguments go as width, height, x, y.
                tempImage = PictureProcessArithm.getSub(
                    referenceImage, (int)rf.Width, (int)rf.Height, (int)rf.X, (int)rf.Y);
  
                if(tempImage == null)
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "基准图像子图获取失败" };
                }
   
                // Both means are truncated to int before subtracting, so means of 129.9 and 100.2
                // become 129 and 100, giving an offset of 29.
                int referenceMean = (int)PictureProcessArithm.getAverage(tempImage);
                int imageMean = (int)PictureProcessArithm.getAverage(image);

                // The offset is the reference mean minus the image mean. With means of 130 and
                // 100, grayOffset is +30 and the image becomes brighter.
                int grayOffset = referenceMean - imageMean;

                // The whole input image is shifted by one offset, not just part of it.
                bool OK = PictureProcessArithm.AdjustGray(image,grayOffset);

                return new OperationResult<Bitmap>
                {
                    Success = OK,
                    Message = OK ? "" : PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
            finally
            {
                // Disposes the reference only when it is the converted copy made in this call,
                // never the bitmap owned by the host.
                if (referenceImage != ReferenceImage)
                {
                    referenceImage.Dispose();
                }
                if (tempImage != null)
                {
                    tempImage.Dispose();
                }
            }
        }




        /// <summary>
        /// Empty, so the behaviour depends only on the reference image and the region.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {


        };



    }

}
