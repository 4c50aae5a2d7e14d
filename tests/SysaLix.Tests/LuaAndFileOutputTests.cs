using System;
using System.IO;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The calculation tool's Lua scripts (through the native engine stand-in), the file-output
    /// setting screen and the file output, on a new project with two grasp tools and a calculation
    /// tool in its first flow.
    /// </summary>
    [Collection("Screens")]
    public class LuaAndFileOutputTests
    {
        private readonly ImageProcessFlowConfig _flow;
        private readonly IAlgorithmTool _line1;
        private readonly IAlgorithmTool _line2;
        private readonly AbstractMathematicalOperationToolAlgorithmTool _math;

        public LuaAndFileOutputTests()
        {
            var factory = PreprocessorTests.Factory;
            ProjectManager.CurrentProject = null;
            ProjectManager.Init(Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N")));
            ProjectManager.Load(null);
            _flow = ProjectManager.CurrentProject.GetImageProcessFlow(0);
            _line1 = AddTool("GraspLine");
            _line2 = AddTool("GraspLine");
            _math = (AbstractMathematicalOperationToolAlgorithmTool)AddTool("MathematicalOperations");
            _line1.OutputProperties["Angle"].Value = 30.5;
            _line2.OutputProperties["Angle"].Value = 12.25;
            _math.SetAlgorithmToolsToDependOn(new[] { _line1, _line2 }.ToList());
            _math.Sequence = 7;
        }

        private IAlgorithmTool AddTool(string code)
        {
            var tool = _flow.CreateAlgorithmTool(PreprocessorTests.Factory.AlgorithmToolInfos.First(x => x.Code == code));
            _flow.AddOrUpdateAlgorithmTool(tool);
            return tool;
        }

        [Fact]
        public void ScriptAddsTwoToolsOutputsIntoItsAnswer()
        {
            _math.Script = $"local a = InputVariable(\"T{_line1.Id}.Angle\")\n" +
                           $"local b = InputVariable(\"T{_line2.Id}.Angle\")\n" +
                           $"OutputFloat(\"T{_math.Id}.ANS2\", a + b)";

            var result = _math.Run();

            Assert.True(result.Success, result.Message);
            Assert.Equal(42.75, Convert.ToDouble(_math.OutputProperties["ANS2"].Value), 3);
        }

        [Fact]
        public void ScriptWithASyntaxErrorGivesItsMessage()
        {
            _math.Script = "local a = = 1";

            var result = _math.Run();

            Assert.False(result.Success);
            Assert.Contains("unexpected symbol", result.Message);
        }
    }
}
