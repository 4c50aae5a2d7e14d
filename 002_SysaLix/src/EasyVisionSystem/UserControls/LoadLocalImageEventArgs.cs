/*
 * Event data carrying a list of images, where disposing the arguments also disposes every non-null
 * image in the list.
 */
using SysaLix.EVSCore.Camera;
using System;
using System.Collections.Generic;

namespace SysaLix.EasyVisionSystem.UserControls
{
    public class LoadLocalImageEventArgs : EventArgs, IDisposable
    {
        public IReadOnlyList<IImage> Images { get; set; }

        public void Dispose()
        {
            // A null list makes disposal a no-op, and null entries are skipped.
            if (Images is null) return;
            foreach (var item in Images)
                item?.Dispose();
        }
    }
}
