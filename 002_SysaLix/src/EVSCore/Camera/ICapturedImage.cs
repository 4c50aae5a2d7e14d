using System;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// An image fetched from a camera, with its capture data, preprocessing and detection result.
    /// </summary>
    public interface ICapturedImage : IImage
    {
        DateTime CapturedTime { get; set; }

        /// <summary>
        /// The camera's own timestamp of the frame, when it gives one.
        /// </summary>
        long Timestamp { get; set; }

        string ErrorMessage { get; set; }

        int FeedIo { get; set; }

        bool IsSubImage { get; set; }

        PreprocessorChain Preprocessors { get; set; }

        IImageResult Result { get; set; }

        OperationResult<Bitmap> RunPreprocess();
    }
}
