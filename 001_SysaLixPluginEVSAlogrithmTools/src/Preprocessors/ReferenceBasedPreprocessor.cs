/*
 * Abstract base class that gives a preprocessor a ReferenceImage bitmap. PreserveIntensity reads
 * this bitmap in Run.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore;
using System.Drawing;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    /// <summary>
    /// 基于基准图片的预处理器基类
    /// 使用此基类实现的预处理器<para />
    /// 会自动从外部接收基准图像
    /// </summary>
    public abstract class ReferenceBasedPreprocessor : AbstractPreprocessor, IReferenceBasedPreprocessor
    {
        /// <summary>
        /// JsonIgnore leaves the bitmap out of serialized settings. After loading, the bitmap has
        /// to be assigned again before Run can use it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Bitmap ReferenceImage { get; set; }
    }

}
