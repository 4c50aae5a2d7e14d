using SysaLix.EVSCore.Peripheral;

namespace SysaLix.EVSCore.ZoomLens
{
    /// <summary>
    /// Gives the zoom lens of a model and id (a plug-in's factory).
    /// </summary>
    public interface IZoomLensControllerFactory
    {
        IZoomLens GetPeripheral(PeripheralModel model, string id);
    }
}
