/*
 * Notification carrying the images one camera captured for one sequence. Dispose releases each
 * image's BitmapImage, so whoever disposes the notification also ends the life of those bitmaps.
 * ToString reports only the sequence and the camera index.
 */
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Notification;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.EVSLib.Notification
{
    public class CameraRefreshNotificationData : INotificationData, IDisposable
    {
        public int CcdIndex { get; set; }
        public long Sequence { get; set; }
        public List<ICapturedImage> Images { get; set; }

        public CameraRefreshNotificationData()
        {
            
        }

        /// <summary>
        /// Goes through the full constructor with Sequence set to 0, for example (2, list) gives
        /// Sequence 0 and CcdIndex 2.
        /// </summary>
        public CameraRefreshNotificationData(int ccdindex, List<ICapturedImage> images = null)
        :this(0,ccdindex,images)
        {

        }

        public CameraRefreshNotificationData(long sequence, int ccdindex, List<ICapturedImage> images = null)
        {
            this.Sequence = sequence;
            this.CcdIndex = ccdindex;
            this.Images = images;
        }

        public void Dispose()
        {
            // A null or empty list has nothing to release.
            if (null == Images || 0 == Images.Count)
            {
                return;
            }

            foreach (var image in Images)
            {
                // Null images and images without a bitmap are skipped instead of throwing.
                image?.BitmapImage?.Dispose();
            }
        }

        public override string ToString()
        {
            return $"CCD Refresh Image Event Sequence:{Sequence} CCD{CcdIndex}";
        }
    }
}
