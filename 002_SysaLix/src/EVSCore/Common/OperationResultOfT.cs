namespace SysaLix.EVSCore.Common
{
    /// <summary>
    /// An operation result that also carries the data the operation produced.
    /// </summary>
    public class OperationResult<T> : OperationResult
    {
        public T Data { get; set; }
    }
}
