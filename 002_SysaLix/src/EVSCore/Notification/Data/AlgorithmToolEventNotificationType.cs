namespace SysaLix.EVSCore.Notification.Data
{
    public enum AlgorithmToolEventNotificationType
    {
        /// <summary>
        /// The tool has run and its overall OK/NG is known.
        /// </summary>
        AlgorithmToolOverallIsNgCalculated = 0,
    }
}
