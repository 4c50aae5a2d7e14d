using System.Collections.Generic;
using System.Drawing;
using EVSArithmCaller;

namespace SysaLix.EVSLib.Common
{
    /// <summary>
    /// The all-angle template calls of the template tools, over PositionCorrectMatch: the ids it
    /// returns are the ones EVSArithm.matchGray8 and matchGray8Ext take. textOrder (the tools pass
    /// "0") does not change anything.
    /// </summary>
    public static class EVSArithmCallerUtility
    {
        private static PositionCorrectMatch Match => (PositionCorrectMatch)PositionCorrection.getInstance(PositionCorrection.ArithmType.shape_content_match);

        /// <summary>
        /// Registers the whole of tmpl as a shape template whose features have a gray step of at
        /// least boundaryConsistency, in slot oldId when that is registered, else in a new one;
        /// returns the slot, or -1 (reason in EVSArithm.LastError).
        /// </summary>
        public static int PositionCorrectMatchLoadTemplate(this Bitmap tmpl, int boundaryConsistency, string textOrder, int oldId)
        {
            return Match.loadTemplate(oldId, tmpl, boundaryConsistency, null, null);
        }

        /// <summary>The feature points of template id relative to its top-left.</summary>
        public static IEnumerable<PointF> PositionCorrectMatchGetCharactors(string textOrder, int id)
        {
            return Match.getCharactors(id);
        }
    }
}
