/*
 * Holds one captured camera frame, either a 2D bitmap or a 3D image, together with its analysis
 * result and an optional preprocessing chain. Both constructors pass the frame to the base class
 * and stamp the local capture time. RunPreprocess runs the chain once on DisplayImage, puts the
 * output back into the backing image and sets Result.IsPreProcessed, so any later call is refused.
 * Dispose clears the algorithm tool list before the base class releases the image.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.PluginCore.Json;
using System;
using System.Drawing;
using SysaLix.EVSCore.Common;
using SysaLix.Log;

namespace SysaLix.EVSLib.Cameras
{
    /// <summary>
    /// 捕获图像
    /// </summary>
    [JsonSerializeFlag("99a6b925-50fc-4a00-9997-e03f606adc27")]
    public class CapturedImage : BaseImage, ICapturedImage
    {
        /// <summary>
        /// A fresh ImageResult starts with IsPreProcessed false and no tool list.
        /// </summary>
        public IImageResult Result { get; set; } = new ImageResult();

        public CapturedImage(string cameraId, int ccdIndex, int ccdConfigIndex, Bitmap image, long sequence = 0) :
            base(cameraId, ccdIndex, ccdConfigIndex, sequence, image)
        {
            // Local wall-clock time, not UTC.
            CapturedTime = DateTime.Now;
        }

        public CapturedImage(string cameraId, int ccdIndex, int ccdConfigIndex, Image3D image3D, long sequence = 0) :
            base(cameraId, ccdIndex, ccdConfigIndex, sequence, image3D)
        {
            CapturedTime = DateTime.Now;
        }

        /// <summary>
        /// 给 LOT 光源供电，检测完成后关闭
        /// </summary>
        public int FeedIo { get; set; }
        /// <summary>
        /// 源图预处理
        /// </summary>
        public PreprocessorChain Preprocessors { get; set; }
        /// <summary>
        /// 是否由 BigImage 分解出的小图
        /// </summary>
        public bool IsSubImage { get; set; }

        /// <summary>
        /// 执行预处理，会修改 DisplayImage
        /// </summary>
        public OperationResult<Bitmap> RunPreprocess()
        {
            try
            {
                // A missing or empty chain is reported as a failure rather than treated as a
                // no-op, so callers cannot tell it apart from a real error by Success alone.
                if (Preprocessors == null || Preprocessors.Processors.Count == 0)
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = string.Format("{0} CCD{1}-{2} 相机源图预处理失败，没有需要预处理的工具", Sequence, CCDIndex, CameraConfigIndex),
                    };

                // Guards against running the chain on an image that is already processed. The flag
                // is only set after a successful run, so a failed attempt can be retried.
                if (Result.IsPreProcessed)
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = string.Format("{0} CCD{1}-{2} 相机源图预处理失败，已做预处理不能重复操作!", Sequence, CCDIndex, CameraConfigIndex),
                    };

                // The input must be an 8-bit or 24-bit bitmap before any tool sees it.
                if (!DisplayImage.Is8Or24Bitmap())
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = string.Format("{0} CCD{1}-{2} 相机源图预处理失败,源图异常", Sequence, CCDIndex, CameraConfigIndex),
                    };

                int startTicks = Environment.TickCount;

                OperationResult<Bitmap> result = new OperationResult<Bitmap>();

                OperationResult<Bitmap> ori = Preprocessors.Run(DisplayImage, null, null);

                // The output must also be 8-bit or 24-bit. Otherwise the source image is left as
                // it was and a failure is returned.
                if (ori.Success && ori.Data.Is8Or24Bitmap())
                {
                    // The old bitmap is disposed only when the chain returned a different
                    // instance. Disposing the same instance would destroy the result that is about
                    // to be stored.
                    if (DisplayImage != ori.Data)
                    {
                        DisplayImage.Dispose();
                    }

                    Result.IsPreProcessed = true;

                    if (Is3DImage)
                    {
                        // For a 3D frame, the raw 2D image is replaced when it exists; otherwise
                        // the Z 2D image is replaced.
                        if (Image3D.Raw2DImage != null)
                        {
                            Image3D.Raw2DImage = ori.Data;
                        }
                        else
                        {
                            Image3D.Z2DImage = ori.Data;
                        }
                    }
                    else
                    {
                        BitmapImage = ori.Data;
                    }

                    result.Success = true;
                    result.Message = string.Format("{0} CCD{1}-{2} 相机源图预处理成功", Sequence, CCDIndex, CameraConfigIndex);
                    // DisplayImage is read after the swap, so the caller receives what the image
                    // now exposes.
                    result.Data = DisplayImage;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format("{0} CCD{1}-{2} 相机源图预处理失败: {3}", Sequence, CCDIndex, CameraConfigIndex, ori.Message);
                    LoggerHelper.Error(result.Message);
                }

                // Elapsed time uses Environment.TickCount, which has millisecond resolution. The
                // time is logged for both success and failure.
                LoggerHelper.Debug($"{result.Message} 耗时:{Environment.TickCount - startTicks}ms");
                return result;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a failed result, so callers never see it
                // thrown.
                string message = string.Format("{0} CCD{1}-{2} 相机源图预处理出错:{3}", Sequence, CCDIndex, CameraConfigIndex, ex.Message);
                LoggerHelper.Error(message, ex);
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = message
                };
            }
        }

        public override void Dispose()
        {
            // The null-conditionals let disposal go ahead when Result or its tool list is null.
            Result?.AlgorithmTools?.Clear();
            base.Dispose();
        }
    }
}
