/*
 * Runs a user-written Lua script as one step of the tool chain and exposes three results that the
 * script can fill. DoRun first calls EVSDataMgr.SetAlgorithmToolLuaVariable with this tool, then
 * runs Script under a name taken from Sequence, then calls EVSDataMgr.UpdateAlgorithmToolProperty.
 * The script's work therefore happens between those two calls. No inputs are declared, and the
 * outputs are a string, an int and a double.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.ScriptLua;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.MathematicalOperations
{
    [AlgorithmToolAttribute("MathematicalOperation", "MathematicalOperations", "数值计算", "通过脚本调用其他算法工具的信息来获得自定义结果", 999, true)]
    [JsonSerializeFlag("5546797d-5d66-411f-bb10-5631bbf138f4")]
    public class MathematicalOperations : AbstractMathematicalOperationToolAlgorithmTool
    {
        #region props
        /// <summary>
        /// 输出属性集合
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty
            {
                // Other code looks these outputs up by their Code values, and each of the three
                // slots has a different ValueType. Renaming a code changes the key a script or a
                // judge condition has to use.
                Code="ANS0",
                Name="ANS0",
                Description="自定义结果0",
                ValueType=PropertyValueType.String,
                IsJudgeCondition=true
            },
            new OutputProperty
            {
                Code="ANS1",
                Name="ANS1",
                Description="自定义结果1",
                ValueType=PropertyValueType.Int,
                IsJudgeCondition=true
            },
            new OutputProperty
            {
                Code="ANS2",
                Name="ANS2",
                Description="自定义结果2",
                ValueType=PropertyValueType.Double,
                IsJudgeCondition=true
            },
        };

        public override InputProperty[] GetInputProperties()
        {
            // This returns an empty array rather than null, so callers can enumerate it without a
            // null check.
            return new InputProperty[] { };
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }



        #endregion

        protected override OperationResult DoRun(bool editMode = false)
        {
            EVSDataMgr.SetAlgorithmToolLuaVariable(this);
            string msg = "";
            // A null Script runs as an empty string. The call fills msg through ref, and msg
            // becomes Message, while the boolean return becomes Success.
            var optResult = ScriptLua.ExecuteScript(Sequence.ToString(), this.Script ?? "", ref msg);
            // This runs whether optResult is true or false, so properties are pulled back even
            // after a failed script.
            EVSDataMgr.UpdateAlgorithmToolProperty(this);
            // Code is always "0", so only Success and Message reflect how the script ended.
            return new OperationResult
            {
                Success = optResult,
                Code = "0",
                Message = msg
            };
        }
    }
}
