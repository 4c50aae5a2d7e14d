namespace SysaLix.EasyVisionSystem.Dtos
{
    /// <summary>
    /// 命名空间键值对
    /// </summary>
    public class NameValueDto : NameValueDto<int>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public NameValueDto(string name, int value) : base(name, value)
        {
        }
    }

    /// <summary>
    /// 命名空间键值对
    /// </summary>
    public class NameValueDto<T>
    {
        /// <summary>
        /// 命名空间
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 数值
        /// </summary>
        public T Value { get; set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        public NameValueDto(string name, T value)
        {
            // The non-generic NameValueDto fixes T to int, for name-to-number lists such as combo
            // items.
            Name = name;
            Value = value;
        }
    }
}
