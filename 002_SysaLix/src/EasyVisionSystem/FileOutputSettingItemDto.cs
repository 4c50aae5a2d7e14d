/*
 * One row of the file-output settings, held as plain settable properties with no logic of their
 * own.
 */
namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// 文件输出设置的一行：一个Lua节点，勾选后作为输出文件的一列
    /// </summary>
    public class FileOutputSettingItemDto
    {
        public string Id { get; set; }

        public string ParentId { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public bool ExecuteOutput { get; set; }

        public int Sequence { get; set; }

        /// <summary>
        /// 属性节点（叶子），只有它们会被保存
        /// </summary>
        public bool IsPropertyNode { get; set; }
    }
}
