using System;
using System.Drawing;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Peripheral;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// A camera device. Callers lock on the instance while they drive it.
    /// </summary>
    public interface ICamera
    {
        string Id { get; set; }

        PeripheralModel Model { get; set; }

        /// <summary>
        /// The config the camera holds now (its parameters as last written).
        /// </summary>
        ICameraConfig Config { get; set; }

        long Width { get; }

        long Height { get; }

        bool Is3DCamera { get; }

        /// <summary>
        /// Opens the camera and gets it ready to capture.
        /// </summary>
        OperationResult Init();

        /// <summary>
        /// Writes the parameters of Config to the camera.
        /// </summary>
        void StoreCameraParam();

        bool SetTriggerSource(TriggerSource source);

        bool SetSoftTriggerMode();

        bool SoftTrigger();

        bool SetExposure(float exposureInUs);

        bool SetGain(float gain);

        bool SetGamma(float gamma);

        bool SetDigitalShift(int digitalShift);

        bool SetTriggerDelay(int triggerDelayInUs);

        /// <summary>
        /// Waits up to timeoutInMs for the next frame; afterFetch runs once the frame has been taken.
        /// </summary>
        OperationResult<Bitmap> FetchImage(uint timeoutInMs, Action afterFetch = null);

        OperationResult<Image3D> FetchImage3D(uint timeoutInMs);
    }
}
