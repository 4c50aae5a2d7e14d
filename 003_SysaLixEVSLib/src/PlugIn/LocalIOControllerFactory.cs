using SysaLix.EVSCore.IOController;

namespace SysaLix.EVSLib.PlugIn
{
    /// <summary>
    /// Gives the virtual IO card for every model id: the program has one card, shared by the IO
    /// monitor and the cameras' ready signals.
    /// </summary>
    public class LocalIOControllerFactory : IIOControllerFactory
    {
        private readonly LocalVisualIOController _controller = new LocalVisualIOController();

        public IIOController GetController(string modelId)
        {
            return _controller;
        }
    }
}
