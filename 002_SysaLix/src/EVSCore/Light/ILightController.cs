namespace SysaLix.EVSCore.Light
{
    /// <summary>
    /// A light controller device.
    /// </summary>
    public interface ILightController
    {
        LightControllerSetting Setting { get; set; }

        bool Init();

        bool OpenLight(int channel, int brightness);

        bool CloseLight(int channel);
    }
}
