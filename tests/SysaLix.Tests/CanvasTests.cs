/*
 * Tests the image canvas as the user drives it. TestCanvas is a 240×240 canvas over a black
 * 100×100 image. It exposes the protected mouse and key handlers and renders the control into a
 * bitmap. The tests check that objects paint at their image coordinates under zoom, that dragging
 * a handle and the pickers and creation tools map screen points back to image points, and that the
 * distance and angle markers paint their text through a render target drawing into a Graphics.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EasyCanvas.RawShape;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSLib.Canvas;
using SysaLix.EVSLib.Canvas.Markers;
using SysaLix.EVSLib.Canvas.Tools;
using SysaLix.EasyVisionSystem.AppCode;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The image canvas (SysaLix.EasyCanvas) with the program's canvas objects, markers and
    /// pickers: painted onto a bitmap and driven with mouse and key events as the user drives it.
    /// </summary>
    [Collection("Screens")]
    public class CanvasTests
    {
        /// <summary>The canvas with its mouse and key events reachable from a test.</summary>
        private class TestCanvas : CanvasBase
        {
            public TestCanvas()
            {
                // The control is larger than the image, so at zoom 2 the whole 200-pixel view
                // still fits inside the render.
                Size = new Size(240, 240);
                // A black image lets strokes be found by their exact colour.
                Image = new Bitmap(100, 100);
                using (var g = Graphics.FromImage(Image))
                {
                    g.Clear(Color.Black);
                }
            }

            /// <summary>
            /// The coordinates are cast to int, which truncates them; the tests pass whole numbers.
            /// </summary>
            public void Down(float x, float y) => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0));

            public void Move(float x, float y) => OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (int)x, (int)y, 0));

            public void Up(float x, float y) => OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0));

            public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));

            public Bitmap Render()
            {
                var bitmap = new Bitmap(Width, Height);
                // DrawToBitmap paints the control as shown, with its objects and current zoom.
                DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
                return bitmap;
            }
        }

        /// <summary>Whether a pixel within 1 of (x, y) has the colour.</summary>
        private static bool HasColorNear(Bitmap bitmap, int x, int y, Color color)
        {
            // Callers keep (x, y) at least one pixel inside the bitmap, as GetPixel throws outside
            // it.
            for (var dy = -1; dy <= 1; dy++)
            for (var dx = -1; dx <= 1; dx++)
            {
                // ToArgb compares the colour values only, so a named colour matches the same ARGB
                // value read back from a pixel.
                if (bitmap.GetPixel(x + dx, y + dy).ToArgb() == color.ToArgb())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The pixels where the predicate holds that are mostly of one channel set (text is smoothed).</summary>
        private static int CountColor(Bitmap bitmap, Color color, Func<int, int, bool> where)
        {
            var count = 0;
            for (var y = 0; y < bitmap.Height; y++)
            for (var x = 0; x < bitmap.Width; x++)
            {
                var pixel = bitmap.GetPixel(x, y);
                // Each channel must be within 100 of the target, and the channel sum must exceed
                // 200, so dim smoothed edges against black are not counted.
                if (where(x, y) && Math.Abs(pixel.R - color.R) < 100 && Math.Abs(pixel.G - color.G) < 100 && Math.Abs(pixel.B - color.B) < 100
                    && pixel.R + pixel.G + pixel.B > 200)
                {
                    count++;
                }
            }
            return count;
        }

        [Fact]
        public void ObjectsArePaintedWhereTheirImageCoordinatesSayAtTwoZoomLevels()
        {
            using (var canvas = new TestCanvas())
            {
                // At zoom 1, screen points equal image points, so the red line along y = 10 is
                // found at (50, 10).
                var line = new LineObject { Point1 = new PointF(10, 10), Point2 = new PointF(90, 10), Color = Color.Red };
                // The lime outline is looked for at x 30, that is the centre 50 less half the
                // width of 40.
                var grasp = (GraspLineObject)ToolHelper.CreateToolItem(CanvasToolType.GraspLine);
                grasp.Location = new PointF(50, 50);
                grasp.Width = 40;
                grasp.Height = 20;
                grasp.Color = Color.Lime;
                var circle = (GraspCircleObject)ToolHelper.CreateToolItem(CanvasToolType.GraspCircle);
                // The blue outline is looked for at (60, 80), the outer radius to the right of the
                // centre.
                circle.Location = new PointF(50, 80);
                circle.OuterRadius = 10;
                circle.InnerRadius = 5;
                circle.Color = Color.Blue;
                foreach (var roiObject in new RoiObject[] { line, grasp, circle })
                {
                    // A 3-pixel stroke makes sure the ±1 neighbourhood of HasColorNear meets the
                    // line.
                    roiObject.Style.Stroke.StrokeWidth = 3;
                    canvas.AddObject("layer_roi_0", roiObject);
                }

                using (var bitmap = canvas.Render())
                {
                    Assert.True(HasColorNear(bitmap, 50, 10, Color.Red));
                    Assert.True(HasColorNear(bitmap, 30, 50, Color.Lime));
                    Assert.True(HasColorNear(bitmap, 60, 80, Color.Blue));
                }

                // Zooming by 2 about the origin sends an image point (x, y) to (2x, 2y). The line
                // moves to y = 20, and (30, 50) moves to (60, 100). The circle's outer radius
                // moves to (120, 160) and its inner radius, at (55, 80), moves to (110, 160).
                canvas.ZoomAt(2, PointF.Empty);
                using (var bitmap = canvas.Render())
                {
                    Assert.True(HasColorNear(bitmap, 100, 20, Color.Red));
                    Assert.False(HasColorNear(bitmap, 50, 10, Color.Red));
                    Assert.True(HasColorNear(bitmap, 60, 100, Color.Lime));
                    Assert.True(HasColorNear(bitmap, 120, 160, Color.Blue));
                    Assert.True(HasColorNear(bitmap, 110, 160, Color.Blue));
                }
            }
        }

        [Fact]
        public void DraggingALineEndHandleMovesThatEndInImageCoordinates()
        {
            using (var canvas = new TestCanvas())
            {
                var line = new LineObject { Point1 = new PointF(10, 10), Point2 = new PointF(50, 10) };
                canvas.AddObject("layer_roi_0", line);
                // At zoom 2 the line runs on screen from (20, 20) to (100, 20).
                canvas.ZoomAt(2, PointF.Empty);
                RoiObject changed = null;
                canvas.ObjectChanged += (s, e) => changed = e.Value;

                // A click on the line selects it, which shows its handles.
                canvas.Down(60, 20);
                // The click at (60, 20) is image point (30, 10), on the line.
                canvas.Up(60, 20);
                Assert.Same(line, canvas.SelectedObject);

                // Pressing at (100, 20) takes Point2's handle at image (50, 10). Releasing at
                // (120, 60) puts it at image (60, 30); Point1 stays put and ObjectChanged reports
                // the line.
                canvas.Down(100, 20);
                canvas.Move(110, 40);
                canvas.Move(120, 60);
                canvas.Up(120, 60);

                Assert.Equal(new PointF(60, 30), line.Point2);
                Assert.Equal(new PointF(10, 10), line.Point1);
                Assert.Same(line, changed);
            }
        }

        [Fact]
        public void PointPickerReportsTheImagePointAndEscCancels()
        {
            using (var canvas = new TestCanvas())
            {
                var picker = new PointPicker();
                // The tool must be added before SetCurrentTool can select it by name.
                canvas.AddTool(picker);
                canvas.SetCurrentTool("PointPicker");
                canvas.ZoomAt(2, PointF.Empty);
                // After the zoom the view is panned by (10, 20), so the screen point (50, 60) maps
                // to ((50 − 10) / 2, (60 − 20) / 2) = (20, 20).
                canvas.Pan(10, 20);
                PointF? picked = null;
                var cancelled = false;
                picker.PointPicked += (s, e) => picked = e.Value;
                picker.Canceled += (s, e) => cancelled = true;

                canvas.Down(50, 60);
                // Escape raises Canceled after the point has already been reported.
                canvas.Key(Keys.Escape);

                Assert.Equal(new PointF(20, 20), picked);
                Assert.True(cancelled);
            }
        }

        [Fact]
        public void RectPickerReportsTheRectangleOfTwoClicks()
        {
            using (var canvas = new TestCanvas())
            {
                var picker = new RectPicker();
                canvas.AddTool(picker);
                canvas.SetCurrentTool(nameof(RectPicker));
                canvas.ZoomAt(2, PointF.Empty);
                RectangleF? picked = null;
                picker.RectPicked += (s, e) => picked = e.Value;

                // The first press fixes one corner and the second finishes the rectangle, with no
                // release needed. The screen points (20, 20) and (60, 40) are image (10, 10) and
                // (30, 20), so the rectangle is 20 × 10.
                canvas.Down(20, 20);
                canvas.Move(60, 40);
                canvas.Down(60, 40);

                Assert.Equal(new RectangleF(10, 10, 20, 10), picked);
            }
        }

        [Fact]
        public void CreationToolsAddObjectsInImageCoordinatesAndAnEmptyMaskIsNone()
        {
            using (var canvas = new TestCanvas())
            {
                // Both creators are added first; each is then chosen by name before its drawing.
                canvas.AddTool(new LineCreator());
                canvas.AddTool(new RectMaskCreator());
                canvas.ZoomAt(2, PointF.Empty);

                canvas.SetCurrentTool("LineCreator");
                // Two presses make the line, from screen (20, 20) and (80, 40) to image (10, 10)
                // and (40, 20).
                canvas.Down(20, 20);
                canvas.Move(80, 40);
                canvas.Down(80, 40);
                canvas.SetCurrentTool("RectMaskCreator");
                // The drag from (100, 100) to (140, 120) spans image (50, 50) to (70, 60), giving
                // a centre of (60, 55) and a size of 20 × 10.
                canvas.Down(100, 100);
                canvas.Move(140, 120);
                canvas.Up(140, 120);
                // A click with no drag makes a mask of no size, which is not added, so the layer
                // keeps two objects.
                canvas.Down(100, 100);
                canvas.Up(100, 100);

                // Created objects go into the current layer, in the order they were made.
                var created = canvas.GetLayer(canvas.CurrentLayerName).Objects;
                Assert.Equal(2, created.Count);
                var line = Assert.IsType<LineObject>(created[0]);
                Assert.Equal(new PointF(10, 10), line.Point1);
                Assert.Equal(new PointF(40, 20), line.Point2);
                var mask = Assert.IsType<RectMask>(created[1]);
                Assert.Equal(new PointF(60, 55), mask.Location);
                Assert.Equal(20, mask.Width);
                Assert.Equal(10, mask.Height);
            }
        }

        [Fact]
        public void DistanceAndAngleMarkersPaintTheirText()
        {
            // The markers paint through a render target drawing into the GDI+ graphics of the
            // bitmap, which the checks then read.
            using (var bitmap = new Bitmap(200, 200))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var factory = new Factory())
            using (var renderTarget = new RenderTarget(factory, graphics))
            using (var distance = new DistanceMarker())
            using (var angle = new AngleMarker())
            {
                graphics.Clear(Color.Black);
                // The checks below assume the viewport maps the markers' points straight to bitmap
                // pixels.
                var context = new PaintContext(renderTarget, new ViewPort());
                // The ends are 160 apart, matching the text.
                distance.StartPointFunc = () => new PointF(20, 50);
                distance.EndPointFunc = () => new PointF(180, 50);
                distance.TextFunc = () => "160.0000";
                distance.TextShape.Style.Stroke.Color = Color.Red;
                // Both lines start at (100, 150); the second rises at 45°, 80 across and 80 up.
                angle.Line1Func = () => new Line { Point1 = new PointF(100, 150), Point2 = new PointF(180, 150) };
                angle.Line2Func = () => new Line { Point1 = new PointF(100, 150), Point2 = new PointF(180, 70) };
                // The angle text is looked for in cyan, the colour set on this style.
                angle.StyleSelected.Stroke.Color = Color.Cyan;

                distance.Paint(context);
                angle.Paint(context);

                // The distance text sits above the middle of its line.
                Assert.True(CountColor(bitmap, Color.Red, (x, y) => y < 50) > 20);
                // The angle text lies away from the dot at the intersection (100, 150).
                Assert.True(CountColor(bitmap, Color.Cyan, (x, y) => (x - 100) * (x - 100) + (y - 150) * (y - 150) > 64) > 20);
            }
        }
    }
}
