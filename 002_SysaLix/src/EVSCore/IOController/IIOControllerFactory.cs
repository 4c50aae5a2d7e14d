namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// Gives the IO card of a model id (a plug-in's factory).
    /// </summary>
    public interface IIOControllerFactory
    {
        IIOController GetController(string modelId);
    }
}
