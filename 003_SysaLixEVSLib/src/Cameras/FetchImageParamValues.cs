/*
 * Plain value structs that carry camera fetch parameters. One holds a single-image request with
 * its trigger and preprocessing options. One pairs a camera index with a serial port. One pairs a
 * camera index with the index of one of its configurations.
 */
namespace SysaLix.EVSLib.Cameras
{
    /// <summary>
    /// Because this is a struct, default(FetchSingleImageParam) has AutoPreprocess false, while
    /// both constructors default it to true.
    /// </summary>
    public struct FetchSingleImageParam
    {
        /// <summary>
        /// 默认 0，此时采集图像 Sequence仓善，后续拍照对象出队列时赋予序号
        /// </summary>
        public long Sequence { get; set; }
        /// <summary>
        /// 相机索引
        /// </summary>
        public int CcdIndex { get; set; }
        /// <summary>
        /// 设置的相机参数索引，一个相机可以对应多个参数
        /// </summary>
        public int CcdConfigIndex { get; set; }
        /// <summary>
        /// 强制用软件触发，不通过 PLC 读信号
        /// </summary>
        public bool ForceSoftTrigger { get; set; }
        /// <summary>
        /// 图像获取后自动预处理
        /// </summary>
        public bool AutoPreprocess { get; set; }


        /// <summary>
        /// Delegates with sequence 0, the value that leaves numbering to the later dequeue step.
        /// </summary>
        public FetchSingleImageParam(int index, int ccdConfigIndex, bool forceSoftTrigger = false, bool autoPreprocess = true) :
            this(0, index, ccdConfigIndex, forceSoftTrigger, autoPreprocess)
        { }
        public FetchSingleImageParam(long sequence, int index, int ccdConfigIndex, bool forceSoftTrigger = false, bool autoPreprocess = true)
        {
            Sequence = sequence;
            CcdIndex = index;
            CcdConfigIndex = ccdConfigIndex;
            ForceSoftTrigger = forceSoftTrigger;
            AutoPreprocess = autoPreprocess;
        }

        public override string ToString()
        {
            // Indexes are shown 1-based, and the sequence is left out when it is not positive. For
            // example, sequence 0, CcdIndex 0 and CcdConfigIndex 2 give " CCD1-3" with a leading
            // space.
            return string.Format("{0} CCD{1}-{2}", Sequence > 0 ? Sequence.ToString() : "", CcdIndex + 1, CcdConfigIndex + 1);
        }
    }

    public struct FetchCommandParam
    {
        /// <summary>
        /// 相机索引
        /// </summary>
        public int CcdIndex { get; set; }

        /// <summary>
        /// 串口端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Both values are stored exactly as given, without range checks.
        /// </summary>
        public FetchCommandParam(int ccdindex, int port)
        {
            CcdIndex = ccdindex;
            Port = port;
        }
    }

    public struct FetchImageCameraConfigInfo
    {
        /// <summary>
        /// 相机索引
        /// </summary>
        public int CcdIndex { get; set; }

        /// <summary>
        /// 相机采集参数的组合相机参数的索引
        /// </summary>
        public int ConfigIndex { get; set; }

        public FetchImageCameraConfigInfo(int ccdIndex, int configIndex)
        {
            CcdIndex = ccdIndex;
            ConfigIndex = configIndex;
        }
    }
}
