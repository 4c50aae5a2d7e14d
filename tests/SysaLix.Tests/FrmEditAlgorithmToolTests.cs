/*
 * Tests the algorithm-tool editor without a dialog loop. NewGraspLineTool loads a fresh project
 * and builds the tool, and Show opens the editor modelessly. The tests then reach private buttons,
 * fields and methods by reflection with Field and Call, feed mouse events to the canvas with Drag,
 * and answer modal message boxes through Answer's timer. Covered cases are default regions,
 * drawing and running a ROI, preprocessor preview, colour picking, and the messages for a failed
 * run or a missing reference image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SysaLix.EasyCanvas;
using SysaLix.EasyVisionSystem;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EasyVisionSystem.UserControls;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSLib.Settings;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The tool editor with a GraspLine tool of a new project, shown (never as a dialog) under
    /// Xvfb and driven as its panels and its canvas drive it.
    /// </summary>
    [Collection("Screens")]
    public class FrmEditAlgorithmToolTests
    {
        /// <summary>A GraspLine tool in the first flow; its reference image is dark left of x = 22.</summary>
        internal static IAlgorithmTool NewGraspLineTool(bool withReferenceImage, string code = "GraspLine")
        {
            var factory = PreprocessorTests.Factory;
            ProjectManager.CurrentProject = null;
            // Each call loads a new project in its own GUID temp folder, so tools from earlier
            // tests are never in the flow.
            ProjectManager.Init(Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N")));
            ProjectManager.Load(null);
            var flow = ProjectManager.CurrentProject.GetImageProcessFlow(0);
            var tool = flow.CreateAlgorithmTool(factory.AlgorithmToolInfos.First(x => x.Code == code));
            tool.CcdIndex = flow.Index;
            if (withReferenceImage)
            {
                var reference = flow.CreateReferenceImage();
                reference.BitmapImage = PreprocessorTests.Gray((x, y) => x < 22 ? 30 : 220);
                flow.AddReferenceImage(reference);
                tool.DetectionReferenceImageCode = reference.Code;
                // Both the Code and the object are set, so the editor can use the reference image
                // without looking it up.
                tool.DetectionReferenceImage = reference;
            }
            flow.AddOrUpdateAlgorithmTool(tool);
            return tool;
        }

        /// <summary>
        /// Looks only at private or protected instance fields of the runtime type. A private field
        /// declared on a base class is not found, and the cast of null then throws.
        /// </summary>
        internal static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Used to invoke protected handlers such as OnMouseDown and private methods such as
        /// ShowPopupForms, bypassing real window input.
        /// </summary>
        private static void Call(object owner, string name, params object[] args) =>
            owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);

        /// <summary>A left-button press or drag on the canvas between two image points.</summary>
        private static void Drag(CanvasBase canvas, PointF from, PointF to)
        {
            // Zooming in by 4 first makes view points lie further apart, so truncating them to int
            // moves the image point less.
            canvas.ZoomAt(4f, PointF.Empty);
            var a = canvas.ViewPort.ToViewPoint(from);
            var b = canvas.ViewPort.ToViewPoint(to);
            // Down with one click, a move with the button held, then up at the end point. With
            // equal points this is a plain click.
            Call(canvas, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)a.X, (int)a.Y, 0));
            Call(canvas, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, (int)b.X, (int)b.Y, 0));
            Call(canvas, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)b.X, (int)b.Y, 0));
        }

        /// <summary>The tool's line-grasp region drawn on the canvas across the edge, from (6, 6) to (36, 34).</summary>
        private static CanvasBase DrawGraspLine(FrmEditAlgorithmTool form, IAlgorithmTool tool)
        {
            var canvas = UiExtentions.FindControl<CanvasBase>(form, true);
            // The new region reuses the first canvas tool's Id, so the drawing replaces that
            // region instead of adding another.
            var roiId = ((ICanvasToolRequired)tool).CanvasTools[0].Id;
            // The ROI manager (gallery item 1) starts the drawing as a change of the region's shape does.
            Call(form, "ShowPopupForms", 1);
            EventNotificationCenter.Publish(new RoiToolDrawBeginEventNotificationData
            {
                AlgorithmTool = tool,
                NewToolInfo = new CanvasToolInfo(new GraspLineRoi(), roiId) { CanvasToolType = CanvasToolType.GraspLine },
            });
            Drag(canvas, new PointF(6, 6), new PointF(36, 34));
            return canvas;
        }

        /// <summary>Does <paramref name="open"/>, which shows a modal window, and hands that window to <paramref name="answer"/>, which closes it.</summary>
        internal static void Answer(Action open, Action<Form> answer)
        {
            // A WinForms timer ticks from the message loop that the modal window's ShowDialog
            // runs, so the tick can find the window while open() is still blocked. If no modal
            // window appears, open returns and the timer is just disposed.
            var timer = new Timer { Interval = 200 };
            // open waits for the modal window: a timer finds it meanwhile.
            timer.Tick += (s, e) =>
            {
                var modal = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal);
                if (modal == null) return;
                timer.Stop();
                answer(modal);
            };
            timer.Start();
            open();
            timer.Dispose();
        }

        /// <summary>The editor of that input or output condition (its Tag).</summary>
        internal static BaseEdit Editor(Control owner, string tag) =>
            owner.Controls.Cast<Control>().Select(x => x is BaseEdit edit && Equals(edit.Tag, tag) ? edit : Editor(x, tag)).FirstOrDefault(x => x != null);

        private static FrmEditAlgorithmTool Show(IAlgorithmTool tool)
        {
            var form = new FrmEditAlgorithmTool(tool);
            // Show, not ShowDialog, so the test keeps control. DoEvents lets the form finish
            // loading.
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void ANewToolWhoseClassGivesNoRegionsOpensWithTheDetectionRectangle()
        {
            var tool = NewGraspLineTool(false, "EdgePosition");
            using (Show(tool))
            {
                // The editor gives the tool exactly one region, a SetRectRoi.
                Assert.IsType<SetRectRoi>(((ICanvasToolRequired)tool).CanvasTools.Single().RoiData);
            }
        }

        [Fact]
        public void ASearchRegionShowsOnTheCanvas()
        {
            var tool = NewGraspLineTool(false, "FlawOnCurve");
            using (var form = Show(tool))
            {
                var search = ((ICanvasToolRequired)tool).CanvasTools.Single(x => x.RoiMode == CanvasToolMode.Search);

                // Canvas objects carry the region's Id as their Tag, which is how the search
                // region is matched on the search layer.
                Assert.Contains(UiExtentions.FindControl<CanvasBase>(form, true).GetLayer(RoiCanvasConst.RoiSearchLayerName).Objects, x => Equals(x.Tag, search.Id));
            }
        }

        [Fact]
        public void ARoiDrawnOnTheCanvasIsRunAndKeptOnOk()
        {
            var tool = NewGraspLineTool(true);
            using (var form = Show(tool))
            {
                var canvas = DrawGraspLine(form, tool);

                var roi = Assert.Single(((ICanvasToolRequired)tool).CanvasTools).RoiData;
                Assert.IsType<GraspLineRoi>(roi);
                // The ranges are ±2 around 21 and 30, which are the drag's x midpoint (6 + 36) / 2
                // and its x span 36 − 6.
                Assert.InRange(roi.Location.X, 19, 23);
                Assert.InRange(roi.Width, 28, 32);

                Field<SimpleButton>(form, "btnRunDetect").PerformClick();
                // The region crosses the vertical edge at x = 22, so the measured angle is about
                // 90° either way round.
                Assert.InRange(Math.Abs(Convert.ToDouble(tool.OutputProperties["Angle"].Value)), 89, 91);
                Assert.Equal("OK", Field<LabelControl>(form, "lResult").Text);
                // After the run the canvas shows the found line over the region.
                Assert.Contains(canvas.GetLayer("layer_result_3").Objects, x => x.Disable);

                Field<SimpleButton>(form, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                // Pressing OK gives the tool a thumbnail and leaves the same instance stored in
                // flow 0.
                Assert.NotNull(tool.ThumbIcon);
                Assert.Same(tool, ProjectManager.CurrentProject.GetImageProcessFlow(0).GetAlgorithmTool(tool.Id));
            }
        }

        [Fact]
        public void APreprocessorAddedInThePopupIsPreviewedOnTheCanvas()
        {
            var tool = NewGraspLineTool(true);
            using (var form = Show(tool))
            using (var popup = new FrmPopupPreprocessor())
            {
                var canvas = UiExtentions.FindControl<CanvasBase>(form, true);
                // The popup edits the tool's own processor list, so an added preprocessor is the
                // one the preview applies.
                popup.Preprocessors = tool.Preprocessors.Processors;
                popup.Show();
                Application.DoEvents();
                // The card 灰度反相 (255 − gray) is picked and added, as its add button does.
                Field<SimpleButton>(popup, "btnAddYCL").PerformClick();
                // Selecting the item in the card list is what the add-menu button then acts on.
                UiExtentions.FindControl<ListView>(Field<Control>(popup, "gridPreProcessor"), true).Items.Cast<ListViewItem>().Single(x => x.Text == "灰度反相").Selected = true;
                Field<SimpleButton>(popup, "btnAddYClMenu").PerformClick();
                Assert.Single(popup.Preprocessors);

                Field<SimpleButton>(popup, "btnPreview").PerformClick();
                // The reference image's dark 30 left of x = 22 is shown inverted.
                Assert.Equal(255 - 30, ((Bitmap)canvas.Image).GetPixel(5, 5).R);
            }
        }

        [Fact]
        public void AColourPickedOnTheCanvasReachesTheColourPicker()
        {
            var tool = NewGraspLineTool(true);
            using (var form = Show(tool))
            {
                var canvas = UiExtentions.FindControl<CanvasBase>(form, true);
                // Popup index 2 opens the colour picker, which the form keeps in
                // _colorPickerModalForm.
                Call(form, "ShowPopupForms", 2);
                var picker = Field<ColorPickerModal>(form, "_colorPickerModalForm");
                Field<ComboBoxEdit>(picker, "cmbColorPicWay").SelectedIndex = 1;
                Field<SimpleButton>(picker, "btnPicColor").PerformClick();
                // A zero-length drag at (5.5, 5.5) is a click inside the dark area left of x = 22,
                // whose gray is 30.
                Drag(canvas, new PointF(5.5f, 5.5f), new PointF(5.5f, 5.5f));

                Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), Field<ColorEdit>(picker, "colorPicked").Color.ToArgb());
                // The picked colour must reach both the picker's editor and the tool's
                // ColorPickUpInfo.
                Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), tool.ColorPickUpInfo.PickUpPointRGB.ToArgb());
            }
        }

        [Fact]
        public void ARunThatFindsNothingAfterOneThatMeasuredIsNg()
        {
            var tool = NewGraspLineTool(true);
            using (var form = Show(tool))
            {
                var run = Field<SimpleButton>(form, "btnRunDetect");
                DrawGraspLine(form, tool);
                run.PerformClick();
                Assert.Equal("OK", Field<LabelControl>(form, "lResult").Text);
                // 浓淡差 above the edge's: the next run finds no edge.
                Editor(form, "ContrastThreshold_0").EditValue = 255;
                string shown = null;
                // The failed run shows a modal message box. Its text is read from the private
                // msgbox_text and the box is closed so PerformClick returns.
                Answer(run.PerformClick, box => { shown = Field<string>(box, "msgbox_text"); box.Close(); });

                Assert.StartsWith("检测失败", shown);
                Assert.Equal("NG", Field<LabelControl>(form, "lResult").Text);
            }
        }

        [Fact]
        public void ARunWithoutAReferenceImageAsksForOne()
        {
            var tool = NewGraspLineTool(false);
            using (var form = Show(tool))
            {
                string shown = null;
                Answer(Field<SimpleButton>(form, "btnRunDetect").PerformClick, box => { shown = Field<string>(box, "msgbox_text"); box.Close(); });

                Assert.Equal("请选择基准图像!", shown);
                // With no reference image the run stops before judging, so the result label stays
                // empty, with null treated as empty.
                Assert.Equal(string.Empty, Field<LabelControl>(form, "lResult").Text ?? string.Empty);
            }
        }
    }
}
