namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// Parameters of the turntable sorter, handed to the motion controller as they are.
    /// </summary>
    public class IOSortingSetting
    {
    }
}
