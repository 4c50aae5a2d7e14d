/*
 * Key choice for automatic detection. SpaceOrEnter (3) is numerically Space (1) | Enter (2).
 */
namespace SysaLix.EVSLib.Settings
{
    public enum Keys4AutoDetect
    {
        None = 0,
        Space = 1,
        Enter = 2,
        SpaceOrEnter = 3,
    }
}
