namespace SysaLix.EVSCore.Light
{
    /// <summary>
    /// Gives the light controller of an id (a plug-in's factory).
    /// </summary>
    public interface ILightControllerFactory
    {
        ILightController GetController(string id);
    }
}
