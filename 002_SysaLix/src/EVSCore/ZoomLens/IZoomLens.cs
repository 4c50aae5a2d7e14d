namespace SysaLix.EVSCore.ZoomLens
{
    /// <summary>
    /// A zoom lens device.
    /// </summary>
    public interface IZoomLens
    {
        string Id { get; }

        string LastError { get; }

        void Config(ZoomLensSetting setting);

        bool Init();

        /// <summary>
        /// Starts the move and returns at once.
        /// </summary>
        bool GoToAsync(int position);

        /// <summary>
        /// Moves to position; waits for the end of the move unless async is true.
        /// </summary>
        bool GoTo(int position, bool async);

        /// <summary>
        /// Non-zero while the lens moves.
        /// </summary>
        int IsMoving();

        int GetPosition();
    }
}
