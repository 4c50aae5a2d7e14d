using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Peripheral;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Camera.Default
{
    /// <summary>
    /// The program's own camera for working without hardware: each capture gives the next image
    /// file (bmp, png, jpg) of BaseDir in name order, starting again at the first after the last.
    /// A trigger (SoftTrigger, or HardTrigger for a signal on its line) readies one frame, and
    /// FetchImage waits for a readied frame as a camera waits for its trigger.
    /// </summary>
    [JsonSerializeFlag("3e8b9f42-1c6d-4a57-b0e3-9d2f6a7c8e14")]
    public class LocalFileCamera : ICamera
    {
        private static readonly string[] ImageExtensions = { ".bmp", ".png", ".jpg", ".jpeg" };

        private readonly object _fileLock = new object();
        private SemaphoreSlim _triggers = new SemaphoreSlim(0);
        private List<string> _files = new List<string>();
        private int _nextFile;

        public string Id { get; set; }

        public PeripheralModel Model { get; set; }

        /// <summary>
        /// The folder the images are read from.
        /// </summary>
        public string BaseDir { get; set; }

        public ICameraConfig Config { get; set; } = new CameraConfig();

        /// <summary>
        /// Size of the first image of the folder, known after Init.
        /// </summary>
        public long Width { get; private set; }

        public long Height { get; private set; }

        public virtual bool Is3DCamera => false;

        /// <summary>
        /// Reads the list of images of BaseDir and starts again at its first image; fails when the
        /// folder is missing or holds no image. Triggers not yet fetched are dropped.
        /// </summary>
        public OperationResult Init()
        {
            if (string.IsNullOrWhiteSpace(BaseDir) || !Directory.Exists(BaseDir))
            {
                return new OperationResult { Success = false, Message = $"本地文件相机({Id})的图像目录不存在:{BaseDir}" };
            }
            List<string> files = ListImageFiles();
            if (files.Count == 0)
            {
                return new OperationResult { Success = false, Message = $"本地文件相机({Id})的图像目录中没有图像:{BaseDir}" };
            }
            using (var first = LoadFrame(files[0]))
            {
                if (first == null)
                {
                    return new OperationResult { Success = false, Message = $"本地文件相机({Id})无法读取图像:{files[0]}" };
                }
                Width = first.Width;
                Height = first.Height;
            }
            lock (_fileLock)
            {
                _files = files;
                _nextFile = 0;
                _triggers = new SemaphoreSlim(0);
            }
            return new OperationResult { Success = true, Message = $"本地文件相机({Id}): {files.Count} 幅图像" };
        }

        /// <summary>
        /// Writes the parameters of Config; a file has no exposure or gain, so they are only kept
        /// in Config.
        /// </summary>
        public void StoreCameraParam()
        {
            var param = Config?.CameraParamInfo;
            if (param != null)
            {
                SetExposure(param.ExposureInUs);
                SetGain(param.Gain);
                SetGamma(param.Gamma != null && param.Gamma.Length > 0 ? param.Gamma[0] : 1f);
                SetDigitalShift(param.DigitalShift);
            }
        }

        public bool SetTriggerSource(TriggerSource source)
        {
            EnsureTriggerInfo().TriggerSource = source;
            return true;
        }

        public bool SetSoftTriggerMode()
        {
            return SetTriggerSource(TriggerSource.Software);
        }

        /// <summary>
        /// Readies one frame.
        /// </summary>
        public bool SoftTrigger()
        {
            _triggers.Release();
            return true;
        }

        /// <summary>
        /// A signal on the camera's trigger line: readies one frame.
        /// </summary>
        public bool HardTrigger()
        {
            _triggers.Release();
            return true;
        }

        // The image files have no sensor to set: exposure, gain, gamma and digital shift are
        // accepted as they are and change nothing in the images.
        public bool SetExposure(float exposureInUs)
        {
            return true;
        }

        public bool SetGain(float gain)
        {
            return true;
        }

        public bool SetGamma(float gamma)
        {
            return true;
        }

        public bool SetDigitalShift(int digitalShift)
        {
            return true;
        }

        public bool SetTriggerDelay(int triggerDelayInUs)
        {
            EnsureTriggerInfo().TriggerDelayInUs = triggerDelayInUs;
            return true;
        }

        /// <summary>
        /// Waits up to timeoutInMs for a readied frame, then reads the next image file.
        /// </summary>
        public OperationResult<Bitmap> FetchImage(uint timeoutInMs, Action afterFetch = null)
        {
            string file;
            var fetched = TakeNextFile(timeoutInMs, out file);
            if (!fetched.Success)
            {
                return new OperationResult<Bitmap> { Success = false, Message = fetched.Message };
            }
            afterFetch?.Invoke();
            Bitmap bitmap = LoadFrame(file);
            if (bitmap == null)
            {
                return new OperationResult<Bitmap> { Success = false, Message = $"本地文件相机({Id})无法读取图像:{file}" };
            }
            return new OperationResult<Bitmap> { Success = true, Data = bitmap, Message = Path.GetFileName(file) };
        }

        public virtual OperationResult<Image3D> FetchImage3D(uint timeoutInMs)
        {
            return new OperationResult<Image3D> { Success = false, Message = $"本地文件相机({Id})不是3D相机" };
        }

        /// <summary>
        /// The image files of BaseDir that this camera gives, in name order.
        /// </summary>
        protected virtual List<string> ListImageFiles()
        {
            return Directory.GetFiles(BaseDir)
                .Where(x => ImageExtensions.Contains(Path.GetExtension(x).ToLowerInvariant()))
                .OrderBy(x => Path.GetFileName(x), StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Waits for a trigger and gives the next file of the list (wrapping around).
        /// </summary>
        protected OperationResult TakeNextFile(uint timeoutInMs, out string file)
        {
            file = null;
            SemaphoreSlim triggers;
            lock (_fileLock)
            {
                if (_files.Count == 0)
                {
                    return new OperationResult { Success = false, Message = $"本地文件相机({Id})未初始化或没有图像" };
                }
                triggers = _triggers;
            }
            int timeout = timeoutInMs > int.MaxValue ? int.MaxValue : (int)timeoutInMs;
            if (!triggers.Wait(timeout))
            {
                return new OperationResult { Success = false, Message = $"本地文件相机({Id})取图超时({timeoutInMs}ms)，没有触发" };
            }
            lock (_fileLock)
            {
                file = _files[_nextFile % _files.Count];
                _nextFile = (_nextFile + 1) % _files.Count;
            }
            return new OperationResult { Success = true };
        }

        private static Bitmap LoadFrame(string file)
        {
            try
            {
                return ImageUtility.Load8Or24BitmapFromFile(file);
            }
            catch (IOException)
            {
                return null;
            }
        }

        private Trigger EnsureTriggerInfo()
        {
            if (Config == null)
            {
                Config = new CameraConfig();
            }
            if (Config.TriggerInfo == null)
            {
                Config.TriggerInfo = new Trigger();
            }
            return Config.TriggerInfo;
        }
    }
}
