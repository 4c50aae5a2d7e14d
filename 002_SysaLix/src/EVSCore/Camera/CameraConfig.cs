/*
 * One capture setting of a CCD. By default it has one unit per pixel, a new trigger and new camera
 * parameters, and no lights. The zoom lens and the preprocessor chain stay null until they are
 * set.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Light;
using SysaLix.EVSCore.ZoomLens;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Camera
{
    [JsonSerializeFlag("0f3a5c2e-8b71-4d0e-a6c4-52d9e1b7f803")]
    public class CameraConfig : ICameraConfig
    {
        public int Index { get; set; }

        public double LengthPerPixel { get; set; } = 1d;

        public Trigger TriggerInfo { get; set; } = new Trigger();

        public CameraParams CameraParamInfo { get; set; } = new CameraParams();

        public LightSetting[] LightSettings { get; set; } = new LightSetting[0];

        public ZoomLensSetting ZoomLensSetting { get; set; }

        public PreprocessorChain Preprocessors { get; set; }
    }
}
