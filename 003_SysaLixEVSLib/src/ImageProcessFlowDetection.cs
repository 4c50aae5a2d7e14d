/*
 * Runs one camera's inspection flow: it gathers captured images, binds algorithm tools to
 * reference images and dependencies, runs them, and queues raw and result images for saving.
 * InitAlgorithmTools comes first, resolving each tool's reference image, filling
 * ReferenceImageConfigIndexList and wiring dependencies; SetImages then adds images until
 * IsSettingImageFinished is true. Run, called per camera config index, may wait on other flows'
 * ProcessFinishedEvent, saves raw images, gives each tool a cloned image, runs the tools in
 * dependency waves and saves the result image. Its finally block marks the flow finished and
 * signals waiting flows; Reset clears images and flags for the next cycle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SysaLix.AppUtils;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.Output;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using SysaLix.PluginCore.Plugin;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// Holds the per-cycle state of one CCD's flow. The tool bindings made by InitAlgorithmTools
    /// stay in place across cycles because _initialized is never cleared. Other instances read this
    /// one's IsNG, IsCancelExcute and ProcessFinishedEvent when their execution condition depends
    /// on it.
    /// </summary>
    public class ImageProcessFlowDetection : IDisposable
    {
        #region 字段

        /// <summary>
        /// Read once in the constructor; every save method takes its switches, formats, resolutions
        /// and drawing options from this object.
        /// </summary>
        private readonly ProjectSetting _currentProjectSetting;

        /// <summary>
        /// Set by StartWatch at the start of Run; each StopWatch call turns the time since then
        /// into TimeElapsed.
        /// </summary>
        private DateTime _datetimeBegin;

        /// <summary>
        /// 数据初始化是否已完成
        /// </summary>
        private bool _initialized;

        #endregion 字段

        #region 属性

        /// <summary>
        /// Gives Run access to the other CCD flows of the same project detection; a Conditional
        /// execution condition looks its dependencies up here, so it must be set before such a Run.
        /// </summary>
        public ProjectDetection ProjectDetection { get; set; }

        /// <summary>
        /// CCD相机的索引（1,2,3...)
        /// </summary>
        public int CCDIndex { get; set; }

        /// <summary>
        /// CCD相机的可读名称
        /// </summary>
        public int ReadableCcdIndex
        {
            // Adds one to CCDIndex for the log text of conditional execution, so CCDIndex 2 is
            // printed as CCD3, while _logHeader prints the raw CCDIndex.
            get { return CCDIndex + 1; }
        }

        /// <summary>
        /// 检测顺序
        /// </summary>
        public long Sequence { get; set; }

        /// <summary>
        /// 流程CCD配置数量,一个CCD的流程有几个配置
        /// </summary>
        public int CcdConfigNumber { get; set; } = 1;

        /// <summary>
        /// 耗时
        /// </summary>
        public int TimeElapsed { get; private set; }

        /// <summary>
        /// 取消执行
        /// </summary>
        public bool IsCancelExcute { get; set; }

        /// <summary>
        /// 是否执行完成
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// 图片集合
        /// </summary>
        public List<ICapturedImage> Images { get; set; } = new List<ICapturedImage>();

        /// <summary>
        /// Other flows read this in their conditional check, so an unfinished flow never reports
        /// NG; it turns true only once IsFinished is set (Run's finally does this) and at least one
        /// tool reports IsNg, and a flow with no tools never counts as NG.
        /// </summary>
        public virtual bool IsNG
        {
            get
            {
                if (IsFinished)
                {
                    if (AlgorithmTools.Count > 0)
                    {
                        return AlgorithmTools.Exists(x => x.IsNg); 
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //未执行完成,统一当作合格
                    return false;
                }
            }
        }

        /// <summary>
        /// 算法工具集合
        /// </summary>
        public List<IAlgorithmTool> AlgorithmTools { get; set; } = new List<IAlgorithmTool>();

        /// <summary>
        /// 限位图像CCD配置索引列表
        /// </summary>
        public List<int> ReferenceImageConfigIndexList { get; set; }

        /// <summary>
        /// Incremented with IsNG in Run's finally when that Run leaves every image of a complete
        /// set finished.
        /// </summary>
        public Statistics YieldStatistics { get; set; } = new Statistics();

        /// <summary>
        /// 像平比
        /// </summary>
        public float LengthPerPixel { get; set; } = 1;

        /// <summary>
        /// Used as the file-name prefix of saved images only when InitSequence is blank; see
        /// GetPrefix.
        /// </summary>
        public string LotNo { get; set; } = string.Empty;

        /// <summary>
        /// 流程开始时，工序的上一道工序的检测编号/工位上的本流程的开始编号
        /// </summary>
        public string InitSequence { get; set; } = string.Empty;

        /// <summary>
        /// 本检测流程是否已全部执行完成
        /// </summary>
        public ManualResetEvent ProcessFinishedEvent { get; } = new ManualResetEvent(false);

        /// <summary>
        /// 图片设置完成
        /// </summary>
        public bool IsSettingImageFinished
        {
            get
            {
                // Gates both SetImages and the finishing step of Run: the set is complete when the
                // image count equals CcdConfigNumber and every config index the tools reference
                // has an image. Example: CcdConfigNumber 2 and ReferenceImageConfigIndexList [0,
                // 1]; images with config 0 and 1 give true, two images with config 0 give false
                // because 1 is missing. Before InitAlgorithmTools the list is null, so the result
                // is false.
                var imageIndexs = Images.Select(x => x.CameraConfigIndex).ToArray();

                return imageIndexs.Length == CcdConfigNumber
                    && ReferenceImageConfigIndexList != null
                    && ReferenceImageConfigIndexList.All(x => imageIndexs.Contains(x));
            }
        }

        /// <summary>
        /// 执行条件
        /// </summary>
        public CcdExecutionCondition ExecutionCondition { get; set; } = new CcdExecutionCondition();

        /// <summary>
        /// 供日志头信息使用
        /// </summary>
        private string _logHeader
        {
            // Prefix for log lines, e.g. Sequence 15 and CCDIndex 0 give "15#CCD0".
            get { return $"{Sequence}#{"CCD"}{CCDIndex}"; }
        }

        #endregion 属性

        #region public 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageProcessFlowDetection()
        {
            // Needs ProjectManager.CurrentProject to be loaded, since the basic project setting is
            // read here and reused for the whole lifetime of the instance.
            _currentProjectSetting = ProjectManager.CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.Basic, false);
        }

        /// <summary>
        /// 设置图像
        /// </summary>
        /// <param name="images">图像数组，一般每个方案只有一个</param>
        public bool SetImages(params ICapturedImage[] images)
        {
            // Once the image set is complete further calls add nothing and return false, so a
            // caller can tell that a surplus image was not taken.
            if (IsSettingImageFinished)
            {
                return false;
            }

            // The lock serializes callers that add to the shared Images list at the same time.
            lock (Images)
            {
                foreach (var img in images)
                {
                    // Preprocessing runs only on whole images that have preprocessors and are not
                    // yet marked preprocessed; sub-images are never preprocessed here.
                    if (!img.IsSubImage
                        && img.Preprocessors != null && img.Preprocessors.Processors.Count > 0
                        && !img.Result.IsPreProcessed)
                    {
                        //如果图像预处理不为空,则运行图像预处理
                        img.RunPreprocess();
                        LoggerHelper.Debug($"{_logHeader} 运行算法前图片预处理");
                    }

                    // Every image is added, with no check of its config index, so two images with
                    // the same index both count toward CcdConfigNumber.
                    Images.Add(img);
                }
                LoggerHelper.Debug($"{_logHeader} ImageProcessFlowDetection 设置图片完成");
                // Also returns true for an empty argument list, when nothing was added.
                return true;
            }
        }

        /// <summary>
        /// 保存原始图片
        /// </summary>
        /// <param name="images"></param>
        public void SaveRawImage(List<ICapturedImage> images)
        {
            // Nothing is saved for a null or empty list, or when raw saving is off in the project
            // setting.
            if (images == null || images.Count == 0)
            {
                return;
            }

            //是否启用保存原始图像
            if (!_currentProjectSetting.SaveRawImage)
            {
                return;
            }

            // The bar code is looked up per Sequence in the Lua data nodes; a missing node or
            // value yields an empty string, and SaveImage then names the file by the image
            // sequence number.
            string barCode = EVSDataMgr.GetLuaNode("$WorkPieceBarCode", Sequence.ToString())?.Value?.ToString() ?? string.Empty;

            // Each image goes through SaveImage as a raw image, where isNg has no effect on
            // folder, format or overlay.
            foreach (var image in images)
            {
                //是否原始图而不是检测结果图
                SaveImage(image, isNg: false, isRawImage: true, barCode: barCode);
            }
        }

        /// <summary>
        /// 保存检测结果图
        /// </summary>
        /// <param name="images"></param>
        /// <param name="ccdConfigIndex"></param>
        /// <param name="isNg"></param>
        public void SaveResultImage(List<ICapturedImage> images, int ccdConfigIndex, bool isNg)
        {
            // Null or empty lists are skipped, as is the case where neither OK nor NG saving is
            // enabled.
            if (images == null || images.Count == 0)
            {
                return;
            }

            if (!_currentProjectSetting.SaveOKImage && !_currentProjectSetting.SaveNGImage)
            {
                return;
            }

            // Same bar-code lookup as SaveRawImage; an empty result means file names use the image
            // sequence number.
            string barCode = EVSDataMgr.GetLuaNode("$WorkPieceBarCode", Sequence.ToString())?.Value?.ToString() ?? string.Empty;

            //使用OKImage保存，还是使用NGImage保存
            if (_currentProjectSetting.SaveOKImage && !isNg || _currentProjectSetting.SaveNGImage && isNg)
            {
                // Reached only for (SaveOKImage and result OK) or (SaveNGImage and result NG),
                // since && binds tighter than ||; e.g. SaveOKImage true, SaveNGImage false and
                // isNg true saves nothing.
                foreach (var image in images)
                {
                    SaveImage(image, isNg, ccdConfigIndex, barCode);
                }
            }
        }

        /// <summary>
        /// 保存图像
        /// </summary>
        /// <param name="image"></param>
        /// <param name="isNg">NG图像</param>
        /// <param name="barCode"></param>
        /// <param name="isRawImage">是否原始图像</param>
        public void SaveImage3D(IImage image, bool isRawImage, bool isNg, int ccdConfigIndex = 0, string barCode = null)
        {
            // Only images that carry 3D data are handled; SaveImage sends every image with
            // Is3DImage here.
            if (image?.Image3D == null)
            {
                return;
            }

            //NG重检时的临时图片，不保存
            if (image.DisplayImage.Tag != null && image.DisplayImage.Tag.ToString() == "NG_REDETECT")
            {
                return;
            }

            var imageSaveParam = new ImageSaveParam();
            string prefix = GetPrefix();
            // A raw image goes to RawImages whatever isNg is; otherwise the result decides between
            // NGImages and OKImages.
            string folderName = isRawImage ? "RawImages" : isNg ? "NGImages" : "OKImages";
            string filePath = MainDetectMgr.GetFilePathByExpression(FileDirectory.SavedImageFolder, MainDetectMgr.ImageFilePathExpression);
            // The folder is the expression-based root, then prefix plus folder name, then the
            // additional folder; e.g. prefix "L01-" and an NG image give
            // <root>/L01-NGImages/<additional>.
            filePath = Path.Combine(filePath, prefix + folderName, MainDetectMgr.AdditionalImageFolder);
            if (!string.IsNullOrWhiteSpace(MainDetectMgr.CustomizedImageFolder))
            {
                // A non-blank customized folder replaces the whole path, dropping the prefix and
                // the additional folder: <custom>/NGImages.
                filePath = Path.Combine(MainDetectMgr.CustomizedImageFolder, folderName);
            }

            // Format follows the same raw, NG, OK choice as the folder.
            var imgFormat = isRawImage ? _currentProjectSetting.SaveRawImageFormat.ToImageFormat() : (isNg ? _currentProjectSetting.SaveNgImageFormat.ToImageFormat() : _currentProjectSetting.SaveOkImageFormat.ToImageFormat());
            // The bar code names the file only when that setting is on and the bar code is not
            // blank; otherwise the image's own sequence number is used.
            var saveFileName = _currentProjectSetting.UsingBarCodeAsImageFileName && !string.IsNullOrWhiteSpace(barCode) ? barCode : image.Sequence.ToString();
            // e.g. name "1234", CCDIndex 1, config index 0 and TIFF format give
            // "1234-CCD1-0-3D.tiff", the lower-cased ImageFormat name serving as extension.
            var imageFilePath = Path.Combine(filePath, $"{saveFileName}-{"CCD"}{image.CCDIndex}-{image.CameraConfigIndex}-{"3D"}.{imgFormat.ToString().ToLower()}");

            // The Z data passes through Image3DHelper.Clone3DImage before it is queued, and the
            // queued parameter is flagged as 3D.
            var zImage = Image3DHelper.Clone3DImage(image.Image3D.Z3DImage);
            imageSaveParam.FileName = imageFilePath;
            imageSaveParam.Image = zImage;
            imageSaveParam.Is3DImage = true;

            // A failed enqueue is only logged; the gray image below is still attempted.
            if (!ImageSaveQueue.Enqueue(imageSaveParam))
            {
                LoggerHelper.Error("源图保存命令发送失败, File：" + imageFilePath);
            }

            //灰度2D图
            if (image.Image3D.Raw2DImage != null)
            {
                // A fresh parameter object is needed because the first one has already been handed
                // to the queue.
                imageSaveParam = new ImageSaveParam();

                // The gray image name uses "#" and always the image sequence, e.g.
                // "1234#CCD1-0.tiff", even when the 3D file was named by bar code.
                var grayFilePath = Path.Combine(filePath, $"{image.Sequence}#{"CCD"}{image.CCDIndex}-{image.CameraConfigIndex}.{imgFormat.ToString().ToLower()}");
                imageSaveParam.FileName = grayFilePath;
                imageSaveParam.SaveFormat = imgFormat;
                imageSaveParam.Image = ImageUtility.CloneBitmap(image.Image3D.Raw2DImage);
                if (isNg)
                {
                    // Only NG gray images get overlay data, and only from tools whose reference
                    // image belongs to ccdConfigIndex; tools with no reference image are not
                    // included here.
                    imageSaveParam.AlgorithmTools = AlgorithmTools.Where(x => x.DetectionReferenceImage != null && x.DetectionReferenceImage.CameraConfigIndex == ccdConfigIndex).ToList();
                    imageSaveParam.PenWidth = _currentProjectSetting.PenWidth;
                    imageSaveParam.DisplayAlgorithmIds = _currentProjectSetting.DisplayResultAlgorithmIds;
                    imageSaveParam.AlgorithmToolIdsStringLocation = _currentProjectSetting.ResultAlgorithmToolIdsStringLocation;
                    imageSaveParam.FontSize = _currentProjectSetting.FontSize;
                    imageSaveParam.SaveResultImageOkAlgorithmRoi = _currentProjectSetting.SaveResultImageOkAlgorithmRoi;
                    imageSaveParam.SaveResultImageNgAlgorithmRoi = _currentProjectSetting.SaveResultImageNgAlgorithmRoi;
                    imageSaveParam.SaveResultImageOkAlgorithmResult = _currentProjectSetting.SaveResultImageOkAlgorithmResult;
                    imageSaveParam.SaveResultImageNgAlgorithmResult = _currentProjectSetting.SaveResultImageNgAlgorithmResult;
                }

                if (!ImageSaveQueue.Enqueue(imageSaveParam))
                {
                    LoggerHelper.Error("源图保存命令发送失败, File：" + grayFilePath);
                }
            }
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="isNg">NG图像</param>
        /// <param name="ccdConfigIndex"></param>
        /// <param name="barCode"></param>
        /// <param name="isRawImage">是否是原始图像, 主要用于保存Raw图像和3D图像</param>
        public void SaveImage(IImage image, bool isNg, int ccdConfigIndex = 0, string barCode = null, bool isRawImage = false)
        {
            // A 3D image is delegated with all its arguments before any bitmap check, so the
            // NG_REDETECT, folder and naming logic of SaveImage3D applies to it.
            if (image.Is3DImage)
            {
                SaveImage3D(image, isRawImage, isNg, ccdConfigIndex, barCode);
                return;
            }

            // A 2D image without a bitmap has nothing to save.
            if (image?.BitmapImage == null)
            {
                return;
            }

            //NG重检时的临时图片，不保存
            if (image.BitmapImage.Tag != null && image.BitmapImage.Tag.ToString() == "NG_REDETECT")
            {
                return;
            }

            ImageSaveParam imageSaveParam = new ImageSaveParam();

            if (!isRawImage)
            {
                // Set only for result images; a raw image keeps the parameter's default.
                imageSaveParam.IsNg = isNg;       //检测结果图像
            }
            string prefix = GetPrefix();
            // Folder choice as in SaveImage3D: raw first, then NG or OK.
            string folderName = isRawImage ? "RawImages" : isNg ? "NGImages" : "OKImages";
            string filePath = MainDetectMgr.GetFilePathByExpression(FileDirectory.SavedImageFolder, MainDetectMgr.ImageFilePathExpression);
            filePath = Path.Combine(filePath, prefix + folderName, MainDetectMgr.AdditionalImageFolder);
            // Same rule as for 3D: a custom folder wins, e.g. <custom>/OKImages, without prefix or
            // additional folder.
            if (!string.IsNullOrWhiteSpace(MainDetectMgr.CustomizedImageFolder))
            {
                filePath = Path.Combine(MainDetectMgr.CustomizedImageFolder, folderName);
            }

            ImageFormat imgFormat;
            if (isRawImage)
            {
                imgFormat = _currentProjectSetting.SaveRawImageFormat.ToImageFormat();
            }
            else
            {
                imgFormat = isNg ? _currentProjectSetting.SaveNgImageFormat.ToImageFormat() : _currentProjectSetting.SaveOkImageFormat.ToImageFormat();
            }
            var saveFileName = _currentProjectSetting.UsingBarCodeAsImageFileName && !string.IsNullOrWhiteSpace(barCode) ? barCode : image.Sequence.ToString();
            // e.g. sequence 1234, CCDIndex 1, config 0 and PNG give "1234-CCD1-0.png"; with a bar
            // code "AB12" in use it becomes "AB12-CCD1-0.png".
            filePath = Path.Combine(filePath, $"{saveFileName}-{"CCD"}{image.CCDIndex}-{image.CameraConfigIndex}.{imgFormat.ToString().ToLower()}");

            imageSaveParam.FileName = filePath;
            imageSaveParam.SaveFormat = imgFormat;
            // The queue receives the bitmap from ImageUtility.CloneBitmap rather than
            // image.BitmapImage itself, with AutoDispose set on the parameter.
            Bitmap clonedBitmap = ImageUtility.CloneBitmap(image.BitmapImage);
            // Raw images use the raw resolution setting; result images, OK and NG, the result one.
            var resultSaveResolution = isRawImage ? _currentProjectSetting.SaveRawImageResolution : _currentProjectSetting.SaveResultImageResolution;
            imageSaveParam.Image = clonedBitmap;
            imageSaveParam.AutoDispose = true;
            if (resultSaveResolution > 0)
            {
                // A positive setting becomes a power of two, e.g. 1 gives 2 and 3 gives 8; zero or
                // a negative value leaves ZoomFactor at its default.
                imageSaveParam.ZoomFactor = (int)Math.Pow(2, resultSaveResolution);
            }

            //当为检测结果图像时，才需要将算法结果显示在图片上
            if (!isRawImage)
            {
                // Overlay tools are those with no reference image plus those whose reference image
                // belongs to ccdConfigIndex.
                imageSaveParam.AlgorithmTools = AlgorithmTools.Where(x => x.DetectionReferenceImage == null || (x.DetectionReferenceImage != null && x.DetectionReferenceImage.CameraConfigIndex == ccdConfigIndex)).ToList();
                imageSaveParam.PenWidth = _currentProjectSetting.PenWidth;
                imageSaveParam.DisplayAlgorithmIds = _currentProjectSetting.DisplayResultAlgorithmIds;
                imageSaveParam.AlgorithmToolIdsStringLocation = _currentProjectSetting.ResultAlgorithmToolIdsStringLocation;
                imageSaveParam.FontSize = _currentProjectSetting.FontSize;
                imageSaveParam.SaveResultImageOkAlgorithmRoi = _currentProjectSetting.SaveResultImageOkAlgorithmRoi;
                imageSaveParam.SaveResultImageNgAlgorithmRoi = _currentProjectSetting.SaveResultImageNgAlgorithmRoi;
                imageSaveParam.SaveResultImageOkAlgorithmResult = _currentProjectSetting.SaveResultImageOkAlgorithmResult;
                imageSaveParam.SaveResultImageNgAlgorithmResult = _currentProjectSetting.SaveResultImageNgAlgorithmResult;
            }

            if (!ImageSaveQueue.Enqueue(imageSaveParam))
            {
                // A rejected enqueue is only logged with the target path; the method returns
                // normally.
                LoggerHelper.Error("源图保存命令发送失败,File：" + filePath);
            }
        }

        /// <summary>
        /// 释放算法工具的图片
        /// </summary>
        public void DisposeImages()
        {
            // Images are disposed and the list cleared, which makes IsSettingImageFinished false
            // again so SetImages accepts the next cycle's images.
            foreach (var img in Images)
            {
                img?.Dispose();
            }
            Images.Clear();

            //释放所有算法工具的图片
            foreach (var algorithmTool in AlgorithmTools)
            {
                // Here only tools deriving from AbstractAlgorithmTool release their images; Run's
                // finally calls DisposeImage on every tool through the interface.
                if (algorithmTool is AbstractAlgorithmTool tool)
                {
                    tool.DisposeImage();
                }
            }
        }

        #endregion

        #region private 方法

        /// <summary>
        /// 设置所有算法工具的检测图像
        /// </summary>
        /// <param name="images">全部图像，一般每个方案只有一个</param>
        private void SetAlgorithmToolImage(List<ICapturedImage> images)
        {
            // Logged even when there are no images.
            LoggerHelper.Info("开始设置算法检测图像");

            if (images == null || images.Count == 0)
            {
                return;
            }
            foreach (var image in images)
            {
                // A null image or one that is not 8- or 24-bit is logged and skipped; the tools of
                // its config index get no new image from it.
                if (image == null)
                {
                    LoggerHelper.Error($"{_logHeader} 设置算法检测图像出错，图像为null");
                    continue;
                }

                if (!image.DisplayImage.Is8Or24Bitmap())
                {
                    LoggerHelper.Error($"{_logHeader} 设置算法检测图像出错，图像格式不是8位或24位");
                    continue;
                }

                // The tool list for this config, which also holds the math tools when this is the
                // last image of a complete set (see GetAlgorithmTools).
                var algorithmTools = GetAlgorithmTools(image.CameraConfigIndex);

                //缓存算法结果
                image.Result.AlgorithmTools = algorithmTools;

                foreach (var algorithmTool in algorithmTools)
                {
                    //数学运算工具不需要设置图像
                    if (algorithmTool is IMathematicalOperationTool)
                    {
                        continue;
                    }

                    // Every non-math tool of a 3D image gets its own clone, including tools that
                    // have a SourceImageAlgorithmTool.
                    if (image.Is3DImage)
                    {
                        Image3D imageClone = null;
                        // Up to three attempts: a throw is logged and followed by a 10 ms pause, a
                        // null result retries at once, and if all three fail the tool is left
                        // without a new image and no further error is raised.
                        for (int i = 0; i < 3; i++)
                        {
                            try
                            {
                                imageClone = image.Image3D.Clone() as Image3D;
                                if (imageClone != null)
                                {
                                    break;
                                }
                            }
                            catch
                            {
                                LoggerHelper.Error($"{_logHeader}, T{algorithmTool.Id} Image3D Clone失败次数：{i+1}");
                                Thread.Sleep(10);
                            }
                        }

                        if (imageClone != null)
                        {
                            algorithmTool.SetImage(imageClone);
                        }
                    }
                    else
                    {
                        //如果当前算法工具依赖其他算法工具，则不设置图像
                        if (algorithmTool.SourceImageAlgorithmTool == null)
                        {
                            // Each tool gets its own result of ImageUtility.CloneBitmap, retried
                            // up to three times in the same way as the 3D case.
                            Bitmap imageClone = null;
                            for (int i = 0; i < 3; i++)
                            {
                                try
                                {
                                    imageClone = ImageUtility.CloneBitmap(image.BitmapImage);
                                    if (imageClone != null)
                                    {
                                        break;
                                    }
                                }
                                catch
                                {
                                    LoggerHelper.Error($"{_logHeader}, T{algorithmTool.Id} Image Clone失败次数：{i+1}");
                                    Thread.Sleep(10);
                                }
                            }

                            if (imageClone != null)
                            {
                                algorithmTool.SetImage(imageClone);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取保存图像的文件名前缀
        /// </summary>
        /// <returns></returns>
        private string GetPrefix()
        {
            //优先使用流程开始时，工序的上一道工序的检测编号
            //当本工序同时存在前一工序检测编号与流程开始编号时，优先使用前一道工序的检测编号
            string prefix = string.Empty;
            // e.g. InitSequence "A7" and LotNo "L1" give "A7-"; a blank InitSequence with LotNo
            // "L1" gives "L1-"; both blank give an empty prefix.
            if (!string.IsNullOrWhiteSpace(InitSequence))
            {
                prefix = InitSequence + "-";
            }
            else if (!string.IsNullOrWhiteSpace(LotNo))
            {
                prefix = LotNo + "-";
            }

            return prefix;
        }

        /// <summary>
        /// 根据方案中的配置内容设置算法工具中的配置(参照，预处理，检测区域等)
        /// </summary>
        private bool SetAlgorithmToolsByCode()
        {
            // The flow with Index equal to CCDIndex supplies the reference images; without one
            // nothing is bound, and for a new instance ReferenceImageConfigIndexList stays null,
            // so the image set cannot become complete.
            var processFlow = ProjectManager.CurrentProject.ImageProcessFlowMap.Values.FirstOrDefault(x => x.Index == CCDIndex);
            if (processFlow == null)
            {
                return false;
            }

            // TickCount in milliseconds; the finally block logs the duration whether the try block
            // returns normally or throws.
            var elapsedTime = Environment.TickCount;
            try
            {
                // Same list object as AlgorithmTools, so removals wait until after the loop;
                // changing a List while it is enumerated throws InvalidOperationException.
                var ccdAlgorithmTools = AlgorithmTools;
                var errorAlgorithmTools = new List<IAlgorithmTool>();
                var ccdConfigIndexes = new List<int>();


                //定位算法和它的后续算法的参照需要克隆
                var needCloneReferenceImageCodeCount = new Dictionary<string, int>();
                // Counts position-correction tools per reference code; e.g. two such tools with
                // code "R1" give R1 → 2, so each later gets its own clone of that reference, while
                // a lone one shares the original.
                var needCloneReferenceImageCodes = ccdAlgorithmTools.Where(x => x is AbstractPositionCorrectionAlgorithmTool && !string.IsNullOrWhiteSpace(x.DetectionReferenceImageCode))
                    .GroupBy(g => g.DetectionReferenceImageCode);
                foreach (var grouped in needCloneReferenceImageCodes)
                {
                    needCloneReferenceImageCodeCount.Add(grouped.Key, grouped.Count());
                }

                foreach (var algorithmTool in ccdAlgorithmTools)
                {
                    //数学运算工具不需要设置图像
                    if (algorithmTool is IMathematicalOperationTool)
                    {
                        continue;
                    }

                    // Math tools are skipped entirely: they get no Init, no reference image, no
                    // LengthPerPixel and add no config index.
                    algorithmTool.Init(ccdAlgorithmTools);

                    var referenceImage = processFlow.GetReferenceImage(algorithmTool.DetectionReferenceImageCode);

                    // A tool whose reference code is not found in the flow is collected here and
                    // removed after the loop.
                    if (referenceImage == null)
                    {
                        errorAlgorithmTools.Add(algorithmTool);
                        continue;
                    }

                    // Only position-correction tools whose code is shared by more than one of them
                    // get a clone; every other tool receives the flow's reference object as
                    // returned.
                    var shouldClone = algorithmTool is AbstractPositionCorrectionAlgorithmTool
                        && needCloneReferenceImageCodeCount.TryGetValue(algorithmTool.DetectionReferenceImageCode, out int referenceImageCodeCount) && referenceImageCodeCount > 1;

                    //通过ics方案工具控制参照
                    algorithmTool.DetectionReferenceImage = shouldClone ? (IReferenceImage)((ICloneable)referenceImage).Clone() : referenceImage;

                    //算法工具参照相机平比依赖于方案的像平比
                    algorithmTool.LengthPerPixel = LengthPerPixel;

                    // Each bound tool contributes its config index; these become the indexes an
                    // image set must cover.
                    ccdConfigIndexes.Add(algorithmTool.DetectionReferenceImage.CameraConfigIndex);
                }

                //移除需要检测参照不存在的算法工具
                foreach (var algorithmTool in errorAlgorithmTools)
                {
                    // Removed tools drop out of every later step, including dependency wiring and
                    // runs.
                    AlgorithmTools.Remove(algorithmTool);
                    LoggerHelper.Error($"{_logHeader}, Init AlgorithmTool T{algorithmTool.Id} Fail，DetectionReferenceImage {algorithmTool.DetectionReferenceImageCode} Not Found");
                }

                // Duplicates are dropped, e.g. [0, 0, 1] becomes [0, 1].
                ReferenceImageConfigIndexList = ccdConfigIndexes.Distinct().ToList();

                // True only when every non-math tool found its reference image.
                return errorAlgorithmTools.Count == 0;
            }
            catch (Exception ex)
            {
                // On an exception the bindings made so far stay and false is returned.
                LoggerHelper.Error($"{_logHeader}, Init AlgorithmTools Error:" + ex.Message, ex);
                return false;
            }
            finally
            {
                elapsedTime = Environment.TickCount - elapsedTime;
                LoggerHelper.Debug($"{_logHeader}, Init AlgorithmTools Finished,{elapsedTime} ms");
            }
        }

        /// <summary>
        /// 初始化算法依赖
        /// </summary>
        public void InitAlgorithmTools(IEnumerable<IAlgorithmTool> allProjectAlgorithmTools)
        {
            // The lock plus _initialized make initialization run once per instance even with
            // concurrent callers; Reset does not clear the flag, so bindings persist across
            // cycles.
            lock (AlgorithmTools)
            {
                if (_initialized)
                {
                    return;
                }

                var elapsedTime = Environment.TickCount;

                //根据方案中的配置内容设置算法工具中的配置(参照，预处理，检测区域等)
                SetAlgorithmToolsByCode();

                // Wiring runs after references are bound and on the list left after removals; ids
                // are resolved against the passed collection, which may hold tools outside this
                // flow.
                foreach (var algorithmTool in AlgorithmTools)
                {
                    SetAlgorithmToolsToDependOn(allProjectAlgorithmTools, algorithmTool, algorithmTool.Ids4AlgorithmToolsToDependOn);
                }

                _initialized = true;

                elapsedTime = Environment.TickCount - elapsedTime;

                LoggerHelper.Debug($"{_logHeader} 初始化算法依赖结束，{elapsedTime}ms");
            }
        }

        /// <summary>
        /// 设置算法工具的所依赖于的其他算法工具
        /// </summary>
        /// <param name="allAlgorithmTools">全部算法工具</param>
        /// <param name="algorithmTool">要设置的算法工具对象</param>
        /// <param name="ids">算法工具所依赖的多个算法工具ID</param>
        private void SetAlgorithmToolsToDependOn(IEnumerable<IAlgorithmTool> allAlgorithmTools, IAlgorithmTool algorithmTool, List<string> ids)
        {
            // Example: tool T1 with ids [T2, T2, T1] and source-image tool T3 yields [T2, T2]
            // after the id loop (T1 is its own id), then [T2, T2, T3]; Distinct leaves [T2, T3]
            // for the tool to store.
            var toDependOns = new List<IAlgorithmTool>();

            // A null id list counts as empty; ids with no match and the tool's own id are dropped
            // without a log.
            foreach (var id in ids ?? new List<string>())
            {
                // If the collection holds several tools with the id, the first wins.
                var toDependOn = allAlgorithmTools.FirstOrDefault(x => x.Id == id);
                if (toDependOn != null && toDependOn.Id != algorithmTool.Id)
                {
                    toDependOns.Add(toDependOn);
                }
            }

            //添加其他的数据源依赖为算法依赖项
            if (algorithmTool.SourceImageAlgorithmTool != null && toDependOns.All(x => x.Id != algorithmTool.SourceImageAlgorithmTool.Id))
            {
                // The tools supplying this tool's source image, position correction, coordinate
                // system, datum plane and mask are added as dependencies too, each only when no
                // entry with the same Id is present yet.
                toDependOns.Add(algorithmTool.SourceImageAlgorithmTool);
            }
            // The cast to AbstractAlgorithmTool reads the Id and the cast to IAlgorithmTool adds
            // the object, so it must be both or an InvalidCastException is thrown; the same holds
            // for the coordinate-system and datum-plane tools below.
            if (algorithmTool.PositionCorrectionAlgorithmTool != null && toDependOns.All(x => x.Id != ((AbstractAlgorithmTool)algorithmTool.PositionCorrectionAlgorithmTool).Id))
            {
                toDependOns.Add((IAlgorithmTool)algorithmTool.PositionCorrectionAlgorithmTool);
            }

            if (algorithmTool.CoordinateSystemAlgorithmTool != null && toDependOns.All(x => x.Id != ((AbstractAlgorithmTool)algorithmTool.CoordinateSystemAlgorithmTool).Id))
            {
                toDependOns.Add((IAlgorithmTool)algorithmTool.CoordinateSystemAlgorithmTool);
            }

            if (algorithmTool.DatumPlaneAlgorithmTool != null && toDependOns.All(x => x.Id != ((AbstractAlgorithmTool)algorithmTool.DatumPlaneAlgorithmTool).Id))
            {
                toDependOns.Add((IAlgorithmTool)algorithmTool.DatumPlaneAlgorithmTool);
            }

            if (algorithmTool.MaskImageAlgorithmTool != null && toDependOns.All(x => x.Id != algorithmTool.MaskImageAlgorithmTool.Id))
            {
                toDependOns.Add(algorithmTool.MaskImageAlgorithmTool);
            }

            //由算法工具自己设置依赖的算法工具
            algorithmTool.SetAlgorithmToolsToDependOn(toDependOns.Distinct().ToList());
        }

        /// <summary>
        /// 开始检测
        /// </summary>
        /// <param name="ccdConfigIndex">算法归属于哪个配置的图像</param>
        public bool Run(int ccdConfigIndex = 0)
        {
            // Each profiler.Start marks a new named stage; the breakdown is logged below when the
            // total passes one second.
            var profiler = new Profiler();
            profiler.Start("ExecutionCondition");

            // Starts the clock behind TimeElapsed.
            StartWatch();

            var methodName = $"{_logHeader}-{ccdConfigIndex} 检测";
            LoggerHelper.Debug($"{methodName}开始");

            try
            {
                //不执行
                if (ExecutionCondition.Type == ExecutionType.DoNotExecute)
                {
                    // Marking the flow cancelled lets dependants see it; the finally block still
                    // signals ProcessFinishedEvent, so nothing waiting on this flow hangs.
                    IsCancelExcute = true;
                    LoggerHelper.Info($"{methodName}的执行条件为{ExecutionCondition.Type}，直接返回");
                    return false;
                }
                else if (ExecutionCondition.Type == ExecutionType.Conditional)
                {
                    // Names are sorted as strings, so CCD10 is listed before CCD2.
                    LoggerHelper.Info($"{methodName}开始等待依赖CCD执行完成：[{ExecutionCondition.Conditions.Select(x => "CCD" + x.ReadableCcdIndex).OrderBy(it=>it).Join(',')}]");

                    var tasks = new List<Task>();
                    foreach (var item in ExecutionCondition.Conditions)
                    {
                        // A dependency not found in the project detection is only warned about,
                        // and is neither waited for nor checked below.
                        var flowDetection = ProjectDetection.GetImageProcessFlowDetection(item.CcdIndex);
                        if (flowDetection == null)
                        {
                            LoggerHelper.Warn($"{methodName}执行时未找到依赖的CCD{item.ReadableCcdIndex}");
                            continue;
                        }
                        // One pool task per dependency blocks on its event; WaitAll has no
                        // timeout, so this Run continues only after every found dependency has
                        // signalled, which that flow does in its own Run finally block.
                        tasks.Add(
                            Task.Run(() =>
                            {
                                flowDetection.ProcessFinishedEvent.WaitOne();

                                LoggerHelper.Debug($"{methodName}依赖的CCD{item.ReadableCcdIndex} 执行完成了");
                            })
                        );
                    }

                    Task.WaitAll(tasks.ToArray());

                    LoggerHelper.Info($"{methodName}结束等待依赖CCD执行完成");

                    foreach (var item in ExecutionCondition.Conditions)
                    {
                        var dependCcdDetection = ProjectDetection.GetImageProcessFlowDetection(item.CcdIndex);
                        if (dependCcdDetection != null)
                        {
                            // Example: ExecuteIfOk true and dependency NG gives true == true, so
                            // this flow is cancelled; ExecuteIfOk false and dependency OK gives
                            // false == false, also cancelled. A dependency that is not finished
                            // reports IsNG false and counts as OK.
                            if (dependCcdDetection.IsCancelExcute || item.ExecuteIfOk == dependCcdDetection.IsNG)
                            {
                                IsCancelExcute = true;
                                LoggerHelper.Info($"{methodName}不满足执行条件(CCD{item.ReadableCcdIndex}.OK=={item.ExecuteIfOk})，直接返回");
                                return false;
                            }
                        }
                    }
                }

                //获取相同检测配置索引的算法工具(相机拍照参数配置索引有可能不同，可通过软件控制采用特定的相机配置)
                var images = Images.Where(x => x.CameraConfigIndex == ccdConfigIndex).ToList();

                bool isNG = false;

                // Raw images are queued before tools touch them; then tools get clones, run in
                // dependency waves, and the result images are saved with the outcome.
                profiler.Start("SaveRawImage");
                SaveRawImage(images);

                profiler.Start("SetAlgorithmToolImage");
                SetAlgorithmToolImage(images);

                profiler.Start("StartProcessImageByDependence");
                isNG = StartProcessImageByDependence(ccdConfigIndex);

                profiler.Start("SaveResultImage");
                SaveResultImage(images, ccdConfigIndex, isNG);

                // Runs over 1000 ms are logged at error level with the per-stage breakdown.
                if (profiler.GetTotalElapsedTime() > 1000)
                {
                    LoggerHelper.Error($"{methodName}, RunAlgorithmToolParallel={AppSetting.Instance.RunAlgorithmToolParallel}, {profiler.GetElapsedTimeString()}");
                }

                return isNG;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"{methodName}出错：{ex}");
                // Any exception counts as NG for this config index.
                return true;
            }
            finally
            {
                //释放所有算法工具的图片
                foreach (var algorithmTool in AlgorithmTools)
                {
                    // Tool images are released on every exit, so they live only for one Run.
                    algorithmTool.DisposeImage();
                }

                //所有图片是否检测完成
                if (IsSettingImageFinished)
                {
                    if (Images.TrueForAll(x => x.Result.IsFinished))
                    {
                        IsFinished = true;
                        YieldStatistics.Increment(IsNG);
                    }
                }

                // Signalled on every exit path, including the early returns and exceptions above,
                // releasing flows that wait on this one.
                ProcessFinishedEvent.Set();

                StopWatch();

                // IsNG here already reflects IsFinished if it was set just above.
                LoggerHelper.Info($"{methodName}结束，NG：{IsNG}，耗时(ms)：{TimeElapsed}");
            }
        }

        /// <summary>
        /// 开启算法检测任务(Parallel.Invoke)
        /// </summary>
        public bool StartProcessImageParallelInvoke(int ccdConfigIndex = 0)
        {
            // Runs every tool of the config index at once with Parallel.Invoke, without dependency
            // order; default options leave MaxDegreeOfParallelism at -1, the value logged below.
            var methodName = $"{_logHeader}-{ccdConfigIndex} 开启算法检测任务Parallel.Invoke";

            try
            {
                LoggerHelper.Info(methodName + " 开始");

                //获取要检测的算法工具
                var algorithmTools = GetAlgorithmTools(ccdConfigIndex);

                var parallelOptions = new ParallelOptions();

                LoggerHelper.Debug($"{parallelOptions.MaxDegreeOfParallelism}");
                //启动并行任务并等待完成
                var algorithmTaks = algorithmTools.Select(x => new Action(() =>
                {
                    x.Sequence = Sequence;
                    x.ProcessFinishedEvent.Reset();
                    x.Run();
                }));
                Parallel.Invoke(parallelOptions, algorithmTaks.ToArray());

                // NG if any tool of this config reports NG.
                var isNG = algorithmTools.Any(x => x.IsNg);

                StopWatch();

                LoggerHelper.Info($"{methodName}结束，NG：{isNG}，耗时(ms)：{TimeElapsed}");

                return isNG;
            }
            catch (AggregateException aex)
            {
                // Parallel.Invoke wraps tool exceptions in one AggregateException; their messages
                // are joined and the run counts as NG.
                StringBuilder error = new StringBuilder();
                foreach (var ex in aex.InnerExceptions)
                {
                    error.Append(ex.Message + " " + Environment.NewLine);
                }
                LoggerHelper.Error($"{methodName} 并行任务出错:{error}");
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"{methodName}出错：{ex.Message}");
                // Other exceptions also count as NG.
                return true;
            }
        }

        /// <summary>
        /// 开启算法检测任务(Parallel.ForEach)
        /// </summary>
        public void StartProcessImageParallel(long sequence)
        {
            // Exceptions from any phase end the method with a log entry only; nothing is returned
            // to the caller.
            try
            {
                LoggerHelper.Info($"{_logHeader} 开启算法检测任务Parallel.ForEach开始");

                //按照CPU的核心数量设置并行度
                var parallelOptions = new ParallelOptions
                {
                    MaxDegreeOfParallelism = Environment.ProcessorCount
                };

                //启动并行运行任务
                //https://docs.microsoft.com/zh-cn/dotnet/standard/parallel-programming/how-to-speed-up-small-loop-bodies
                ParallelLoopResult result = new ParallelLoopResult();
                var isCompleted = true;

                // Phases: position-adjustment tools first, then other non-math tools, then math
                // tools, each starting only after the previous Parallel.ForEach has returned
                // completed. This works on the whole AlgorithmTools list, not one config index,
                // and each ToolInfo must be a PluginInfo or the cast throws.
                var positionCorrectionTools = AlgorithmTools.Where(x => ((PluginInfo)x.ToolInfo).CategoryCode == "PositionAdjustment").ToList();
                if (positionCorrectionTools.Any())
                {
                    result = Parallel.ForEach(positionCorrectionTools, parallelOptions, (algorithmTool, state, index) =>
                    {
                        // Same per-tool preparation as the other runners: stamp sequence, reset
                        // the finish event, run.
                        algorithmTool.Sequence = sequence;
                        algorithmTool.ProcessFinishedEvent.Reset();
                        algorithmTool.Run();
                    });
                    isCompleted = result.IsCompleted;
                }

                var commonTools = AlgorithmTools.Where(x => ((PluginInfo)x.ToolInfo).CategoryCode != "PositionAdjustment" && !(x is IMathematicalOperationTool)).ToList();
                // Skipped when an earlier phase reported IsCompleted false.
                if (commonTools.Any() && isCompleted)
                {
                    result = Parallel.ForEach(commonTools, parallelOptions, (algorithmTool, state, index) =>
                    {
                        algorithmTool.Sequence = sequence;
                        algorithmTool.ProcessFinishedEvent.Reset();
                        algorithmTool.Run();
                    });
                    isCompleted = result.IsCompleted;
                }

                var mathTools = AlgorithmTools.Where(x => x is IMathematicalOperationTool).ToList();
                if (mathTools.Any() && isCompleted)
                {
                    result = Parallel.ForEach(mathTools, parallelOptions, (algorithmTool, state, index) =>
                    {
                        algorithmTool.Sequence = sequence;
                        algorithmTool.ProcessFinishedEvent.Reset();
                        algorithmTool.Run();
                    });
                    isCompleted = result.IsCompleted;
                }

                if (isCompleted)
                {
                    StopWatch();

                    LoggerHelper.Info($"{_logHeader} 开启算法检测任务Parallel.ForEach结束，NG：{IsNG}，耗时(ms)：{TimeElapsed}");
                }
                else
                {
                    LoggerHelper.Error($"{_logHeader} 开启算法检测任务Parallel.ForEach,执行异常：{isCompleted}");
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"{_logHeader} 开启算法检测任务Parallel.ForEach出错：{ex.Message}");
            }
        }

        /// <summary>
        /// 开始项目总检测任务(TaskFactory)
        /// </summary>
        public Task StartProcessImageTask(long sequence)
        {
            // Starts one task per tool immediately and returns the continuation; callers wait on
            // the returned task to know all tools have ended. If setup throws, a completed task is
            // returned instead.
            try
            {
                LoggerHelper.Info($"{_logHeader} 开启算法检测任务TaskFactory开始");

                //算法检测任务并行
                var tasks = new Task<OperationResult>[AlgorithmTools.Count];

                // Every tool in AlgorithmTools, math tools included, is started without phase or
                // dependency order.
                var taskFactory = new TaskFactory(TaskScheduler.Default);
                for (int i = 0; i < AlgorithmTools.Count; i++)
                {
                    // algorithmTool is declared inside the loop body, so each lambda captures its
                    // own tool rather than the shared counter i.
                    var algorithmTool = AlgorithmTools[i];
                    algorithmTool.Sequence = sequence;
                    algorithmTool.ProcessFinishedEvent.Reset();
                    tasks[i] = taskFactory.StartNew<OperationResult>(() => algorithmTool.Run());
                }

                //算法检测任务并行
                return taskFactory.ContinueWhenAll(tasks, (complatedTasks) =>
                {
                    try
                    {
                        StopWatch();
                        LoggerHelper.Info($"{_logHeader} 开启算法检测任务TaskFactory结束，NG：{IsNG}，耗时(ms)：{TimeElapsed}");

                        // Canceled, faulted or null-result tasks are logged one by one; Handle
                        // returning true marks each inner exception as observed.
                        foreach (var t in complatedTasks.Where(t => t.IsCanceled || t.IsFaulted || t.Result == null))
                        {
                            StringBuilder errors = new StringBuilder();
                            t.Exception?.Handle(ex =>
                            {
                                errors.AppendFormat("{0} ", ex.Message);
                                return true;
                            });
                            LoggerHelper.Error($"{_logHeader} 开启算法检测任务,出错ContinueWhenAll,tid:{t.Id},error:{errors.ToString()}");
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error($"{_logHeader} 开启算法检测任务出错ContinueWhenAll,error:{ex.ToString()}");
                    }
                });
            }
            catch (Exception ex)
            {
                LoggerHelper.Info($"{_logHeader} 开启算法检测任务TaskFactory出错：{ex.Message}");
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// 开始检测
        /// </summary>
        /// <param name="ccdConfigIndex">算法归属于哪个配置的图像</param>
        public bool StartProcessImage(int ccdConfigIndex)
        {
            // Same three-phase order as StartProcessImageParallel, but per config index and with
            // one Task.Run per tool; dependencies between tools are not consulted, results are not
            // passed to EVSDataMgr.SetAlgorithmToolResult, and exceptions from WaitAll reach the
            // caller.
            var profiler = new Profiler($"ImageProcessFlowDetection算法执行，Sequence={Sequence}, CCDIndex={CCDIndex}, CCDConfigIndex={ccdConfigIndex}");
            var methodName = $"{_logHeader}-{ccdConfigIndex}";

            // Logs the number of the processor the calling thread is running on.
            LoggerHelper.Info($"{_logHeader} 算法检测开始，Running on CPU #{NativeMethod.NtGetCurrentProcessorNumber()}");


            profiler.Start("GetAlgorithmTools");
            var algorithmToolInfos = GetAlgorithmTools(ccdConfigIndex);


            profiler.Start("InitAlgorithmTools");
            //初始化算法工具
            foreach (var algorithmTool in algorithmToolInfos)
            {
                // Tools are stamped with this flow's Sequence and their finish events reset before
                // any of them runs.
                algorithmTool.Sequence = Sequence;
                algorithmTool.ProcessFinishedEvent.Reset();
            }


            //存储并发执行的Task
            var tasks = new List<Task>();


            profiler.Start("PositionCorrectionTools");
            //只执行定位矫正算法
            #region 执行定位矫正算法

            var positionCorrectionTools = algorithmToolInfos.Where(x => ((PluginInfo)x.ToolInfo).CategoryCode == "PositionAdjustment").ToList();
            if (positionCorrectionTools.Any())
            {
                foreach (var algorithmTool in positionCorrectionTools)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        algorithmTool.Run();
                    }));
                }
            }

            //等待定位算法完成
            Task.WaitAll(tasks.ToArray());
            // Clearing lets the next phase reuse the list; WaitAll on an empty array returns at
            // once.
            tasks.Clear();
            #endregion


            profiler.Start("CommonAlgorithmTools");
            //只执行常规的算法
            #region 执行常规的算法
            var commonTools = algorithmToolInfos.Where(x => ((PluginInfo)x.ToolInfo).CategoryCode != "PositionAdjustment" && !(x is IMathematicalOperationTool)).ToList();
            if (commonTools.Any())
            {
                foreach (var algorithmTool in commonTools)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        algorithmTool.Run();
                    }));
                }
            }

            //等待计算算法完成
            Task.WaitAll(tasks.ToArray());
            tasks.Clear();
            #endregion


            profiler.Start("MathAlgorithmTools");
            //只执行数学计算算法
            #region 执行数学计算算法
            var mathTools = algorithmToolInfos.Where(x => x is IMathematicalOperationTool).ToList();
            if (mathTools.Any())
            {
                foreach (var algorithmTool in mathTools)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        algorithmTool.Run();
                    }));
                }
            }

            //等待数学计算算法完成
            Task.WaitAll(tasks.ToArray());
            tasks.Clear();
            #endregion

            StopWatch();


            // NG if any tool of this config index reports NG.
            var isNg = algorithmToolInfos.Any(x => x.IsNg);

            LoggerHelper.Debug($"{methodName} 算法检测结束，NG：{isNg}，耗时(ms)：{TimeElapsed}, {profiler.GetElapsedTimeString()}");

            return isNg;
        }

        /// <summary>
        /// Runs the tools in waves: each wave holds the tools whose dependencies have all
        /// completed, runs them in parallel, and adds them to the completed list. Example: T1 with
        /// no dependencies, T2 on T1, T3 on T1 and T2 give waves [T1], [T2], [T3]. The loop ends on
        /// an empty wave, so a tool whose dependency is outside this config's list, or that sits in
        /// a cycle, is never run and the loop does not spin.
        /// </summary>
        public bool StartProcessImageByDependence(int ccdConfigIndex)
        {

            var profiler = new Profiler($"ImageProcessFlowDetection算法执行，Sequence={Sequence}, CCDIndex={CCDIndex}, CCDConfigIndex={ccdConfigIndex}");
            var methodName = $"{_logHeader}-{ccdConfigIndex}";

            LoggerHelper.Info($"{_logHeader} 算法检测开始，Running on CPU #{NativeMethod.NtGetCurrentProcessorNumber()}");


            profiler.Start("GetAlgorithmTools");
            var algorithmToolInfos = GetAlgorithmTools(ccdConfigIndex);


            profiler.Start("InitAlgorithmTools");
            //初始化算法工具
            foreach (var algorithmTool in algorithmToolInfos)
            {
                algorithmTool.Sequence = Sequence;
                algorithmTool.ProcessFinishedEvent.Reset();
            }

            profiler.Start("RunAlgorithmTools");
            var completedAlgorithmTools = new List<IAlgorithmTool>();
            var readyAlgorithmTools = GetReadyAlgorithmTools(algorithmToolInfos, completedAlgorithmTools);
            while (readyAlgorithmTools.Count > 0)
            {
                RunAlgorithmTools(readyAlgorithmTools);
                completedAlgorithmTools.AddRange(readyAlgorithmTools);

                readyAlgorithmTools = GetReadyAlgorithmTools(algorithmToolInfos, completedAlgorithmTools);
            }

            StopWatch();

            // NG if any tool in the config's list reports NG, including tools that never became
            // ready.
            var isNg = algorithmToolInfos.Any(x => x.IsNg);

            LoggerHelper.Debug($"{methodName} 算法检测结束，NG：{isNg}，耗时(ms)：{TimeElapsed}, {profiler.GetElapsedTimeString()}");

            return isNg;
        }

        /// <summary>
        /// 获取依赖项已执行完成的算法工具		
        /// </summary>
        /// <param name="allAlgorithmTools">算法工具集合</param>
        /// <param name="completedAlgorithmTools">执行完成的算法工具</param>
        /// <returns></returns>
        public List<IAlgorithmTool> GetReadyAlgorithmTools(List<IAlgorithmTool> allAlgorithmTools, List<IAlgorithmTool> completedAlgorithmTools)
        {
            // Null inputs give an empty list, which ends the caller's loop.
            var readyAlgorithmTools = new List<IAlgorithmTool>();
            if (allAlgorithmTools == null || completedAlgorithmTools == null)
            {
                return readyAlgorithmTools;
            }

            foreach (var toolInfo in allAlgorithmTools)
            {
                //如果已运行过,则跳过
                if (completedAlgorithmTools.Contains(toolInfo))
                {
                    continue;
                }

                //所有依赖项已执行完成
                bool allDependsRun = true;
                // A tool with no dependencies is ready in the first wave; membership uses
                // List.Contains, so a dependency must match an entry of completedAlgorithmTools.
                foreach (var item in toolInfo.AlgorithmToolsToDependOn)
                {
                    if (!completedAlgorithmTools.Contains(item))
                    {
                        //有依赖项未执行完成
                        allDependsRun = false;
                        break;
                    }
                }
                if (allDependsRun)
                {
                    readyAlgorithmTools.Add(toolInfo);
                }
            }

            return readyAlgorithmTools;
        }

        /// <summary>
        /// Runs one wave: each tool gets its own pool task that runs it and then passes it to
        /// EVSDataMgr.SetAlgorithmToolResult. WaitAll blocks until the whole wave ends and rethrows
        /// tool failures as an AggregateException, which Run catches and turns into NG.
        /// </summary>
        public void RunAlgorithmTools(List<IAlgorithmTool> algorithmTools)
        {
            var tasks = new List<Task>();
            foreach (var item in algorithmTools)
            {
                tasks.Add(Task.Run(() =>
                {
                    item.Run();
                    EVSDataMgr.SetAlgorithmToolResult(item);
                }));
            }

            //等待算法完成
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// 获取算法工具
        /// </summary>
        /// <param name="ccdConfigIndex"></param>
        /// <returns></returns>
        public List<IAlgorithmTool> GetAlgorithmTools(int ccdConfigIndex)
        {
            //获取相同检测配置索引的算法工具
            var orderedTools = AlgorithmTools.Where(x => x.DetectionReferenceImage != null && x.DetectionReferenceImage.CameraConfigIndex == ccdConfigIndex)
                .OrderBy(o => o.DisplaySequence)
                .ThenBy(o => o.Id).ToList();


            // The list above keeps only tools bound to this config's reference image, ordered by
            // DisplaySequence then Id. Math tools are appended only when the image set is complete
            // and the last image added belongs to this config. Example: CcdConfigNumber 2 with
            // images added for config 0 then 1: GetAlgorithmTools(1) ends with the math tools,
            // GetAlgorithmTools(0) does not.
            if (IsSettingImageFinished
                && Images.LastOrDefault() is { } lastImg
                && lastImg.CameraConfigIndex == ccdConfigIndex)
            {
                //总是将次序调整在最后运行
                var lastOrderdTools = AlgorithmTools
                    .Where(x => x is IMathematicalOperationTool)
                    .OrderBy(o => o.DisplaySequence)
                    .ThenBy(o => o.Id);
                orderedTools.AddRange(lastOrderdTools);
            }

            return orderedTools;
        }

        private void StartWatch()
        {
            _datetimeBegin = DateTime.Now;
        }

        private void StopWatch()
        {
            // Wall-clock milliseconds since the last StartWatch, truncated to int; e.g. 1234.7 ms
            // gives 1234.
            TimeElapsed = (int)(DateTime.Now - _datetimeBegin).TotalMilliseconds;
        }

        /// <summary>
        /// Prepares for the next cycle: images released and cleared, each tool reset, cancel and
        /// finished flags cleared; tool bindings from InitAlgorithmTools stay because _initialized
        /// is kept.
        /// </summary>
        public void Reset()
        {
            DisposeImages();
            foreach (var algorithmTool in AlgorithmTools)
            {
                algorithmTool.Reset();
            }
            IsCancelExcute = false;
            IsFinished = false;
        }

        #endregion public 方法

        #region IDisposable成员

        /// <summary>
        /// Releases images and every tool that implements IDisposable; an exception during this is
        /// logged with the Sequence and not rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                DisposeImages();

                if (AlgorithmTools != null)
                {
                    foreach (var algorithmTool in AlgorithmTools)
                    {
                        if (algorithmTool is IDisposable item)
                        {
                            item.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"ImageProcessFlowDetection释放出错:Sequence={Sequence},Error:{ex.Message}");
            }
        }

        #endregion IDisposable成员
    }
}
