using System.Collections.Generic;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Camera.Default;
using SysaLix.EVSCore.Peripheral;

namespace SysaLix.EVSLib.PlugIn
{
    /// <summary>
    /// Gives the program's own cameras: a LocalFileCamera3D for that model, a LocalFileCamera for
    /// any other. One camera an id, so that every caller drives the same device.
    /// </summary>
    public class LocalCameraControllerFactory : ICameraControllerFactory
    {
        private readonly Dictionary<string, ICamera> _cameras = new Dictionary<string, ICamera>();

        public ICamera GetPeripheral(PeripheralModel model, string id)
        {
            lock (_cameras)
            {
                if (!_cameras.TryGetValue(id ?? string.Empty, out ICamera camera))
                {
                    camera = model?.Id == nameof(LocalFileCamera3D) ? new LocalFileCamera3D() : new LocalFileCamera();
                    camera.Id = id;
                    camera.Model = model;
                    _cameras.Add(id ?? string.Empty, camera);
                }
                return camera;
            }
        }
    }
}
