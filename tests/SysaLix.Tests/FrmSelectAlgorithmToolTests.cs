/*
 * Shows the add-tool dialog and reads its two private galleries by reflection. Clicks are replayed
 * through the gallery's protected item-click handler: first a category in the top gallery, which
 * reveals only that category's group below, then a tool, which sets `AddAlgorithmToolInfo`.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using SysaLix.EasyVisionSystem;
using SysaLix.EVSCore.AlgorithmTools;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The "add tool" dialog, created in code and shown (never as a dialog) under Xvfb, with the
    /// plug-in loaded as the program loads it.
    /// </summary>
    [Collection("Screens")]
    public class FrmSelectAlgorithmToolTests
    {
        /// <summary>
        /// The cast throws if the named field is not a `GalleryControl`.
        /// </summary>
        private static GalleryControl Gallery(FrmSelectAlgorithmTool form, string name)
        {
            return (GalleryControl)typeof(FrmSelectAlgorithmTool).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>What a mouse click on the item does in the gallery.</summary>
        private static void Click(GalleryControl gallery, GalleryItem item)
        {
            // Calls the protected `OnItemClicked` handler, so no mouse coordinates are needed.
            typeof(GalleryControlGallery).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gallery.Gallery, new object[] { item });
        }

        [Fact]
        public void ListsCategoriesAndTheirToolsAndGivesBackTheChosenTool()
        {
            var factory = PreprocessorTests.Factory;
            using (var form = new FrmSelectAlgorithmTool())
            {
                form.Show();
                Application.DoEvents();

                var top = Gallery(form, "galleryTop");
                var bottom = Gallery(form, "galleryBottom");
                // One category item for each category that has visible tools.
                var categories = top.Gallery.GetAllItems().Select(x => x.Tag.ToString()).ToList();
                // The expected categories are those that are visible and have at least one visible
                // tool; both lists are sorted at 111, so their order does not matter.
                var expected = AlgorithmCategoryMgr.Default.GetCategories()
                    .Where(c => c.Visible && factory.GetAlgorithmToolInfosByCategory(c.Code).Any(t => t.Visible))
                    .Select(c => c.Code);
                Assert.Equal(expected.OrderBy(x => x), categories.OrderBy(x => x));
                Assert.Contains("PositionAngle", categories);
                // Before any click, no tool group is shown.
                Assert.All(bottom.Gallery.Groups, g => Assert.False(g.Visible));

                Click(top, top.Gallery.GetAllItems().First(x => x.Tag.ToString() == "PositionAngle"));
                // Exactly one group must be visible after the category click.
                var shown = Assert.Single(bottom.Gallery.Groups, g => g.Visible);
                Assert.Equal("PositionAngle", shown.Tag);
                Assert.Contains("GraspLine", shown.Items.Select(x => x.Tag.ToString()));
                // Picking a category alone chooses no tool.
                Assert.Null(form.AddAlgorithmToolInfo);

                Click(bottom, shown.Items.First(x => x.Tag.ToString() == "GraspCircle"));
                Assert.Equal("GraspCircle", form.AddAlgorithmToolInfo.Code);
            }
        }
    }
}
