/*
 * Turns vision-tool data into visuals for the UI. It builds a thumbnail of a tool's reference
 * image with its active ROI shapes drawn over it, and it builds lists of canvas RoiObjects from a
 * tool's automatic ROIs and its output render records. CreateOutputRoiObjects walks the tools and
 * makes one object per automatic ROI through CreateDetectRoiObject, which fills it with
 * SetCanvasToolProperty. It then expands each output record through CreateOutputRoiObject.
 * SetCanvasToolProperty and SetToolRoiObjectProperty copy same-named public properties in opposite
 * directions between ROI data and canvas objects, with polygon points handled by hand. The other
 * two helpers show a DevExpress wait form around a synchronous action and find the first child
 * control of a given type.
 */
using DevExpress.XtraSplashScreen;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Canvas;
using SysaLix.EVSLib.Message;
using SysaLix.EVSLib.Settings;
using SysaLix.Geometry;
using SysaLix.Log;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem.AppCode
{
    /// <summary>
    /// The class keeps no fields of its own; its methods read shared state only through
    /// ProjectManager, AppSetting and the splash-screen manager.
    /// </summary>
    public static class UiExtentions
    {
        /// <summary>
        /// 根据算法工具的参考检测图像创建缩略图
        /// </summary>
        /// <param name="algorithmTool"></param>
        /// <param name="thumbWidth"></param>
        /// <param name="thumbHeight"></param>
        /// <returns></returns>
        public static Image AlgorithmToolIcon(this IAlgorithmTool algorithmTool, int thumbWidth = 85, int thumbHeight = 70)
        {
            // There are three outcomes. With no reference bitmap, the built-in toolitem_icon is
            // returned. A bitmap on a tool with canvas tools gives a thumbnail with the active
            // ROIs drawn over it. Any other bitmap gives a plain thumbnail. Both thumbnail paths
            // force the size to thumbWidth by thumbHeight (85 by 70 by default), so a source with
            // another aspect ratio is stretched.
            Image image = null;
            if (algorithmTool.DetectionReferenceImage?.BitmapImage != null)
            {
                Bitmap bmp = algorithmTool.DetectionReferenceImage.BitmapImage;
                // The overlay path needs at least one canvas tool; a tool that implements
                // ICanvasToolRequired but has an empty list falls through to the plain thumbnail
                // below.
                if (algorithmTool is ICanvasToolRequired canvasToolRequired && canvasToolRequired.CanvasTools.Count > 0)
                {
                    // ROIs are drawn on a full-size copy so their coordinates stay in image
                    // pixels. The copy, graphics, brush and pen are all disposed once the
                    // thumbnail, which is a separate image, has been taken.
                    using (Bitmap thumbBmp = new Bitmap(bmp.Width, bmp.Height))
                    {
                        using (Graphics g = Graphics.FromImage(thumbBmp))
                        {
                            using (SolidBrush brush = new SolidBrush(Color.Brown))
                            {
                                // Pen width scales with the image: a 1200-pixel-wide image gives a
                                // 20-pixel stroke, which stays visible after shrinking to 85
                                // pixels wide.
                                using (Pen pen = new Pen(Color.Blue, bmp.Width / 60))
                                {
                                    // The reference image is copied first so the ROI outlines land
                                    // on top of it.
                                    g.DrawImage(bmp, Point.Empty);

                                    foreach (var canvasToolInfo in canvasToolRequired.CanvasTools)
                                    {
                                        // Only active canvas tools are drawn, and their RoiData is
                                        // used here, not their automatic ROI data.
                                        if (!canvasToolInfo.IsActived)
                                        {
                                            continue;
                                        }

                                        // Each rotated shape follows one pattern: move the origin
                                        // to the shape centre, rotate by Angle in degrees, draw
                                        // the shape centred on the new origin, then undo the
                                        // rotation and the translation in reverse order. The undo
                                        // must mirror the setup exactly, or the leftover transform
                                        // would shift every later shape. ROI types not matched
                                        // here draw nothing.
                                        switch (canvasToolInfo.RoiData)
                                        {
                                            case GraspLineRoi roiGraspLine:
                                                {
                                                    // A line grasp ROI is outlined by its Width by
                                                    // Height search rectangle, not by a line.
                                                    pen.Color = Color.Blue;
                                                    g.TranslateTransform(roiGraspLine.CenterX, roiGraspLine.CenterY);
                                                    g.RotateTransform(roiGraspLine.Angle);
                                                    g.DrawRectangle(pen, -roiGraspLine.Width / 2, -roiGraspLine.Height / 2, roiGraspLine.Width, roiGraspLine.Height);
                                                    g.RotateTransform(-roiGraspLine.Angle);
                                                    g.TranslateTransform(-roiGraspLine.CenterX, -roiGraspLine.CenterY);
                                                    break;
                                                }
                                            case GraspPointRoi roiGraspPoint:
                                                {
                                                    pen.Color = Color.Blue;
                                                    g.TranslateTransform(roiGraspPoint.CenterX, roiGraspPoint.CenterY);
                                                    g.RotateTransform(roiGraspPoint.Angle);
                                                    g.DrawRectangle(pen, -roiGraspPoint.Width / 2, -roiGraspPoint.Height / 2, roiGraspPoint.Width, roiGraspPoint.Height);
                                                    g.RotateTransform(-roiGraspPoint.Angle);
                                                    g.TranslateTransform(-roiGraspPoint.CenterX, -roiGraspPoint.CenterY);
                                                    break;
                                                }
                                            case GraspCircleRoi roiGraspCircle:
                                                {
                                                    // A circle grasp ROI uses Width and Height as the
                                                    // bounding box, so an unequal pair draws an ellipse.
                                                    pen.Color = Color.Green;
                                                    g.TranslateTransform(roiGraspCircle.CenterX, roiGraspCircle.CenterY);
                                                    g.RotateTransform(roiGraspCircle.Angle);
                                                    g.DrawEllipse(pen, -roiGraspCircle.Width / 2, -roiGraspCircle.Height / 2, roiGraspCircle.Width, roiGraspCircle.Height);
                                                    g.RotateTransform(-roiGraspCircle.Angle);
                                                    g.TranslateTransform(-roiGraspCircle.CenterX, -roiGraspCircle.CenterY);
                                                    break;
                                                }
                                            case GraspRectRoi roiGraspRect:
                                                {
                                                    pen.Color = Color.Blue;
                                                    g.TranslateTransform(roiGraspRect.CenterX, roiGraspRect.CenterY);
                                                    g.RotateTransform(roiGraspRect.Angle);
                                                    g.DrawRectangle(pen, -roiGraspRect.Width / 2, -roiGraspRect.Height / 2, roiGraspRect.Width, roiGraspRect.Height);
                                                    g.RotateTransform(-roiGraspRect.Angle);
                                                    g.TranslateTransform(-roiGraspRect.CenterX, -roiGraspRect.CenterY);
                                                    break;
                                                }
                                            case SetCircleRoi roiSetCircle:
                                                {
                                                    pen.Color = Color.Green;
                                                    g.TranslateTransform(roiSetCircle.CenterX, roiSetCircle.CenterY);
                                                    g.RotateTransform(roiSetCircle.Angle);
                                                    // The radius is doubled for the bounding box: radius
                                                    // 40 gives an 80 by 80 box starting at (-40, -40)
                                                    // around the centre.
                                                    g.DrawEllipse(pen, -roiSetCircle.Radius, -roiSetCircle.Radius, roiSetCircle.Radius * 2, roiSetCircle.Radius * 2);
                                                    g.RotateTransform(-roiSetCircle.Angle);
                                                    g.TranslateTransform(-roiSetCircle.CenterX, -roiSetCircle.CenterY);
                                                    break;
                                                }
                                            case SetEllipseRoi roiSetEllipse:
                                                {
                                                    pen.Color = Color.Green;
                                                    g.TranslateTransform(roiSetEllipse.CenterX, roiSetEllipse.CenterY);
                                                    g.RotateTransform(roiSetEllipse.Angle);
                                                    g.DrawEllipse(pen, -roiSetEllipse.Width / 2, -roiSetEllipse.Height / 2, roiSetEllipse.Width, roiSetEllipse.Height);
                                                    g.RotateTransform(-roiSetEllipse.Angle);
                                                    g.TranslateTransform(-roiSetEllipse.CenterX, -roiSetEllipse.CenterY);
                                                    break;
                                                }
                                            case SetCrossRoi roiSetCross:
                                                {
                                                    pen.Color = Color.Orange;
                                                    // A cross is marked by a brown filled disc 120
                                                    // pixels across, centred on the cross centre. It
                                                    // ignores Angle and the pen colour set above,
                                                    // because the fill uses the brown brush.
                                                    g.FillEllipse(brush, roiSetCross.CenterX - 60, roiSetCross.CenterY - 60, 120, 120);
                                                    break;
                                                }
                                            case SetRectRoi roiSetRect:
                                                {
                                                    pen.Color = Color.Blue;
                                                    g.TranslateTransform(roiSetRect.CenterX, roiSetRect.CenterY);
                                                    g.RotateTransform(roiSetRect.Angle);
                                                    g.DrawRectangle(pen, -roiSetRect.Width / 2, -roiSetRect.Height / 2, roiSetRect.Width, roiSetRect.Height);
                                                    g.RotateTransform(-roiSetRect.Angle);
                                                    g.TranslateTransform(-roiSetRect.CenterX, -roiSetRect.CenterY);
                                                    break;
                                                }
                                            case SetSectorRoi roiSetSector:
                                                {
                                                    pen.Color = Color.Green;
                                                    // The two radial edges are computed in radians for
                                                    // Math.Cos and Math.Sin, while DrawArc below takes
                                                    // the degree values directly.
                                                    double startAngle = roiSetSector.StartAngle / 180 * Math.PI;
                                                    double endAngle = roiSetSector.EndAngle / 180 * Math.PI;
                                                    // Edge endpoints lie on the inner and outer radius
                                                    // at the start and end angles, relative to the
                                                    // sector centre. They are drawn after the translate
                                                    // and rotate, so they also follow the sector's
                                                    // Angle.
                                                    float line1StartPointX = (float)(roiSetSector.InnerRadius * Math.Cos(startAngle));
                                                    float line1StartPointY = (float)(roiSetSector.InnerRadius * Math.Sin(startAngle));
                                                    float line1EndPointX = (float)(roiSetSector.OuterRadius * Math.Cos(startAngle));
                                                    float line1EndPointY = (float)(roiSetSector.OuterRadius * Math.Sin(startAngle));
                                                    float line2StartPointX = (float)(roiSetSector.InnerRadius * Math.Cos(endAngle));
                                                    float line2StartPointY = (float)(roiSetSector.InnerRadius * Math.Sin(endAngle));
                                                    float line2EndPointX = (float)(roiSetSector.OuterRadius * Math.Cos(endAngle));
                                                    float line2EndPointY = (float)(roiSetSector.OuterRadius * Math.Sin(endAngle));
                                                    g.TranslateTransform(roiSetSector.CenterX, roiSetSector.CenterY);
                                                    g.RotateTransform(roiSetSector.Angle);
                                                    // The outer and inner arcs share the sweep EndAngle
                                                    // minus StartAngle: a sector from 30 to 120 sweeps
                                                    // 90 degrees, clockwise in image coordinates.
                                                    g.DrawArc(pen, -roiSetSector.OuterRadius, -roiSetSector.OuterRadius, roiSetSector.OuterRadius * 2, roiSetSector.OuterRadius * 2, roiSetSector.StartAngle, roiSetSector.EndAngle - roiSetSector.StartAngle);
                                                    g.DrawArc(pen, -roiSetSector.InnerRadius, -roiSetSector.InnerRadius, roiSetSector.InnerRadius * 2, roiSetSector.InnerRadius * 2, roiSetSector.StartAngle, roiSetSector.EndAngle - roiSetSector.StartAngle);
                                                    g.DrawLine(pen, new PointF(line1StartPointX, line1StartPointY), new PointF(line1EndPointX, line1EndPointY));
                                                    g.DrawLine(pen, new PointF(line2StartPointX, line2StartPointY), new PointF(line2EndPointX, line2EndPointY));
                                                    g.RotateTransform(-roiSetSector.Angle);
                                                    g.TranslateTransform(-roiSetSector.CenterX, -roiSetSector.CenterY);
                                                    break;
                                                }
                                            case SetPolygonRoi roiSetPolygon:
                                                {
                                                    pen.Color = Color.Blue;
                                                    // Polygon points are drawn as given with no
                                                    // transform, so they must already be in image
                                                    // coordinates.
                                                    g.DrawPolygon(pen, roiSetPolygon.Points.ToArray());
                                                    break;
                                                }
                                            case SetRingRoi roiSetRing:
                                                {
                                                    pen.Color = Color.Orange;
                                                    g.TranslateTransform(roiSetRing.CenterX, roiSetRing.CenterY);
                                                    g.RotateTransform(roiSetRing.Angle);
                                                    // A ring is two concentric circles on one centre;
                                                    // the rotation around that centre changes nothing
                                                    // visible.
                                                    g.DrawEllipse(pen, -roiSetRing.InnerRadius, -roiSetRing.InnerRadius, roiSetRing.InnerRadius * 2, roiSetRing.InnerRadius * 2);
                                                    g.DrawEllipse(pen, -roiSetRing.OuterRadius, -roiSetRing.OuterRadius, roiSetRing.OuterRadius * 2, roiSetRing.OuterRadius * 2);
                                                    g.RotateTransform(-roiSetRing.Angle);
                                                    g.TranslateTransform(-roiSetRing.CenterX, -roiSetRing.CenterY);
                                                    break;
                                                }

                                        }
                                    }

                                    // The abort callback never requests cancellation, and
                                    // IntPtr.Zero is passed as the callback data.
                                    image = thumbBmp.GetThumbnailImage(thumbWidth, thumbHeight, () => false, IntPtr.Zero);
                                }
                            }
                        }
                    }
                    // Returning here skips the plain-thumbnail path below.
                    return image ?? SysaLix.EVSFormLib.Properties.Resources.toolitem_icon;
                }

                // Plain thumbnail of the reference image, used when no overlay applies.
                image = algorithmTool.DetectionReferenceImage.BitmapImage.GetThumbnailImage(thumbWidth, thumbHeight, () => false, IntPtr.Zero);
            }

            // With no reference bitmap, image is still null here, so the shared default icon
            // resource is returned.
            return image ?? SysaLix.EVSFormLib.Properties.Resources.toolitem_icon;
        }

        /// <summary>
        /// 创建ROI绘图工具实体
        /// </summary>
        /// <param name="algorithmTools"></param>
        /// <returns></returns>
        public static List<RoiObject> CreateOutputRoiObjects(this IEnumerable<IAlgorithmTool> algorithmTools)
        {
            // Builds the canvas objects for a set of tools. For each tool with canvas tools, it
            // adds one object per automatic ROI, subject to the NG-only setting, and then the
            // objects for each non-null output record. Tools without ICanvasToolRequired add
            // nothing, and an empty input gives an empty list.
            List<RoiObject> roiObjects = new List<RoiObject>();
            // Any() enumerates the source once and the loop below enumerates it again, so a lazily
            // built sequence is evaluated twice.
            if (!algorithmTools.Any())
            {
                return roiObjects;
            }

            foreach (var algorithmTool in algorithmTools)
            {
                if (algorithmTool is ICanvasToolRequired canvasToolRequired)
                {
                    // The project system setting is read again for each canvas tool from the
                    // current project. Its IsOnlyRenderNgRoi flag decides whether a passing tool's
                    // automatic ROIs are shown.
                    ProjectSetting projectSetting = ProjectManager.CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.System, false);
                    bool isNg = algorithmTool.IsNg;
                    // Automatic ROIs appear when the flag is off or when the tool is NG; with the
                    // flag on, a passing tool shows only its output render data below.
                    if (!projectSetting.IsOnlyRenderNgRoi || isNg)
                    {
                        // Only canvas tools in Auto mode are turned into objects here. Each is
                        // built from AutoRoiData, disabled, and tagged with its canvas-tool Id.
                        var autoDataItems = canvasToolRequired.CanvasTools.Where(x => x.RoiMode == CanvasToolMode.Auto);

                        foreach (var canvasToolItemInfo in autoDataItems)
                        {
                            var roiObject = CreateDetectRoiObject(canvasToolItemInfo.AutoRoiData, canvasToolItemInfo.CanvasToolType, canvasToolItemInfo.Id, true);
                            if (roiObject != null)
                            {
                                // NG tools use the NG colour and others the ROI colour; the stroke
                                // is fixed at 2.
                                roiObject.Color = isNg ? AppSetting.Instance.Color4NG : AppSetting.Instance.Color4ROI;
                                roiObject.Style.Stroke.StrokeWidth = 2;
                                // Guides are switched off on line and point grasp objects; other
                                // object types keep theirs.
                                if (roiObject is GraspLineObject graspLineObject)
                                {
                                    graspLineObject.ShowGuides = false;
                                }
                                else if (roiObject is GraspPointObject graspPointObject)
                                {
                                    graspPointObject.ShowGuides = false;
                                }

                                roiObjects.Add(roiObject);
                            }
                        }
                    }

                    // Output records are added for every canvas tool whatever the NG-only setting.
                    // Their colour comes from the record, with CreateOutputRoiObject falling back
                    // to the OK or NG colour.
                    for (int i = 0; i < canvasToolRequired.OutputRoiData.Count; i++)
                    {
                        var outputRoiData = canvasToolRequired.OutputRoiData[i];
                        // A null record is logged with the tool Id and its 1-based position (index
                        // 2 is reported as 3) and then skipped, so the other records still render.
                        if (outputRoiData == null)
                        {
                            LoggerHelper.Error($"T{algorithmTool.Id}第{i + 1}个OutputRoiData为null");
                            continue;
                        }
                        var renderInfos = CreateOutputRoiObject(outputRoiData, isNg);
                        roiObjects.AddRange(renderInfos);
                    }
                }
            }

            return roiObjects;
        }

        public static RoiObject CreateDetectRoiObject(this IRoiData roiData, CanvasToolType canvasToolType, object roiTag = null, bool disable = false)
        {
            // Creates an empty canvas object for the given tool type, sets Tag and Disable, then
            // copies the ROI data onto it by property name. When ToolHelper has no object for that
            // type, it logs and returns null, so callers must check.
            var roiObject = ToolHelper.CreateToolItem(canvasToolType);
            if (roiObject == null)
            {
                LoggerHelper.Error("ROI绘图工具不存在,类型:" + canvasToolType.ToString());
                return null;
            }

            roiObject.Tag = roiTag;
            roiObject.Disable = disable;
            // The copy runs after Tag and Disable are set, so a same-named property on the data
            // would overwrite them.
            SetCanvasToolProperty(roiObject, roiData);
            return roiObject;
        }

        /// <summary>
        /// 根据ROI的数据更新ROI绘图工具的值
        /// </summary>
        /// <param name="roiObject"></param>
        /// <param name="roiData"></param>
        public static void SetCanvasToolProperty(RoiObject roiObject, IRoiData roiData)
        {
            // Copies each public property of the data onto the canvas-object property with the
            // same name. Null data values and read-only targets are skipped, so the object keeps
            // its current value there. If either argument is null, the call does nothing.
            if (roiObject == null || roiData == null)
            {
                return;
            }

            try
            {
                var roiObjPropertys = roiObject.GetType().GetProperties();
                var dataProperty = roiData.GetType().GetProperties();
                foreach (var item in dataProperty)
                {
                    // Matching is by name only. A same-named property of another type makes
                    // SetValue throw, which ends the whole loop, leaves later properties uncopied,
                    // and sends the error through the message center.
                    var itemObj = roiObjPropertys.FirstOrDefault(x => x.Name == item.Name);
                    var itemObjValue = item.GetValue(roiData);
                    if (itemObj != null && itemObjValue != null)
                    {
                        if (itemObj.CanWrite)
                        {
                            itemObj.SetValue(roiObject, itemObjValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageCenter.Instance.Error("SetCanvasToolItemAttributes 更新ROI绘图工具的值出错:" + ex.Message);
            }

            // Polygon points are set through SetPoints rather than by reflection, and this step
            // runs even if the copy above failed.
            if (roiObject is PolygonObject polygonObject)
            {
                if (roiData is SetPolygonRoi setPolygonRoi)
                {
                    polygonObject.SetPoints(setPolygonRoi.Points);
                }
            }
        }

        public static void SetToolRoiObjectProperty(IRoiData roiData, RoiObject roiObject)
        {
            // Works in the reverse direction from SetCanvasToolProperty: it writes the canvas
            // object's current values back into the ROI data, matching properties by name. Unlike
            // the forward copy, null values are copied too. There is no null check, so a null
            // argument throws inside the try and ends up only in the error log.
            try
            {
                var roiObjPropertys = roiObject.GetType().GetProperties();
                var dataProperty = roiData.GetType().GetProperties();
                foreach (var item in dataProperty)
                {
                    var itemObj = roiObjPropertys.FirstOrDefault(x => x.Name == item.Name);
                    if (itemObj != null)
                    {
                        // The object's value is read before the writability check. A read-only
                        // data property is skipped with a warning rather than stopping the loop.
                        var itemObjValue = itemObj.GetValue(roiObject);
                        if (!item.CanWrite)
                        {
                            LoggerHelper.Warn("RoiData Property " + item.Name + " Cannot Write!");
                            continue;
                        }

                        // A type mismatch between same-named properties throws here, which aborts
                        // the remaining copies and logs the exception.
                        item.SetValue(roiData, itemObjValue);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("更新算法工具输入ROI的值出错", ex);
            }

            if (roiData is SetPolygonRoi setPolygonRoi)
            {
                if (roiObject is PolygonObject polygonObject)
                {
                    // The polygon point list is taken from GetPoints after the generic copy, so it
                    // replaces anything the reflection step may have written to Points.
                    setPolygonRoi.Points = polygonObject.GetPoints();
                }
            }
        }


        /// <summary>
        /// 根据OutputRoiData创建ROI绘图工具实体
        /// </summary>
        /// <param name="outputRoiData"></param>
        /// <returns></returns>
        public static List<RoiObject> CreateOutputRoiObject(this IOutputRoiData outputRoiData, bool isNg)
        {
            // Expands one output record into disabled canvas objects tagged with the record Id.
            // Most types give one shape, arcs and unknown types give none, and a coordinate system
            // gives four objects. A non-blank DisplayText adds one text object after the shapes.
            List<RoiObject> roiObjects = new List<RoiObject>();
            Color color = outputRoiData.Color;
            // Color.Empty means the record set no colour, so the NG or OK colour from app settings
            // applies. Any explicit colour, even black, is kept.
            if (outputRoiData.Color == Color.Empty)
            {
                color = isNg ? AppSetting.Instance.Color4NG : AppSetting.Instance.Color4OK;
            }

            string id = outputRoiData.Id;
            // The label text, position and angle start empty and are set only by shape cases that
            // carry text. Polygons and coordinate systems never set them, so they never get a
            // label.
            string displayText = string.Empty;
            PointF displayLocation = PointF.Empty;
            float displayAngle = 0;

            switch (outputRoiData)
            {
                case RenderRectangle renderRectangle:
                    if (!string.IsNullOrWhiteSpace(renderRectangle.DisplayText))
                    {
                        // This is the same object as renderRectangle, so the value is its own
                        // DisplayText. The label is placed at the rectangle's Location and takes
                        // its Angle.
                        displayText = outputRoiData.DisplayText;
                        displayLocation = new PointF(renderRectangle.Location.X, renderRectangle.Location.Y);
                        displayAngle = renderRectangle.Angle;
                    }

                    // The as casts here and below rely on ToolHelper returning the matching object
                    // type for each CanvasToolType.
                    RectObject roiRect = ToolHelper.CreateToolItem(CanvasToolType.Rectangle) as RectObject;
                    roiRect.Tag = id;
                    roiRect.Disable = true;
                    roiRect.Location = renderRectangle.Location;
                    roiRect.Color = color;
                    roiRect.Width = renderRectangle.Width;
                    roiRect.Height = renderRectangle.Height;
                    roiRect.Angle = renderRectangle.Angle;
                    roiRect.Style.Stroke.StrokeWidth = renderRectangle.StrokeWidth;
                    roiObjects.Add(roiRect);
                    break;
                case RenderCircle renderCircle:
                    if (!string.IsNullOrWhiteSpace(renderCircle.DisplayText))
                    {
                        displayText = renderCircle.DisplayText;
                        displayLocation = new PointF(renderCircle.Location.X, renderCircle.Location.Y);
                    }

                    CircleObject roiCircle = ToolHelper.CreateToolItem(CanvasToolType.Circle) as CircleObject;
                    roiCircle.Tag = id;
                    roiCircle.Disable = true;
                    roiCircle.Location = renderCircle.Location;
                    roiCircle.Color = color;
                    roiCircle.Radius = renderCircle.Radius;
                    roiCircle.Style.Stroke.StrokeWidth = renderCircle.StrokeWidth;
                    roiObjects.Add(roiCircle);
                    break;

                case RenderEllipse renderEllipse:
                    if (!string.IsNullOrWhiteSpace(renderEllipse.DisplayText))
                    {
                        displayText = renderEllipse.DisplayText;
                        displayLocation = new PointF(renderEllipse.Location.X, renderEllipse.Location.Y);
                        displayAngle = renderEllipse.Angle;
                    }

                    EllipseObject roiEllipse = ToolHelper.CreateToolItem(CanvasToolType.Ellipse) as EllipseObject;
                    roiEllipse.Tag = id;
                    roiEllipse.Disable = true;
                    roiEllipse.Location = renderEllipse.Location;
                    roiEllipse.Color = color;
                    // The ellipse object takes semi-axes, so Width 80 and Height 40 become Radius1
                    // 40 and Radius2 20.
                    roiEllipse.Radius1 = renderEllipse.Width / 2;
                    roiEllipse.Radius2 = renderEllipse.Height / 2;
                    roiEllipse.Style.Stroke.StrokeWidth = renderEllipse.StrokeWidth;
                    roiObjects.Add(roiEllipse);
                    break;
                case RenderRing renderRing:
                    if (!string.IsNullOrWhiteSpace(renderRing.DisplayText))
                    {
                        displayText = renderRing.DisplayText;
                        displayLocation = new PointF(renderRing.Location.X, renderRing.Location.Y);
                    }

                    RingObject roiRing = ToolHelper.CreateToolItem(CanvasToolType.Ring) as RingObject;
                    roiRing.Tag = id;
                    roiRing.Disable = true;
                    roiRing.Location = renderRing.Location;
                    roiRing.Color = color;
                    // The outer radius goes into Radius and the inner one into InnerRadius.
                    roiRing.Radius = renderRing.OuterRadius;
                    roiRing.InnerRadius = renderRing.InnerRadius;
                    roiRing.Style.Stroke.StrokeWidth = renderRing.StrokeWidth;
                    roiObjects.Add(roiRing);
                    break;
                case RenderLine renderLine:
                    if (!string.IsNullOrWhiteSpace(renderLine.DisplayText))
                    {
                        displayText = renderLine.DisplayText;
                        // The line label sits at the midpoint: a line from (10, 20) to (30, 60)
                        // gets its text at (20, 40).
                        displayLocation = new PointF((renderLine.EndPoint.X + renderLine.StartPoint.X) / 2, (renderLine.EndPoint.Y + renderLine.StartPoint.Y) / 2);
                    }

                    var lineObj = ToolHelper.CreateToolItem(CanvasToolType.Line) as LineObject;
                    lineObj.Tag = id;
                    lineObj.Disable = true;
                    lineObj.Location = renderLine.Location;
                    lineObj.Color = color;
                    lineObj.Point1 = renderLine.StartPoint;
                    lineObj.Point2 = renderLine.EndPoint;
                    lineObj.Style.Stroke.StrokeWidth = renderLine.StrokeWidth;
                    roiObjects.Add(lineObj);
                    break;
                case RenderPoint renderPoint:
                    if (!string.IsNullOrWhiteSpace(renderPoint.DisplayText))
                    {
                        displayText = renderPoint.DisplayText;
                        // The point label is shifted right by the radius: a point at (100, 50)
                        // with radius 5 is labelled at (105, 50).
                        displayLocation = new PointF(renderPoint.Location.X + renderPoint.Radius, renderPoint.Location.Y);
                    }

                    PointObject pointObject = ToolHelper.CreateToolItem(CanvasToolType.Point) as PointObject;
                    pointObject.Tag = id;
                    pointObject.Disable = true;
                    pointObject.Location = renderPoint.Location;
                    pointObject.Color = color;
                    // The point object's Width takes the radius value unchanged.
                    pointObject.Width = renderPoint.Radius;
                    pointObject.Style.Stroke.StrokeWidth = renderPoint.StrokeWidth;
                    roiObjects.Add(pointObject);
                    break;
                // Arc records produce no objects and no label.
                case RenderArc _:
                    break;
                case RenderSector sectorRenderInfo:
                    if (!string.IsNullOrWhiteSpace(sectorRenderInfo.DisplayText))
                    {
                        displayText = sectorRenderInfo.DisplayText;
                        displayLocation = new PointF(sectorRenderInfo.Location.X, sectorRenderInfo.Location.Y);
                    }

                    SectorObject sectorObject = ToolHelper.CreateToolItem(CanvasToolType.Sector) as SectorObject;
                    sectorObject.Tag = id;
                    sectorObject.Disable = true;
                    sectorObject.Location = sectorRenderInfo.Location;
                    sectorObject.Color = color;
                    sectorObject.OuterRadius = sectorRenderInfo.OuterRadius;
                    sectorObject.InnerRadius = sectorRenderInfo.InnerRadius;
                    sectorObject.StartAngle = sectorRenderInfo.StartAngle;
                    sectorObject.EndAngle = sectorRenderInfo.EndAngle;
                    sectorObject.Style.Stroke.StrokeWidth = sectorRenderInfo.StrokeWidth;
                    roiObjects.Add(sectorObject);
                    break;
                case RenderPolygon renderPolygon:
                    PolygonObject polygonObject = ToolHelper.CreateToolItem(CanvasToolType.Polygon) as PolygonObject;
                    polygonObject.Tag = id;
                    polygonObject.Disable = true;
                    // Location is set to empty and the points are applied through SetPoints.
                    polygonObject.Location = PointF.Empty;
                    polygonObject.Color = color;
                    polygonObject.SetPoints(renderPolygon.Points);
                    polygonObject.Style.Stroke.StrokeWidth = renderPolygon.StrokeWidth;
                    roiObjects.Add(polygonObject);
                    break;
                case RenderCoordinateSystem renderCoordinateSystem:
                    // A coordinate system becomes two axis lines from the origin to the X and Y
                    // axis points, followed by an X label and a Y label. All four objects share
                    // the record Id as Tag.
                    LineObject xLineObj = ToolHelper.CreateToolItem(CanvasToolType.Line) as LineObject;
                    xLineObj.Tag = id;
                    xLineObj.Disable = true;
                    xLineObj.Color = color;
                    xLineObj.Point1 = renderCoordinateSystem.CoordinateSystemInfo.Origin;
                    xLineObj.Point2 = renderCoordinateSystem.CoordinateSystemInfo.XAxisPoint;
                    xLineObj.Style.Stroke.StrokeWidth = renderCoordinateSystem.StrokeWidth;
                    roiObjects.Add(xLineObj);
                    LineObject yLineObj = ToolHelper.CreateToolItem(CanvasToolType.Line) as LineObject;
                    yLineObj.Tag = id;
                    yLineObj.Disable = true;
                    yLineObj.Color = color;
                    yLineObj.Point1 = renderCoordinateSystem.CoordinateSystemInfo.Origin;
                    yLineObj.Point2 = renderCoordinateSystem.CoordinateSystemInfo.YAxisPoint;
                    yLineObj.Style.Stroke.StrokeWidth = renderCoordinateSystem.StrokeWidth;
                    roiObjects.Add(yLineObj);

                    // Each axis label is a 10 by 12 box, placed with no gap (axisMargin 0) beyond
                    // the axis end.
                    int axisMargin = 0;
                    SizeF axisTextSize = new SizeF(10, 12);

                    StringObject xString = ToolHelper.CreateToolItem(CanvasToolType.Text) as StringObject;
                    xString.Tag = id;
                    xString.Disable = true;
                    xString.Color = color;
                    xString.Width = axisTextSize.Width;
                    xString.Height = axisTextSize.Height;
                    xString.Angle = renderCoordinateSystem.CoordinateSystemInfo.Angle;
                    xString.TextContent = "X";
                    // The X label is positioned in the unrotated axis frame and then rotated by
                    // the system Angle. With AxisLength 100, the offset is (105, -6): half the
                    // label width past the axis end and raised by half its height. At Angle 0 the
                    // label lands at Origin plus (105, -6).
                    double xTextPositionX = renderCoordinateSystem.CoordinateSystemInfo.AxisLength + axisMargin + axisTextSize.Width / 2;
                    double xTextPositionY = -axisTextSize.Height / 2;
                    VectorUtility.RotateVector(ref xTextPositionX, ref xTextPositionY, renderCoordinateSystem.CoordinateSystemInfo.Angle);
                    xString.Location = new PointF((float)(renderCoordinateSystem.CoordinateSystemInfo.Origin.X + xTextPositionX), (float)(renderCoordinateSystem.CoordinateSystemInfo.Origin.Y + xTextPositionY));
                    xString.Style.Stroke.StrokeWidth = renderCoordinateSystem.StrokeWidth;
                    roiObjects.Add(xString);
                    StringObject yString = ToolHelper.CreateToolItem(CanvasToolType.Text) as StringObject;
                    yString.Tag = id;
                    yString.Disable = true;
                    yString.Color = color;
                    yString.Width = axisTextSize.Width;
                    yString.Height = axisTextSize.Height;
                    yString.Angle = renderCoordinateSystem.CoordinateSystemInfo.Angle;
                    yString.TextContent = "Y";
                    double yTextPositionX = -axisTextSize.Width / 2;
                    // The Y label offset is (-5, -(AxisLength + 12)), above the origin in image
                    // coordinates for a right-handed system. For a left-handed system the Y sign
                    // flips so the label goes below, giving (-5, 112) instead of (-5, -112) with
                    // AxisLength 100.
                    double yTextPositionY = -renderCoordinateSystem.CoordinateSystemInfo.AxisLength - axisMargin - axisTextSize.Height;
                    if (!renderCoordinateSystem.CoordinateSystemInfo.RightHanded)
                    {
                        yTextPositionY = -yTextPositionY;
                    }
                    VectorUtility.RotateVector(ref yTextPositionX, ref yTextPositionY, renderCoordinateSystem.CoordinateSystemInfo.Angle);
                    yString.Location = new PointF((float)(renderCoordinateSystem.CoordinateSystemInfo.Origin.X + yTextPositionX), (float)(renderCoordinateSystem.CoordinateSystemInfo.Origin.Y + yTextPositionY));
                    yString.Style.Stroke.StrokeWidth = renderCoordinateSystem.StrokeWidth;
                    roiObjects.Add(yString);
                    break;
                default:
                    break;
            }



            // Only non-blank text adds a label. Its Tag is the record Id plus "-Name", so Id "A1"
            // gives "A1-Name", which keeps it distinct from the shape objects.
            if (!string.IsNullOrWhiteSpace(displayText))
            {
                StringObject textObject = ToolHelper.CreateToolItem(CanvasToolType.Text) as StringObject;
                textObject.Tag = $"{id}-Name";
                textObject.Disable = true;
                textObject.Location = displayLocation;
                textObject.Color = color;
                textObject.Angle = displayAngle;
                textObject.TextContent = displayText;
                roiObjects.Add(textObject);
            }

            return roiObjects;
        }

        public static void ShowWaiting(Action action, Form parentForm, string message = null, int timeoutMs = -1)
        {
            // Shows the FrmWaiting wait form over parentForm, runs the action on the calling
            // thread, then closes the form. A positive timeoutMs is a minimum display time counted
            // from before the action. With 500 ms and an action taking 200 ms, the loop waits
            // about 300 ms more; -1 or 0 closes at once. A null action just shows and closes the
            // form.
            SplashScreenManager.ShowForm(parentForm, typeof(FrmWaiting), true, true, false);

            if (!string.IsNullOrWhiteSpace(message))
            {
                // The caption is changed only for a non-blank message; otherwise the form keeps
                // its default caption.
                SplashScreenManager.Default.SetWaitFormCaption(message);
            }

            int startTime = Environment.TickCount;
            action?.Invoke();
            // The wait polls in 10 ms steps and blocks the calling thread the whole time.
            while (timeoutMs > 0 && (Environment.TickCount - startTime) < timeoutMs)
            {
                Thread.Sleep(10);
            }
            SplashScreenManager.CloseForm(false);
        }

        public static T FindControl<T>(Control contianer, bool searchChildren = false) where T : Control
        {

            // Searches contianer's children depth-first and in order. Each child is tested before
            // its own children are searched, so with searchChildren a match nested in an earlier
            // child wins over a later direct child. The container itself is never tested, and null
            // means no match.
            foreach (Control control in contianer.Controls)
            {
                if (control is T t)
                {
                    return t;
                }

                // Without searchChildren, only the direct children are tested.
                if (searchChildren && control.Controls.Count > 0)
                {
                    T t2 = FindControl<T>(control, true);
                    if (t2 != null)
                    {
                        return t2;
                    }
                }
            }

            return null;
        }
    }
}
