namespace SysaLix.EVSCore.Common
{
    /// <summary>
    /// The outcome of an operation: whether it succeeded, a message for the user and an optional code.
    /// </summary>
    public class OperationResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public string Code { get; set; }
    }
}
