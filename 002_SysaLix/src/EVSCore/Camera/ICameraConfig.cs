using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Light;
using SysaLix.EVSCore.ZoomLens;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// One capture setting of a CCD: trigger, camera parameters, lights, zoom lens and preprocessing.
    /// </summary>
    public interface ICameraConfig
    {
        int Index { get; set; }

        /// <summary>
        /// Physical length of one pixel, for results in physical units.
        /// </summary>
        double LengthPerPixel { get; set; }

        Trigger TriggerInfo { get; set; }

        CameraParams CameraParamInfo { get; set; }

        LightSetting[] LightSettings { get; set; }

        ZoomLensSetting ZoomLensSetting { get; set; }

        PreprocessorChain Preprocessors { get; set; }
    }
}
