using SysaLix.EVSCore.Project;

namespace SysaLix.EVSCore.Light
{
    /// <summary>
    /// The light controller of the project.
    /// </summary>
    public class LightControllerSetting : ISetting
    {
        /// <summary>
        /// Id the light controller factory knows the controller by.
        /// </summary>
        public string Id { get; set; }
    }
}
