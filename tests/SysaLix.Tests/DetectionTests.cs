/*
 * Runs the project's detection pipeline end to end, in-process. The constructor builds a new
 * project under a per-test temp folder. Its first flow gets a local-file camera on a folder
 * holding 1.bmp, which has a dark-to-bright edge at x = 22, and 2.bmp, which is a flat gray. The
 * flow also gets one GraspLine tool bound to a reference image made from 1.bmp. Each test adds
 * tools or settings, may reload the project with Restart, and then calls Detect, which collects
 * one result per trigger from detection notifications. Results are checked through the IO card,
 * statistics, saved image folders, a TCP peer and an FTP server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Camera.Default;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Notification.Data;
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib;
using SysaLix.EVSLib.Message;
using SysaLix.EVSLib.Notification;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.PlugIn;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using SysaLix.PluginCore.Plugin;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// Detection as the main window runs it, without the window: the default project's flow has a
    /// LocalFileCamera on a folder with a good image (an edge for its GraspLine) and a bad one
    /// (no edge); the cameras are set up, MainDetectMgr started and each CCD triggered.
    /// </summary>
    [Collection("Plugin")]
    public class DetectionTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per instance keeps each test's project, camera images and saved
        /// images apart from every other test's.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N"));
        private readonly string _cameraDir;
        /// <summary>
        /// Set once in the constructor and never reassigned, so after Restart it still points to
        /// the instance that was loaded first, while _flow points to the reloaded flow.
        /// </summary>
        private readonly ProjectConfig _project;
        private ImageProcessFlowConfig _flow;
        private readonly IReferenceImage _reference;

        public DetectionTests()
        {
            var factory = PreprocessorTests.Factory;
            // The IO test later takes the IO factory back from PluginManager to read the outputs
            // of the local card.
            PluginManager.Instance.RegisterFactory<ICameraControllerFactory>(new LocalCameraControllerFactory());
            PluginManager.Instance.RegisterFactory<IIOControllerFactory>(new LocalIOControllerFactory());
            // Clears the static current project before pointing the manager at this test's app
            // folder and loading. Restart does the same, then reads back CurrentProject.
            ProjectManager.CurrentProject = null;
            ProjectManager.Init(Path.Combine(_dir, "app"));
            ProjectManager.Load(null);
            _project = ProjectManager.CurrentProject;
            // SaveRawImage and SaveOKImage are what the first test's checks of the RawImages and
            // OKImages folders depend on.
            _project.SaveSetting(ProjectSettingType.Default, new ProjectSetting { SaveRawImage = true, SaveOKImage = true, DetectRefreshMode = 0 });

            _cameraDir = Directory.CreateDirectory(Path.Combine(_dir, "camera")).FullName;
            // Columns 0–21 are gray 30 and the rest are 220, giving one vertical edge at x = 22.
            // The GraspLine region at (20, 20), 30 × 30, is expected to find it at about 90°.
            var good = PreprocessorTests.Gray((x, y) => x < 22 ? 30 : 220);
            good.Save(Path.Combine(_cameraDir, "1.bmp"), ImageFormat.Bmp);
            // A flat 120 has no edge anywhere, so the GraspLine finds nothing and the second part
            // is judged NG.
            PreprocessorTests.Gray((x, y) => 120).Save(Path.Combine(_cameraDir, "2.bmp"), ImageFormat.Bmp);
            _flow = _project.GetImageProcessFlow(0);
            _flow.Camera = new LocalFileCamera { Id = Guid.NewGuid().ToString(), BaseDir = _cameraDir, Model = new PeripheralModel() };
            _flow.CameraConfigs.Add(new CameraConfig());
            // The reference image holds the same good bitmap. NewTool binds each new tool to it
            // through its Code.
            _reference = _flow.CreateReferenceImage();
            _reference.BitmapImage = good;
            _flow.AddReferenceImage(_reference);
            _flow.AddOrUpdateAlgorithmTool(GraspToolTests.Add(NewTool("GraspLine"), null, new GraspLineRoi { Location = new System.Drawing.PointF(20, 20), Width = 30, Height = 30 }));
            // Saved images land under the test folder. Dispose sets the folder back to empty,
            // since MainDetectMgr is static and shared by every test.
            MainDetectMgr.CustomizedImageFolder = Path.Combine(_dir, "images");
        }

        public void Dispose()
        {
            // Runs even when a test fails mid-run, so detection started by Detect is always
            // stopped before the next test starts it again.
            MainDetectMgr.Stop();
            MainDetectMgr.CustomizedImageFolder = string.Empty;
        }

        /// <summary>A tool of that code made by the flow, as 添加工具 makes it, on the flow's reference image.</summary>
        private IAlgorithmTool NewTool(string code)
        {
            // First throws if the factory has no tool info with that Code.
            IAlgorithmTool tool = _flow.CreateAlgorithmTool(PreprocessorTests.Factory.AlgorithmToolInfos.First(x => x.Code == code));
            tool.DetectionReferenceImageCode = _reference.Code;
            return tool;
        }

        /// <summary>Makes the camera's second part the first with a dark spot on its bright side.</summary>
        private void StainTheSecondPart() =>
            PreprocessorTests.Gray((x, y) => x < 22 || MeasurementToolTests.Box(28, 12, 33, 17)(x, y) ? 30 : 220).Save(Path.Combine(_cameraDir, "2.bmp"), ImageFormat.Bmp);

        /// <summary>The program started again: the project loaded anew from its files.</summary>
        private void Restart()
        {
            // Only what earlier calls stored under the app folder survives the reload. _flow is
            // then re-read from the new project.
            ProjectManager.CurrentProject = null;
            ProjectManager.Load(null);
            _flow = ProjectManager.CurrentProject.GetImageProcessFlow(0);
        }

        /// <summary>
        /// Starts detection and triggers the CCD once a part; gives each part's NG and its tools
        /// (the flow's tools as that part ran them), as they stand when the part is reported.
        /// </summary>
        internal static List<(bool IsNg, List<IAlgorithmTool> Tools)> Detect(int parts)
        {
            // The notification handler adds results from whatever thread raises the event, while
            // the test thread waits on TryTake with a timeout.
            var results = new BlockingCollection<(bool, List<IAlgorithmTool>)>();
            // The handler looks up the project result and flow 0's result by the event's Sequence
            // at the moment the event fires. The captured tool list is therefore the one that part
            // ran.
            var subscription = EventNotificationCenter.Subcribe<ObjectDetectionEventNotificationData>(e =>
                results.Add((MainDetectMgr.GetProjectDetection(e.Sequence).IsNG, MainDetectMgr.GetImageProcessFlowDetection(e.Sequence, 0).AlgorithmTools)));
            try
            {
                // Cameras are initialised before Start, in the order the main window uses.
                UiInteractionMgr.InitCameras();
                Assert.True(MainDetectMgr.Start());
                var list = new List<(bool, List<IAlgorithmTool>)>();
                for (int i = 0; i < parts; i++)
                {
                    // Each trigger is matched by its own wait of up to 10 s before the next
                    // trigger. As a result, list[i] is the i-th part, and a part that never
                    // reports fails with "no part detected".
                    Assert.True(MainDetectMgr.Trigger(0));
                    Assert.True(results.TryTake(out var result, 10000), "no part detected");
                    list.Add(result);
                }
                return list;
            }
            finally
            {
                // Unsubscribing in finally stops a failed test's handler from adding into its
                // collection during later tests. Detection itself is left running until Dispose.
                EventNotificationCenter.UnSubscribe(subscription);
            }
        }

        /// <summary>
        /// Polls every 20 ms for up to 30 s, then asserts the condition once more, so one that
        /// turns true right at the timeout still passes.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, string message)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition(), message);
        }

        [Fact]
        public void DetectsAGoodThenABadPartAndSendsTheirOutputs()
        {
            _project.SaveSetting(ProjectSettingType.IOControlSetting, new IOControlSetting
            {
                Ports = { new IOPortSetting { Port = 1, Mode = 1, Duration = 300 }, new IOPortSetting { Port = 2, Mode = 1, Duration = 300 } },
            });
            var ioOutput = new IOOutputSetting();
            // An OK part drives port 1 to level 1 and an NG part drives port 2 to level 1, both
            // for CCD 0, with ExecuteOutput on.
            ioOutput.OkSetting.Add(new IOOutputSettingPortItem { Is4Ok = true, Level = 1, Port = 1 });
            ioOutput.NgSetting.Add(new IOOutputSettingPortItem { Is4Ok = false, Level = 1, Port = 2 });
            ioOutput.SettingItems.Add(new IOOutputSettingItem { CcdIndex = 0, Mode = OutputTriggerMode.CCD, ExecuteOutput = true, Ok = "OK1", Ng = "NG1" });
            _project.SaveSetting(ProjectSettingType.IOOutput, ioOutput);
            Statistics statistics = null;
            // Keeps only the last statistics reported, which after both parts should cover the
            // whole run.
            var subscription = EventNotificationCenter.Subcribe<DetectRenderStatisticsNotificationData>(e => statistics = e.StatisticsInfo);
            // The output ports of the virtual card, watched while the parts run.
            var card = PluginManager.Instance.GetFactory<IIOControllerFactory>().GetController(null);
            var portsSet = new ConcurrentDictionary<int, bool>();
            bool watching = true;
            // Polls both ports every 2 ms and records each port ever read as 1. Entries are never
            // removed, so a port that has dropped back to 0 before the asserts still counts.
            var watcher = new Thread(() =>
            {
                while (watching)
                {
                    foreach (ushort port in new ushort[] { 1, 2 })
                    {
                        if (card.ReadOutput(port) == 1) portsSet[port] = true;
                    }
                    Thread.Sleep(2);
                }
            });
            watcher.Start();

            var parts = Detect(2);
            // The NG part comes last, so its port being seen means both outputs had their chance
            // to fire before the watcher is stopped.
            WaitFor(() => portsSet.ContainsKey(2), "NG port not set");
            watching = false;
            watcher.Join();
            EventNotificationCenter.UnSubscribe(subscription);

            Assert.False(parts[0].IsNg);
            // GraspToolTests.Output gives the first tool's Angle. An absolute value of 89–91
            // accepts the vertical edge reported as either +90° or −90°.
            Assert.InRange(Math.Abs(GraspToolTests.Output(parts[0].Tools[0], "Angle")), 89, 91);
            Assert.True(parts[1].IsNg);
            Assert.Equal(2, statistics.Total);
            Assert.Equal(1, statistics.NgCount);
            Assert.Equal(new[] { 1, 2 }, portsSet.Keys.OrderBy(x => x));
            string images = MainDetectMgr.CustomizedImageFolder;
            // Images may be written after the part is reported, so this polls until NGImages
            // exists and RawImages holds two files, one per part.
            WaitFor(() => Directory.Exists(Path.Combine(images, "NGImages")) && Directory.GetFiles(Path.Combine(images, "RawImages")).Length == 2, "images not saved");
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(images, "OKImages")));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(images, "NGImages")));
        }

        [Fact]
        public void AStainToolLimitedToNoStainPassesACleanPartAndFailsAStainedOne()
        {
            StainTheSecondPart();
            // MinSize 5 ignores specks smaller than that. With Count's high limit of 0, a single
            // counted stain in this region makes the part NG, which is what the spot on the second
            // part should cause.
            IAlgorithmTool stain = GraspToolTests.Add(NewTool("TotalStainArea"), null, MeasurementToolTests.Rect(31, 20, 14, 36));
            stain.InputProperties["MinSize"].Value = 5;
            stain.OutputProperties["Count"].HighLimit = 0;
            _flow.AddOrUpdateAlgorithmTool(stain);

            var parts = Detect(2);

            Assert.False(parts[0].IsNg);
            Assert.True(parts[1].IsNg);
        }

        [Fact]
        public void DetailComparisonJudgesThreePartsInARowAfterARestart()
        {
            // The third part is the first again.
            StainTheSecondPart();
            // With Count limited to 0, any difference the comparison counts against the reference
            // fails the part.
            IAlgorithmTool comparison = GraspToolTests.Add(NewTool("DetailComparison"), null, MeasurementToolTests.Rect(31, 20, 14, 36));
            comparison.OutputProperties["Count"].HighLimit = 0;
            _flow.AddOrUpdateAlgorithmTool(comparison);
            // Restart makes the run use the tools as reloaded from the project files, not the
            // objects built in this test.
            Restart();

            var parts = Detect(3);

            Assert.Equal(new[] { false, true, false }, parts.Select(x => x.IsNg));
        }

        [Fact]
        public void ATemplateCorrectionToolAndTheToolItMovesJudgePartsAfterARestart()
        {
            // Single throws unless the flow still holds only the constructor's GraspLine.
            IAlgorithmTool line = _flow.AlgorithmTools.Values.Single();
            IAlgorithmTool correction = GraspToolTests.Add(NewTool("PositionCorrectionByTemplateMatch"), null, MeasurementToolTests.Rect(20, 20, 16, 30), MeasurementToolTests.Rect(20, 20, 40, 40));
            _flow.AddOrUpdateAlgorithmTool(correction);
            // The line is updated in the flow again after being linked to the correction tool, so
            // the link is part of what Restart reloads.
            line.PositionCorrectionAlgorithmToolId = correction.Id;
            _flow.AddOrUpdateAlgorithmTool(line);
            Restart();

            var parts = Detect(3);

            Assert.Equal(new[] { false, true, false }, parts.Select(x => x.IsNg));
            // One template, registered once for the whole run, not once a part.
            var templateIds = parts.Select(x => x.Tools.Single(t => t.Id == correction.Id)).Select(t => t.GetType().GetProperty("TemplateID").GetValue(t));
            Assert.Single(templateIds.Distinct());
        }

        [Fact]
        public void SendsThePartResultsToTheNetworkPeer()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the
            // network setting.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _project.SaveSetting(ProjectSettingType.PeripheralNetwork, new NetworkSetting { IP = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port });
            try
            {
                Detect(2);
                // Detect has already returned, so the peer's connection may be waiting in the
                // listener's backlog until it is accepted here.
                using (var client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 5000;
                    var text = new StringBuilder();
                    var buffer = new byte[16];
                    // TCP can split the text across reads, so the loop reads until at least four
                    // characters have arrived. "OKNG" is the first part's result followed by the
                    // second's.
                    while (text.Length < 4)
                    {
                        text.Append(Encoding.UTF8.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length)));
                    }
                    Assert.Equal("OKNG", text.ToString());
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void UploadsTheSavedImagesToTheFtpServer()
        {
            // Binds port 0 to get a free port, then releases it for the FTP server. Another
            // process could take it in between.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            string ftpDir = Directory.CreateDirectory(Path.Combine(_dir, "ftp")).FullName;
            // Starts a pyftpdlib server with write access (-w), rooted at ftpDir, with a single
            // user.
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d {ftpDir} -u evs -P secret") { UseShellExecute = false });
            try
            {
                // A successful TCP connect means the server is accepting connections.
                WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } }, "FTP server not up");
                AppSetting.Instance.FTPSetting = new FTPInfo { Host = "127.0.0.1", Port = port, Username = "evs", Password = "secret", Dir = "/" };

                Detect(1);

                // Upload is checked by a file in ftpDir whose name ends in "-CCD0-0.png".
                WaitFor(() => Directory.GetFiles(ftpDir).Any(x => x.EndsWith("-CCD0-0.png")), "the saved images not uploaded");
            }
            finally
            {
                // Clears the FTP setting on the shared AppSetting so later tests upload nothing,
                // then kills the server.
                AppSetting.Instance.FTPSetting = new FTPInfo();
                server.Kill();
            }
        }

        /// <summary>
        /// Collects the title of every message shown. The queue is static because MessageCenter
        /// registers the provider by type, not by instance.
        /// </summary>
        private class TestMessageProvider : IMessageProvider
        {
            public static readonly ConcurrentQueue<string> Titles = new ConcurrentQueue<string>();

            public MessageMode Mode => MessageMode.Default;

            public void Show(MessageEventArgs message) => Titles.Enqueue(message.Title);

            public void Dispose()
            {
            }
        }

        [Fact]
        public void ACameraWithoutImagesIsReportedAndDetectionStillStops()
        {
            // With the camera folder empty, the camera has no image to give.
            foreach (string file in Directory.GetFiles(_cameraDir)) File.Delete(file);
            MessageCenter.Instance.Register<TestMessageProvider>();
            int detected = 0;
            var subscription = EventNotificationCenter.Subcribe<ObjectDetectionEventNotificationData>(e => detected++);

            UiInteractionMgr.InitCameras();
            // The camera error is reported through MessageCenter while the cameras initialise,
            // with a title containing "没有图像".
            WaitFor(() => TestMessageProvider.Titles.Any(x => x.Contains("没有图像")), "no error reported");
            Assert.True(MainDetectMgr.Start());
            // The trigger's result is not asserted, since the capture is expected to fail.
            MainDetectMgr.Trigger(0);
            // Gives the failed capture time to be processed before Stop is timed.
            Thread.Sleep(1000);
            var watch = Stopwatch.StartNew();
            MainDetectMgr.Stop();
            EventNotificationCenter.UnSubscribe(subscription);

            // Stop must return within 5 s even after a failed capture.
            Assert.InRange(watch.ElapsedMilliseconds, 0, 5000);
            // The failed capture is replaced by the gray error image, which is detected.
            Assert.Equal(1, detected);
            Assert.False(MainDetectMgr.IsStarted);
        }
    }
}
