namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// An IO card that also drives axes: the turntable, its sorter and blow-off valves.
    /// </summary>
    public interface IMotionController : IIOController
    {
        /// <summary>
        /// Moves an axis by distance pulses.
        /// </summary>
        bool DistanceMove(IOAxisMoveSetting setting, int axisNo, int distance, int startPosition, bool relative);

        bool ContinuousMove(IOAxisMoveSetting setting, int axisNo, bool wait);

        bool Stop(int axisNo, bool servoOff, int stopMode);

        bool SortingInit(IOSortingSetting sorting, int axisNo, int moveDir, bool reset);

        bool SortingStart();

        bool SortingClose();

        SortingPieceStatus GetSortingStatus();

        /// <summary>
        /// Fires the blow-off valve on an output port.
        /// </summary>
        bool TriggerBlow(ushort port);
    }
}
