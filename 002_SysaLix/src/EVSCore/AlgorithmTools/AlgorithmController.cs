using SysaLix.PluginCore.Plugin;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Base of the controller of an algorithm plug-in. Init registers the plug-in's tools and
    /// preprocessors in the program's IAlgorithmControllerFactory, creating that factory first
    /// when this is the first algorithm plug-in.
    /// </summary>
    public abstract class AlgorithmController : PluginController
    {
        private static readonly object FactoryLock = new object();

        public override bool Init()
        {
            AlgorithmControllerFactory factory;
            lock (FactoryLock)
            {
                factory = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>() as AlgorithmControllerFactory;
                if (factory == null)
                {
                    factory = new AlgorithmControllerFactory();
                    PluginManager.Instance.RegisterFactory<IAlgorithmControllerFactory>(factory);
                }
            }
            factory.Register(GetType().Assembly);
            return true;
        }
    }
}
