/*
 * Tests the ROI-drawing overlay, shown modelessly and driven by PerformClick and
 * Application.DoEvents. One test checks that ShowOverlay sets location, size, Visible and
 * isRunning, and that the cancel button raises AfterCancelHandler before hiding. The other checks
 * that a second ShowOverlay while it is showing changes nothing. FindButton locates the cancel
 * button by its text.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SysaLix.EasyVisionSystem;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The ROI-drawing overlay, shown (never as a dialog) under Xvfb and cancelled with its own
    /// button, as the user cancels a drawing.
    /// </summary>
    [Collection("Screens")]
    public class FrmCanvasOverlayTests
    {
        /// <summary>
        /// Depth-first search through all nested controls. Returns the first SimpleButton whose
        /// text matches exactly, or null if none does.
        /// </summary>
        private static SimpleButton FindButton(Control parent, string text)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is SimpleButton button && button.Text == text)
                {
                    return button;
                }
                var found = FindButton(child, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void CancelButtonRaisesAfterCancelHandlerAndHidesTheOverlay()
        {
            using (var overlay = new FrmCanvasOverlay())
            {
                var cancelled = 0;
                var runningWhenCancelled = false;
                overlay.AfterCancelHandler += (s, e) =>
                {
                    cancelled++;
                    runningWhenCancelled = overlay.isRunning;
                };

                overlay.ShowOverlay(new Point(10, 20), 500, 400);
                // Processes pending window messages so the shown state, location and layout are
                // settled before they are asserted.
                Application.DoEvents();

                Assert.True(overlay.Visible);
                Assert.True(overlay.isRunning);
                Assert.Equal(new Point(10, 20), overlay.Location);
                Assert.Equal(new Size(500, 400), overlay.Size);

                // The cancel button is labelled 取消. A null here means no button has that text.
                var cancel = FindButton(overlay, "取消");
                Assert.NotNull(cancel);
                Assert.True(cancel.Visible);
                // The button fills the bottom panel, so it has a size the user can click.
                Assert.True(cancel.Width > 0 && cancel.Height > 0);

                // PerformClick raises Click just as a user's click would.
                cancel.PerformClick();
                Application.DoEvents();

                Assert.Equal(1, cancelled);
                // Listeners run before the overlay hides.
                Assert.True(runningWhenCancelled);
                Assert.False(overlay.isRunning);
                Assert.False(overlay.Visible);
            }
        }

        [Fact]
        public void SecondShowWhileShowingDoesNotMoveTheOverlay()
        {
            using (var overlay = new FrmCanvasOverlay())
            {
                overlay.ShowOverlay(new Point(10, 20), 500, 400);
                // Ignored while the first show is still running, so the overlay keeps (10, 20) and
                // 500 × 400.
                overlay.ShowOverlay(new Point(300, 300), 200, 200);
                Application.DoEvents();

                Assert.Equal(new Point(10, 20), overlay.Location);
                Assert.Equal(new Size(500, 400), overlay.Size);

                // HideOverlay clears isRunning and hides without going through the cancel button.
                overlay.HideOverlay();
                Assert.False(overlay.Visible);
                Assert.False(overlay.isRunning);
            }
        }
    }
}
