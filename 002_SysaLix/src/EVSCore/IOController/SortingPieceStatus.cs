namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// State of the sorter, as the motion controller reports it; null when there is no sorter.
    /// </summary>
    public class SortingPieceStatus
    {
    }
}
