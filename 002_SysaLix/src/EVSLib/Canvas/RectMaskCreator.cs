/*
 * Builds a RectMask from the drawn rectangle by copying its width, height, location and angle, and
 * returns null instead when the width or height is zero.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.CreationTools;
using SysaLix.EasyCanvas.Objects;

namespace SysaLix.EVSLib.Canvas
{
    public class RectMaskCreator : RectObjectCreator
    {
        public override string Name { get; } = "RectMaskCreator";

        protected override RoiObject CreateRoiObject()
        {
            var rect = GetParam();
            if (rect.Height == 0 || rect.Width == 0)
            {
                return null;
            }

            return new RectMask
            {
                Width = rect.Width,
                Height = rect.Height,
                Location = rect.Location,
                Angle = rect.Angle
            };
        }
    }
}
