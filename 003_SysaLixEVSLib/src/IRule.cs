namespace SysaLix.EVSLib
{
    /// <summary>
    /// 规则接口
    /// </summary>
    public interface IRule
    {
        /// <summary>
        /// 是否符合规则
        /// </summary>
        /// <param name="obj">被验证的对象</param>
        bool Validate(object obj);
    }
}
