/*
 * Moves a zoom factor one step along a fixed ascending ladder of scale levels and clamps it at
 * both ends.
 */
namespace SysaLix.EVSLib.Canvas
{
    public static class ScaleLevel
    {
        public static readonly float[] ScaleLevelArray = new[]
        {
            0.02f,0.03f,  0.04f, 0.05f, 0.0625f, 0.0833f, 0.1205f, 0.167f, 0.25f, 0.333f,0.5f,  
            0.667f,1,2, 3, 4, 5, 6,7,8, 12 ,16, 32 ,48, 64 ,128, 256
        };

        public static float Min => ScaleLevelArray[0];

        public static float Max => ScaleLevelArray[ScaleLevelArray.Length - 1];

        public enum Zoom
        {
            ZoomIn,
            ZoomOut
        }

        /// <summary>
        /// A value on a level moves by one level, while a value between levels snaps to the
        /// neighbouring level in the zoom direction. For example, 1.5 zooms in to 2 and out to 1,
        /// and 2 goes to 3 or to 1. A value above Max that zooms out finds no level in the loop and
        /// gets Max.
        /// </summary>
        public static float GetNextScale(float current, Zoom zoom)
        {
            if (current <= Min && zoom == Zoom.ZoomOut)
            {
                return Min;
            }
            if (current >= Max && zoom == Zoom.ZoomIn)
            {
                return Max;
            }

            for (int i = 0; i < ScaleLevelArray.Length; i++)
            {
                var tmpscale = ScaleLevelArray[i];
                if (tmpscale < current)
                {
                    continue;
                }
                if (tmpscale == current)
                {
                    return zoom == Zoom.ZoomIn ? ScaleLevelArray[i + 1] : ScaleLevelArray[i - 1];
                }
                else// tmpscale > current
                {
                    return zoom == Zoom.ZoomIn ? ScaleLevelArray[i] : ScaleLevelArray[i - 1];
                }
            }

            return Max;
        }
    }
}
