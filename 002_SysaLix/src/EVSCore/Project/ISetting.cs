namespace SysaLix.EVSCore.Project
{
    /// <summary>
    /// Marks a class as a project setting, stored by ProjectSettingType in the project's setting folder.
    /// </summary>
    public interface ISetting
    {
    }
}
