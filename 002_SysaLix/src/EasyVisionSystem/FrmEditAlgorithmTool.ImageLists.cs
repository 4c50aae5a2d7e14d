/*
 * Links the algorithm tool being edited to other tools in the current project through image-picker
 * popups for position correction, coordinate system, datum plane and mask. Each picker follows one
 * pattern: add resolves the selected list item to a tool id and looks it up with GetAlgorithmTool
 * in the current CCD, cancel only closes the popup, and clear nulls both the stored id and the
 * tool reference on AlgorithmTool. Choosing a coordinate-system or datum-plane tool also adopts
 * that tool's position-correction tool. The rest saves the result image, adjusts buttons on load,
 * routes Enter and Escape to whichever sub-form is open, and disposes designer components.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList.Nodes;
using SysaLix.EVSCore.AlgorithmTools;
using static SysaLix.EVSLib.Common.SystemEnums;
using SysaLix.EVSLib.Settings;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmEditAlgorithmTool : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// Shows the tool as "T{Id} {Name}" (Id 3, Name Match gives "T3 Match") and stores it only
        /// when the lookup in the current CCD returns a position-correction tool; a missing or
        /// other tool clears just the combo text and leaves AlgorithmTool's position fields as they
        /// were.
        /// </summary>
        private void SetPositionTool(string algorithmToolId)
        {
            IAlgorithmTool tool = GetAlgorithmTool(algorithmToolId, CCDIndex);

            if (tool is AbstractPositionCorrectionAlgorithmTool positionTool)
            {
                this.cmbPositionImages.Text = $"T{tool.Id} {tool.Name}";
                AlgorithmTool.PositionCorrectionAlgorithmToolId = positionTool.Id;
                AlgorithmTool.PositionCorrectionAlgorithmTool = positionTool;

                // The detection reference image is then set from the chosen position tool's
                // reference code.
                SetDetectionReferenceImage(AlgorithmTool.PositionCorrectionAlgorithmTool.DetectionReferenceImageCode);
            }
            else
                cmbPositionImages.Text = string.Empty;
        }

        #region 位置纠正搜索框架

        /// <summary>
        /// Closes the popup without changing the current selection.
        /// </summary>
        private void BtnCancelPositionImg_Click(object sender, EventArgs e)
        {
            cmbPositionImages.ClosePopup();
        }

        /// <summary>
        /// Both the id and the reference are nulled so the edited tool keeps no position-correction
        /// link.
        /// </summary>
        private void btnClearPositionImg_Click(object sender, EventArgs e)
        {
            cmbPositionImages.Text = string.Empty;
            AlgorithmTool.PositionCorrectionAlgorithmToolId = null;
            AlgorithmTool.PositionCorrectionAlgorithmTool = null;
            cmbPositionImages.ClosePopup();
        }
        #endregion

        #region 坐标系图像

        private void CoordinateSystemImageListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Adds only when the point under the cursor is the item already selected.
            if (coordinateSystemImageListBox.IndexFromPoint(new Point(e.X, e.Y)) == coordinateSystemImageListBox.SelectedIndex)
                btnAddCoordinateSystemImg.PerformClick();
        }

        private void BtnAddCoordinateSystemImg_Click(object sender, EventArgs e)
        {
            if (coordinateSystemImageListBox.SelectedItem is ImageListBoxItem imgItem)
            {
                // The item's ImageIndex picks a key from the image list, and that key is used as
                // the tool id for the lookup.
                string key = coordinateSystemImagesList.Images.Keys[imgItem.ImageIndex];
                // The cast yields null both when no tool has that id and when it is not a
                // coordinate-system tool; both cases clear the combo text.
                AbstractCoordinateSystemAlgorithmTool tool = GetAlgorithmTool(key, CCDIndex) as AbstractCoordinateSystemAlgorithmTool;

                if (tool != null)
                {
                    this.cmbCoordinateSystemImages.Text = imgItem.Value.ToString();
                    AlgorithmTool.CoordinateSystemAlgorithmToolId = tool.Id;
                    AlgorithmTool.CoordinateSystemAlgorithmTool = tool;

                    // The coordinate-system tool's own position-correction tool replaces any
                    // earlier position choice; if it has none, the existing position selection is
                    // kept.
                    if (tool.PositionCorrectionAlgorithmTool != null)
                    {
                        AbstractPositionCorrectionAlgorithmTool positionTool = tool.PositionCorrectionAlgorithmTool;
                        AlgorithmTool.PositionCorrectionAlgorithmToolId = positionTool.Id;
                        AlgorithmTool.PositionCorrectionAlgorithmTool = positionTool;

                        this.cmbPositionImages.Text = $"T{positionTool.Id} {positionTool.Name}";
                    }
                }
                else
                    cmbCoordinateSystemImages.Text = string.Empty;
            }
            // The popup closes whether or not an item was selected.
            cmbCoordinateSystemImages.ClosePopup();
        }

        private void BtnCancelCoordinateSystemImg_Click(object sender, EventArgs e)
        {
            cmbCoordinateSystemImages.ClosePopup();
        }

        private void btnClearCoordinateSystemImg_Click(object sender, EventArgs e)
        {
            cmbCoordinateSystemImages.Text = string.Empty;
            AlgorithmTool.CoordinateSystemAlgorithmToolId = null;
            AlgorithmTool.CoordinateSystemAlgorithmTool = null;
            cmbCoordinateSystemImages.ClosePopup();
        }
        #endregion

        #region 基准平面图像

        private void DatumPlaneImageListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (datumPlaneImageListBox.IndexFromPoint(new Point(e.X, e.Y)) == datumPlaneImageListBox.SelectedIndex)
                btnAddDatumPlaneImg.PerformClick();
        }

        private void BtnAddDatumPlaneImg_Click(object sender, EventArgs e)
        {
            if (datumPlaneImageListBox.SelectedItem is ImageListBoxItem imgItem)
            {
                string key = datumPlaneImagesList.Images.Keys[imgItem.ImageIndex];
                // As with coordinate systems, a missing or wrongly typed tool gives null and
                // clears the text.
                AbstractDatumPlaneAlgorithmTool tool = GetAlgorithmTool(key, CCDIndex) as AbstractDatumPlaneAlgorithmTool;
                if (tool != null)
                {
                    this.cmbDatumPlaneImages.Text = imgItem.Value.ToString();

                    AlgorithmTool.DatumPlaneAlgorithmToolId = tool.Id;
                    AlgorithmTool.DatumPlaneAlgorithmTool = tool;

                    // A datum-plane tool with a position-correction tool also overrides the
                    // position selection.
                    if (tool.PositionCorrectionAlgorithmTool != null)
                    {
                        AbstractPositionCorrectionAlgorithmTool positionTool = tool.PositionCorrectionAlgorithmTool;
                        AlgorithmTool.PositionCorrectionAlgorithmToolId = positionTool.Id;
                        AlgorithmTool.PositionCorrectionAlgorithmTool = positionTool;

                        this.cmbPositionImages.Text = $"T{positionTool.Id} {positionTool.Name}";

                        // The datum plane's reference image is copied only when the register combo
                        // is empty, so a reference already chosen is not replaced.
                        if (string.IsNullOrEmpty(cmbRegisterImages.Text))
                        {
                            AlgorithmTool.DetectionReferenceImageCode = tool.DetectionReferenceImageCode;
                            AlgorithmTool.DetectionReferenceImage = tool.DetectionReferenceImage;
                            cmbRegisterImages.Text = AlgorithmTool.DetectionReferenceImageCode;
                            // The canvas is reloaded with the reference image's display image, put
                            // into the Ng state and fitted to the view.
                            _ccdCanvasTool.RefreshSearchRectRoiData(AlgorithmTool.DetectionReferenceImage.DisplayImage);
                            _ccdCanvasTool.ChangeImageState(ImageProcessStateEnum.Ng);
                            _ccdCanvasTool.AutoFitImage();
                        }
                    }
                }
                else
                    cmbDatumPlaneImages.Text = string.Empty;
            }
            cmbDatumPlaneImages.ClosePopup();
        }

        private void BtnCancelDatumPlaneImg_Click(object sender, EventArgs e)
        {
            cmbDatumPlaneImages.ClosePopup();
        }

        private void btnClearDatumPlaneImg_Click(object sender, EventArgs e)
        {
            cmbDatumPlaneImages.Text = string.Empty;
            AlgorithmTool.DatumPlaneAlgorithmToolId = null;
            AlgorithmTool.DatumPlaneAlgorithmTool = null;
            cmbDatumPlaneImages.ClosePopup();
        }
        #endregion

        #region 掩码图像

        private void MaskImageListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (maskImageListBox.IndexFromPoint(new Point(e.X, e.Y)) == maskImageListBox.SelectedIndex)
                btnAddMaskImage.PerformClick();
        }

        private void BtnAddMaskImage_Click(object sender, EventArgs e)
        {
            if (maskImageListBox.SelectedItem is ImageListBoxItem imgItem)
            {
                string key = maskImagesList.Images.Keys[imgItem.ImageIndex];
                // Any tool type is accepted as a mask source; no cast is applied.
                IAlgorithmTool tool = GetAlgorithmTool(key, CCDIndex);
                if (tool != null)
                {
                    this.cmbMaskImages.Text = imgItem.Value.ToString();

                    AlgorithmTool.MaskImageAlgorithmToolId = tool.Id;
                    AlgorithmTool.MaskImageAlgorithmTool = tool;
                }
                else
                    cmbMaskImages.Text = string.Empty;
            }
            cmbMaskImages.ClosePopup();
        }

        private void BtnCancelMaskImage_Click(object sender, EventArgs e)
        {
            cmbMaskImages.ClosePopup();
        }

        private void btnClearMaskImage_Click(object sender, EventArgs e)
        {
            cmbMaskImages.Text = string.Empty;
            // Clearing the mask also drops the detection mask image.
            AlgorithmTool.MaskImageAlgorithmTool = null;
            AlgorithmTool.MaskImageAlgorithmToolId = null;
            // The old mask image is disposed before the reference is released; the null check
            // covers the case where none was set.
            AlgorithmTool.DetectionMaskImage?.Dispose();
            AlgorithmTool.DetectionMaskImage = null;
            cmbMaskImages.ClosePopup();
        }

        #endregion

        #region 保存图像

        private void btnSaveImage_Click(object sender, EventArgs e)
        {
            // Saving needs a result image, so the handler warns and stops if the algorithm has not
            // produced one.
            if (AlgorithmTool.Image == null)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("请先执行算法", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // The image is always written as PNG, whatever extension the chosen file name has.
            AlgorithmTool.Image.Save(saveFileDialog.FileName, ImageFormat.Png);
        }

        #endregion

        /// <summary>
        /// 获取CCD中对应的算法工具
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ccdIndex"></param>
        /// <returns></returns>
        public IAlgorithmTool GetAlgorithmTool(string id, int? ccdIndex = null)
        {
            // Returns null when there is no current project, no flow map, or the id is blank.
            if (ProjectManager.CurrentProject?.ImageProcessFlowMap == null || string.IsNullOrWhiteSpace(id))
                return null;

            // With a CCD index only that CCD's flow is searched, and an index missing from the map
            // gives null; without one, all flows are searched and the first tool with that id in
            // map order is returned.
            if (ccdIndex.HasValue)
            {
                if (!ProjectManager.CurrentProject.ImageProcessFlowMap.TryGetValue(ccdIndex.Value, out var flowConfig))
                    return null;

                // Matches on Id and returns the first tool found, or null.
                return flowConfig.AlgorithmTools.Values.FirstOrDefault(x => x.Id == id);
            }
            else
                return ProjectManager.CurrentProject.ImageProcessFlowMap.Values.SelectMany(x => x.AlgorithmTools.Values).FirstOrDefault(x => x.Id == id);
        }

        private void FrmEditAlgorithmTool_Load(object sender, EventArgs e)
        {
            // The reference-register button is shown only when the register form exists.
            btnBaseImageRegister.Visible = _frmReferenceImageRegister != null;
            if (!btnBaseImageRegister.Visible)
            {
                // When that button is hidden, the save button moves into its place so the layout
                // has no gap.
                btnSaveImage.Location = btnBaseImageRegister.Location;
            }
        }

        private void FrmEditAlgorithmTool_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter goes to the ROI manager form if it is visible, otherwise to the color picker,
            // otherwise to the form's own OK button.
            if (e.KeyCode == Keys.Return)
            {
                if (_searchRoiManagerForm.Visible)
                {
                    // When ConfirmPopupUI returns false, the ROI manager's OK handler is called
                    // directly.
                    if (!_searchRoiManagerForm.ConfirmPopupUI())
                        _searchRoiManagerForm.btnOK_Click(null, EventArgs.Empty);
                }
                else if (_colorPickerModalForm.Visible)
                {
                    // Enter hides the color picker without the main form confirming.
                    _colorPickerModalForm.HideModal();
                }
                else
                    btnOK.PerformClick();
            }

            // Escape follows the same order as Enter, but uses the cancel path of each form.
            if (e.KeyCode == Keys.Escape)
            {
                if (_searchRoiManagerForm.Visible)
                {
                    // When CancelPopupUI returns false, the ROI manager's cancel handler is called
                    // directly.
                    if (!_searchRoiManagerForm.CancelPopupUI())
                        _searchRoiManagerForm.btnCancel_Click(null, EventArgs.Empty);
                }
                else if (_colorPickerModalForm.Visible)
                {
                    _colorPickerModalForm.HideModal();
                }
                else
                    btnCancel.PerformClick();
            }
        }

        /// <summary>
        /// Disposes the designer's components container when disposing, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
