/*
 * Describes a production detection item: the CCD stations it uses, the IO port to watch and a
 * display name.
 */
namespace SysaLix.EVSLib
{
    /// <summary>
	/// 生产工位参数
	/// </summary>
	public struct ProduceDetectItemParam
    {
        /// <summary>
        /// 拍照对应的CCD的工位索引
        /// </summary>
        public int[] CcdIndexs { get; set; }

        /// <summary>
        /// 对应要检测的IO端口号(如果IO端口号等于-1代表不需要检测信号,则按照节拍递进模式来拍照)
        /// </summary>
        public int IoPort { get; set; }

        /// <summary>
        /// 当前检测项目名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 检测项目序
        /// </summary>
        public int Mode { get; set; }

        public ProduceDetectItemParam(int port, int mode, string name = null, params int[] ccdindexs)
        {
            IoPort = port;
            // A null name falls back to a label built from the port; for example, port 3 gives
            // "物料3".
            Name = name ?? string.Format("物料{0}", port);
            Mode = mode;
            // When no trailing arguments are passed, params supplies an empty array rather than
            // null.
            CcdIndexs =ccdindexs;
        }
    }
}
