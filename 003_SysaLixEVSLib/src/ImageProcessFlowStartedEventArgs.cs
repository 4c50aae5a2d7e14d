/*
 * Defines the event-argument types for the detection flow: capture-start arguments that carry the
 * sequence, CCD, station index and images and can release those bitmaps, plus finish, signal-input
 * and camera-signal arguments.
 */
using System;
using System.Collections.Generic;
using SysaLix.EVSCore.Camera;

namespace SysaLix.EVSLib
{
    public class ImageProcessFlowStartedEventArgs : EventArgs, IDisposable
    {
        /// <summary>
        /// 检测时获取检测结果的索引，用于唯一标识一个拍摄信号
        /// </summary>
        public long Sequence { get; set; }
        /// <summary>
        /// 获取多相机的工位类型对应的CCD索引，取值范围在[0,n]之间，当使用单个CCD时，
        /// 对应的索引为0
        /// </summary>
        public int CcdIndex { get; set; }

        /// <summary>
        /// 工站索引
        /// </summary>
        public int CcdConfigIndex { get; set; }

        /// <summary>
        /// 采集的图像列表
        /// </summary>
        public List<IImage> Images { get; set; }

        public ImageProcessFlowStartedEventArgs()
        {

        }

        /// <param name="ccdindex"></param>
        /// <param name="images">图像源流</param>
        public ImageProcessFlowStartedEventArgs(long sequence, int ccdindex, int ccdConfigIndex, List<IImage> images = null)
        {
            Sequence = sequence;
            CcdIndex = ccdindex;
            CcdConfigIndex = ccdConfigIndex;
            Images = images;
        }

        /// <summary>
        /// Disposes each image's BitmapImage and skips null images or bitmaps. The list and the
        /// IImage objects stay in place, so those bitmaps must not be drawn after this call.
        /// </summary>
        public void Dispose()
        {
            // A null or empty image list makes Dispose do nothing.
            if (Images == null || Images.Count == 0)
                return;
            foreach (var image in Images)
            {
                image?.BitmapImage?.Dispose();
            }
        }

        /// <summary>
        /// Used for log text; it reports only the sequence and the CCD index, not the station index
        /// or the image count.
        /// </summary>
        public override string ToString()
        {
            return $"CCD Refresh Image Event Sequence:{Sequence} CCD{CcdIndex}";
        }
    }


    public class ImageProcessFlowFinishedEventArgs : EventArgs
    {
        public ImageProcessFlowDetection DetectionInfo { get; set; }
    }

    public class ProjectDetectionFinishedEventArgs : EventArgs
    {
        public ProjectDetection DetectionInfo { get; set; }
    }

    public class SignalInputChannelEventArgs : EventArgs
    {
        /// <summary>
        /// Public fields rather than properties; these arguments are passed through
        /// EventCenter.OnSignalInputChannel.
        /// </summary>
        public int Channel;
        public int Count;
        public bool IsEventStart;
    }

    public class CameraSignalEventArgs: EventArgs
    {
        /// <summary>
        /// Public fields, passed through EventCenter.OnCameraSingalHandler.
        /// </summary>
        public long Sequence;
        public int CCDIndex;
        public bool WaitForSignal;
    }
}
