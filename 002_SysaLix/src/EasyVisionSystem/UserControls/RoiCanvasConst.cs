namespace SysaLix.EasyVisionSystem.UserControls
{
    /// <summary>
    /// Layer names and tool identifiers are matched as strings, so changing one changes every
    /// lookup that uses it. MinDragSize is the smallest size, in the canvas's own units, that a
    /// mask shape may have.
    /// </summary>
    public class RoiCanvasConst
    {
        /// <summary>
        /// 图层：主图层
        /// </summary>
        public const string RoiMainLayerName = "layer_roi_0";
        /// <summary>
        /// 图层：遮罩图层
        /// </summary>
        public const string RoiShieldLayerName = "layer_shield_1";
        /// <summary>
        /// 图层：搜索图层
        /// </summary>
        public const string RoiSearchLayerName = "layer_search_2";
        /// <summary>
        /// 图层：结果图层
        /// </summary>
        public const string RoiResultLayerName = "layer_result_3";
        /// <summary>
        /// 图层：临时图层
        /// </summary>
        public const string RoiDynamicLayerName = "layer_dynamictemp_4";
        /// <summary>
        /// 工具：画布拖动工具标识
        /// </summary>
        public const string PanTool = "PanTool";
        /// <summary>
        /// 工具：采点工具标识
        /// </summary>
        public const string PointPickTool = "PointPicker";
        /// <summary>
        /// 屏蔽图形的最小尺寸
        /// </summary>
        public const int MinDragSize = 10;
    }
}
