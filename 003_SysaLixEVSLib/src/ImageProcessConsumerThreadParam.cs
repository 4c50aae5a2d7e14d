/*
 * Value pair naming a camera image-processing consumer thread and the CCD index it serves.
 */
namespace SysaLix.EVSLib
{
    /// <summary>
	/// 因检测引起相机图像相机线程消费者参数
	/// </summary>
	public struct ImageProcessConsumerThreadParam
    {
        /// <summary>
        /// CCD
        /// </summary>
        public int CcdIndex { get; set; }

        /// <summary>
        /// 相机线程名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Both values are stored exactly as given, and the name is not checked.
        /// </summary>
        public ImageProcessConsumerThreadParam(int index, string name)
        {
            CcdIndex = index;
            Name = name;
        }

    }
}
