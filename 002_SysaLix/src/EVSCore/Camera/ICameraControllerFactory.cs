using SysaLix.EVSCore.Peripheral;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// Gives the camera of a model and id (a plug-in's factory).
    /// </summary>
    public interface ICameraControllerFactory
    {
        ICamera GetPeripheral(PeripheralModel model, string id);
    }
}
