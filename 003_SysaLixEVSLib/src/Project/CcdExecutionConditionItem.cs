using Newtonsoft.Json;

namespace SysaLix.EVSLib.Project
{
    /// <summary>
    /// One CCD that a conditional flow waits for, and the result it must have.
    /// </summary>
    public class CcdExecutionConditionItem
    {
        public int CcdIndex { get; set; }

        [JsonIgnore]
        public int ReadableCcdIndex => CcdIndex + 1;

        /// <summary>
        /// True: run only when that CCD is OK; false: run only when it is NG.
        /// </summary>
        public bool ExecuteIfOk { get; set; } = true;
    }
}
