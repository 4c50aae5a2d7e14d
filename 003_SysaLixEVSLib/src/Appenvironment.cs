/*
 * Declares an AppEnvironment class whose only member, Clean, has an empty body.
 */
using SysaLix.EVSCore.Project;
using SysaLix.Log;
using SysaLix.EVSCore.Camera;

namespace SysaLix.EVSLib
{
    public class AppEnvironment
    {
        public static void Clean()
        {
        }
    }
}
