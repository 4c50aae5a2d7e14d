/*
 * Checks that project data survives being written to disk and read back by fresh objects. The
 * first test saves a bar-code setting with a length rule and an IO output setting through one
 * ProjectSettingManager, then loads them through another manager on the same folder. The second
 * builds a project through the static ProjectManager with a second flow, a project setting and a
 * GraspLine tool with a changed input and gamma preprocessing. It then clears the current project,
 * rescans the folder and compares what it loads. Each test works in a new folder under the temp
 * path.
 */
using System;
using System.IO;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using SysaLix.PluginCore.Plugin;
using Xunit;

namespace SysaLix.Tests
{
    [Collection("Plugin")]
    public class ProjectTests
    {
        /// <summary>
        /// The GUID in its 32-digit "N" form gives every call its own folder, so the tests do not
        /// read each other's files.
        /// </summary>
        private static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SettingsSavedAreLoadedByAFreshManager()
        {
            string dir = NewTempDir();
            // The setting starts from whatever a manager loads for the empty folder, and is then
            // changed.
            var barCode = new ProjectSettingManager(dir).LoadSetting<BarCodeSetting>(ProjectSettingType.BarCode);
            barCode.Timeout4DetectionInMs = 1234;
            barCode.Rules = new IRule[] { new LengthRule { MinLength = 8, MaxLength = 12 } };
            var ioOutput = new IOOutputSetting { ExecuteOutput = false };
            // An NG item at level 2 on port 5. GetIOPort("NG2") below reads it back under that
            // name.
            ioOutput.NgSetting.Add(new IOOutputSettingPortItem { Is4Ok = false, Level = 2, Port = 5 });
            // Saving and loading use separate managers, so the read has to come from the files
            // rather than from one instance's memory.
            var saver = new ProjectSettingManager(dir);
            saver.SaveSetting(ProjectSettingType.BarCode, barCode);
            saver.SaveSetting(ProjectSettingType.IOOutput, ioOutput);

            var loader = new ProjectSettingManager(dir);
            var barCode2 = loader.LoadSetting<BarCodeSetting>(ProjectSettingType.BarCode);
            var ioOutput2 = loader.LoadSetting<IOOutputSetting>(ProjectSettingType.IOOutput);

            Assert.Equal(1234, barCode2.Timeout4DetectionInMs);
            // The single rule is checked by how it behaves: with MinLength 8, a 7-character code
            // fails and an 8-character one passes.
            var rule = Assert.IsType<LengthRule>(Assert.Single(barCode2.Rules));
            Assert.False(rule.Validate("1234567"));
            Assert.True(rule.Validate("12345678"));
            Assert.False(ioOutput2.ExecuteOutput);
            Assert.Equal(5, ioOutput2.GetIOPort("NG2"));
        }

        [Fact]
        public void ProjectIsCreatedSavedAndLoadedWithItsFlows()
        {
            string baseDir = NewTempDir();
            // Init points ProjectManager at the base folder, and Add registers the new project
            // there.
            ProjectManager.Init(baseDir);
            var project = ProjectManager.Create();
            Assert.True(ProjectManager.Add(project));
            var second = project.CreateProcessFlow();
            second.Name = "Bottom";
            // The new flow is put into ImageProcessFlowMap under its index here, and the keys 0
            // and 1 are expected back after loading.
            project.ImageProcessFlowMap.Add(second.Index, second);
            project.SaveSetting(ProjectSettingType.Default, new ProjectSetting { PenWidth = 7 });
            project.Save();

            // A tool made by the plug-in's factory through the flow, an input and its preprocessing changed.
            PluginManager.Instance.LoadPlugins();
            var factory = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>();
            var flow = project.GetImageProcessFlow(0);
            // The tool is created through flow 0 from the factory's GraspLine info.
            var tool = flow.CreateAlgorithmTool(factory.AlgorithmToolInfos.First(x => x.Code == "GraspLine"));
            tool.InputProperties["ReverseNgResult"].Value = true;
            var gamma = factory.GetPreprocessor("GammaCorrection");
            gamma.InputProperties["Gamma"].Value = 2f;
            tool.Preprocessors.AddPreprocessors(new[] { gamma });
            // The tool is added only after its input and preprocessing have been changed, so the
            // stored tool carries both changes.
            Assert.True(flow.AddOrUpdateAlgorithmTool(tool));

            // A fresh scan of the folder, as at the next start.
            ProjectManager.CurrentProject = null;
            // CurrentProject is cleared and the folder scanned again, so Load has to build the
            // project from the files.
            ProjectManager.Init(baseDir);
            ProjectManager.Load(project.Name);
            var loaded = ProjectManager.CurrentProject;

            Assert.NotSame(project, loaded);
            Assert.Equal(project.Name, loaded.Name);
            Assert.Equal(new[] { 0, 1 }, loaded.ImageProcessFlowMap.Keys.ToArray());
            Assert.Equal("Bottom", loaded.GetImageProcessFlow(1).Name);
            // Each loaded flow must point back to the loaded project, not to the original one.
            Assert.Same(loaded, loaded.GetImageProcessFlow(1).Project);
            var loadedTool = loaded.GetImageProcessFlow(0).GetAlgorithmTool(tool.Id);
            Assert.Equal("GraspLine", loadedTool.GetType().Name);
            // ParseBool reads the flag whatever type it comes back as.
            Assert.True(loadedTool.InputProperties["ReverseNgResult"].Value.ParseBool());
            // Exactly the regions it stored, none of those its class starts with beside them.
            Assert.Equal(((ICanvasToolRequired)tool).CanvasTools.Select(x => x.Id), ((ICanvasToolRequired)loadedTool).CanvasTools.Select(x => x.Id));
            var loadedGamma = Assert.Single(loadedTool.Preprocessors.Processors);
            // Convert.ToSingle accepts the gamma whatever numeric type the loaded value has.
            Assert.Equal(2f, Convert.ToSingle(loadedGamma.InputProperties["Gamma"].Value));
            // Every alias of the project setting names one file.
            Assert.Equal(7, loaded.LoadSetting<ProjectSetting>(ProjectSettingType.SystemSetting).PenWidth);
        }
    }
}
