/*
 * Holds one image-processing flow (a CCD entry in a project) and keeps its JSON settings,
 * reference images, mask images and algorithm tools in step with folders under Project.BaseDir.
 * Save writes the JSON, then every reference and mask bitmap, then marks the project modified.
 * Load reads the images back before it initialises the tools, because each tool looks up its
 * detection reference image by code. Removing one image or tool deletes its file and then calls
 * Save; Delete drops everything from disk. Dispose only frees bitmaps and tools and leaves files
 * in place.
 */
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Storage;
using SysaLix.EVSLib.Common;
using SysaLix.EVSLib.Message;
using SysaLix.EVSLib.Notification;
using SysaLix.Log;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace SysaLix.EVSLib.Project
{
    public class ImageProcessFlowConfig : IDisposable
    {
        private int _index = 0;

        public int Index
        {
            get { return _index; }
            set
            {
                // The setter only fills Name while it is blank, so a later change of Index keeps
                // the first default. For example, setting Index to 2 on a fresh config names it
                // "CCD3".
                _index = value;
                if (string.IsNullOrWhiteSpace(Name))
                {
                    Name = $"CCD{Index + 1}";
                }
            }
        }

        /// <summary>
        /// One-based form of Index; Index 0 reads as 1.
        /// </summary>
        public int ReadableIndex => Index + 1;

        public string Name { get; set; } = null;

        /// <summary>
        /// These folder paths are recomputed from Project.BaseDir on each access, so Project must
        /// be set before any save, load or remove call touches the disk.
        /// </summary>
        private string ImageProcessFlowDir => Path.Combine(Project.BaseDir, @"ImageProcessFlow");

        private string ReferenceImageDir => Path.Combine(Project.BaseDir, @"ReferenceImage");

        private string MaskImageDir => Path.Combine(Project.BaseDir, @"MaskImage");

        private string AlgorithmToolThumbnailDir => Path.Combine(Project.BaseDir, @"AlgorithmToolThumbnail");

        private static readonly ImageFormat AlgorithmToolThumbnailFormat = ImageFormat.Png;

        public int MonitorPort { get; set; } = -1;

        public int DetectThreadCount { get; set; } = 1;
        public ICamera Camera { get; set; }
        public int SingalNeglectCount { get; set; }

        public List<ICameraConfig> CameraConfigs { get; set; } = new List<ICameraConfig>();
        public bool AllowModifyCameraConfigNumber { get; set; } = true;

        public SysaLix.EVSCore.Project.ISetting Setting { get; set; } = null;

        [JsonIgnore]
        public object Tag { get; set; } = null;

        [JsonIgnore]
        public ProjectConfig Project { get; set; } = null;

        /// <summary>
        /// One static JsonStorage is shared by every instance. Each flow is stored under its Index
        /// as the key, so changing Index makes later saves and deletes target a different entry.
        /// </summary>
        private static readonly IStorage Storage = new JsonStorage();

        public void Save()
        {
            // The order matters: the JSON settings go first, then every reference image, then
            // every mask, and only then is the project's modified time updated.
            Storage.Save($"{Index}", this, ImageProcessFlowDir);
            SaveReferenceImageFile();
            SaveMaskImageFile();
            this.Project.SaveModifiedDateTime();
        }

        #region AlgorithmTools
        /// <summary>
        /// Keyed by tool Id. GetNextAlgorithmToolId builds these keys as Index + 1 followed by a
        /// two-digit number.
        /// </summary>
        public SortedDictionary<string, IAlgorithmTool> AlgorithmTools { get; set; } = new SortedDictionary<string, IAlgorithmTool>();

        public CcdExecutionCondition ExecutionCondition { get; set; } = new CcdExecutionCondition();

        private void UpdateAlgorithmToolOutputProperty()
        {
            foreach (var algorithmTool in AlgorithmTools.Values)
            {
                var defaultOutputPropertys = algorithmTool.GetOutputProperties();
                var outputPropertyValues = algorithmTool.OutputProperties.Values.ToArray();
                foreach (var defaultOutputProperty in defaultOutputPropertys)
                {
                    var outputProperty = outputPropertyValues.FirstOrDefault(x => x.Property.Name == defaultOutputProperty.Name);
                    if (outputProperty != null)
                    {
                        if (defaultOutputProperty is PhysicalLengthUnitOutputProperty physicalLengthUnitOutputProperty)
                        {
                            outputProperty.Property = physicalLengthUnitOutputProperty;
                        }
                    }
                }
            }
        }

        public void Load()
        {
            // Reference images must be loaded before the tools. LoadAlgorithmTools resolves each
            // tool's DetectionReferenceImage through GetReferenceImage.
            LoadReferenceImages();
            LoadMaskImages();
            LoadAlgorithmTools();
        }

        public void Delete()
        {
            // Removes the stored settings and the image files. The tools are disposed and cleared,
            // but their thumbnail files are not deleted here.
            Storage.Delete($"{Index}", ImageProcessFlowDir);
            RemoveReferenceImages();
            RemoveMaskImages();
            RemoveAlgorithmTools();
        }

        public ImageProcessFlowConfig Clone()
        {
            var nip = this.SerializingClone();
            // Project is assigned on the copy before LoadAlgorithmTools, because the thumbnail
            // folder used there is derived from Project.BaseDir.
            nip.Project = this.Project;
            nip.LoadAlgorithmTools();
            // Each bitmap is given to the copy as its own cloned instance, so disposing one config
            // does not dispose the other's images. This loop assumes the copy already holds an
            // entry for every key.
            foreach (var item in ReferenceImages)
            {
                nip.ReferenceImages[item.Key].BitmapImage = ImageUtility.CloneBitmap(item.Value.BitmapImage);
            }
            foreach (var item in MaskImages)
            {
                nip.MaskImages[item.Key].BitmapImage = ImageUtility.CloneBitmap(item.Value.BitmapImage);
            }

            return nip;
        }

        public List<IAlgorithmTool> CloneAlgorithmTools()
        {
            var algorithmToolInstances = new List<IAlgorithmTool>();
            foreach (var item in AlgorithmTools.Values)
            {
                // Each tool must implement ICloneable. If a tool does not, the cast yields null
                // and the Clone call throws.
                algorithmToolInstances.Add((item as ICloneable).Clone() as IAlgorithmTool);
            }
            return algorithmToolInstances;
        }

        public IReferenceImage CreateReferenceImage()
        {
            IReferenceImage instance = new ReferenceImage();
            // The new image is not added to ReferenceImages. The caller must pass it to
            // AddReferenceImage once it has a Code and a bitmap.
            instance.ImageIndex = Util.NextSequenceInArray(ReferenceImages.Values.Select(x => x.ImageIndex).ToArray());
            return instance;
        }

        public void AddReferenceImage(IReferenceImage referenceImage)
        {
            // Entries without a bitmap are ignored. An existing Code is overwritten, and only the
            // given image is written to disk, not the whole set.
            if (referenceImage?.BitmapImage == null)
                return;
            if (ReferenceImages.ContainsKey(referenceImage.Code))
            {
                ReferenceImages[referenceImage.Code] = referenceImage;
            }
            else
            {
                ReferenceImages.Add(referenceImage.Code, referenceImage);
            }
            SaveReferenceImageFile(referenceImage);
        }

        private void SaveReferenceImageFile(object referenceImage2Save = null)
        {
            if (!Directory.Exists(ReferenceImageDir))
            {
                Directory.CreateDirectory(ReferenceImageDir);
            }
            // With no argument every stored image is written; otherwise only the given one. A 2D
            // image that is neither 8 nor 24 bit is silently not written.
            foreach (var referenceImage in referenceImage2Save == null ? ReferenceImages.Values.ToArray() : new IReferenceImage[] { referenceImage2Save as IReferenceImage })
            {
                if (referenceImage.Is3DImage)
                {
                    Image3DHelper.Save3DImage(ReferenceImageFileName(referenceImage), referenceImage.BitmapImage);
                }
                else if (referenceImage.BitmapImage.Is8Or24Bitmap())
                {
                    var fileName = ReferenceImageFileName(referenceImage);
                    // The file is encoded in the format named by the image's own Ext, which also
                    // forms the file name.
                    referenceImage.BitmapImage.Save(fileName, referenceImage.Ext.ToImageFormat());
                }
            }
        }

        public IReferenceImage GetReferenceImage(string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            ReferenceImages.TryGetValue(code, out var value);
            return value;
        }

        public void LoadReferenceImages()
        {
            // Bitmaps are replaced only when a file exists and decodes. The old bitmap is disposed
            // before the swap so its handle is released.
            foreach (var item in ReferenceImages.Values)
            {
                var fileName = ReferenceImageFileName(item);
                if (File.Exists(fileName))
                {
                    Bitmap refImage = null;
                    if (item.Is3DImage)
                    {
                        refImage = Image3DHelper.Load3DImage(fileName);
                    }
                    else
                    {
                        refImage = ImageUtility.LoadBitmap(fileName);
                    }
                    if (refImage != null)
                    {
                        item.BitmapImage?.Dispose();
                        item.BitmapImage = refImage;
                    }
                }
            }
            // The invalid entries are gathered first and removed after the loop, so the dictionary
            // is not changed while it is enumerated. A 3D entry whose bitmap is null also fails
            // the 16bpp grayscale check and is dropped.
            var nameList = new List<string>();
            foreach (var item in ReferenceImages)
            {
                var referenceImage = item.Value;
                if (referenceImage.Is3DImage)
                {
                    if(referenceImage.BitmapImage?.PixelFormat != PixelFormat.Format16bppGrayScale)
                    {
                        nameList.Add(item.Key);
                    }
                }
                else if (!referenceImage.BitmapImage.Is8Or24Bitmap())
                {
                    nameList.Add(item.Key);
                }
            }
            foreach (var name in nameList)
            {
                ReferenceImages.Remove(name);
            }
        }

        public bool RemoveReferenceImage(string code)
        {
            var referenceImage = GetReferenceImage(code);
            if (referenceImage == null)
                return false;
            var fileName = ReferenceImageFileName(referenceImage);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            referenceImage.BitmapImage?.Dispose();
            ReferenceImages.Remove(code);
            // Save rewrites the JSON and every remaining image and mask file, not just the entry
            // that changed.
            Save();
            return true;
        }

        public void RemoveReferenceImages()
        {
            // Files are deleted and bitmaps disposed for every entry, but nothing is persisted.
            // Delete pairs this with removing the stored JSON.
            foreach (var item in ReferenceImages)
            {
                var referenceImage = item.Value;
                var fileName = ReferenceImageFileName(referenceImage);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                referenceImage.BitmapImage?.Dispose();
            }
            ReferenceImages.Clear();
        }

        private void DisposeReferenceImages()
        {
            // Only frees the bitmaps. The entries stay in the dictionary with disposed images.
            if (ReferenceImages == null || ReferenceImages.Values.Count == 0) return;
            foreach (var item in ReferenceImages.Values)
            {
                item.BitmapImage?.Dispose();
            }
        }

        private string ReferenceImageFileName(IReferenceImage referenceImage)
        {
            return Path.Combine(ReferenceImageDir, referenceImage.Code + "." + referenceImage.Ext);
        }

        public SortedDictionary<string, IReferenceImage> ReferenceImages { get; set; } = new SortedDictionary<string, IReferenceImage>();

        public void AddMaskImage(IReferenceImage maskImage)
        {
            // Same rules as AddReferenceImage: entries without a bitmap are skipped, an existing
            // Code is replaced, and only this mask is written.
            if (maskImage?.BitmapImage == null)
                return;
            if (MaskImages.ContainsKey(maskImage.Code))
            {
                MaskImages[maskImage.Code] = maskImage;
            }
            else
            {
                MaskImages.Add(maskImage.Code, maskImage);
            }
            SaveMaskImageFile(maskImage);
        }

        private void SaveMaskImageFile(object maskImage2Save = null)
        {
            if (!Directory.Exists(MaskImageDir))
            {
                Directory.CreateDirectory(MaskImageDir);
            }
            foreach (var maskImage in maskImage2Save == null ? MaskImages.Values.ToArray() : new IReferenceImage[] { maskImage2Save as IReferenceImage })
            {
                if (maskImage.Is3DImage)
                {
                    Image3DHelper.Save3DImage(MaskImageFileName(maskImage), maskImage.BitmapImage);
                }
                else if (maskImage.BitmapImage.Is8Or24Bitmap())
                {
                    var fileName = MaskImageFileName(maskImage);
                    // Masks are always encoded as PNG, whatever their Ext, although Ext still
                    // forms the file name.
                    maskImage.BitmapImage.Save(fileName, ImageFormat.Png);
                }
            }
        }

        public IReferenceImage GetMaskImage(string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            MaskImages.TryGetValue(code, out var value);
            return value;
        }

        public void LoadMaskImages()
        {
            foreach (var item in MaskImages.Values)
            {
                var fileName = MaskImageFileName(item);
                if (File.Exists(fileName))
                {
                    // A 3D mask goes through Image3DHelper and a 2D mask through
                    // ImageUtility.LoadBitmapFromFile. The old bitmap is disposed only when the
                    // new one loaded.
                    var bitmapImage = item.Is3DImage ? Image3DHelper.Load3DImage(fileName) : ImageUtility.LoadBitmapFromFile(fileName);
                    if (bitmapImage != null)
                    {
                        item.BitmapImage?.Dispose();
                        item.BitmapImage = bitmapImage;
                    }
                }
            }
            // Masks are kept only when their bitmap is 8 or 24 bit, or 16bpp grayscale for a 3D
            // mask. Entries are collected first
            // and removed afterwards so that the dictionary is not changed during enumeration.
            var nameList = new List<string>();
            foreach (var item in MaskImages)
            {
                var maskImage = item.Value;
                if (maskImage.Is3DImage ? maskImage.BitmapImage?.PixelFormat != PixelFormat.Format16bppGrayScale : !maskImage.BitmapImage.Is8Or24Bitmap())
                {
                    nameList.Add(item.Key);
                }
            }
            foreach (var name in nameList)
            {
                MaskImages.Remove(name);
            }
        }

        public bool RemoveMaskImage(string code)
        {
            var maskImage = GetMaskImage(code);
            if (maskImage == null)
                return false;
            var fileName = MaskImageFileName(maskImage);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            maskImage.BitmapImage?.Dispose();
            MaskImages.Remove(code);
            // As with reference images, Save rewrites the whole configuration and all image files.
            Save();
            return true;
        }

        public void RemoveMaskImages()
        {
            foreach (var item in MaskImages)
            {
                var maskImage = item.Value;
                var fileName = MaskImageFileName(maskImage);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                maskImage.BitmapImage?.Dispose();
            }
            MaskImages.Clear();
        }

        private void DisposeMaskImages()
        {
            // Frees the mask bitmaps without clearing the dictionary or touching files.
            if (MaskImages == null || MaskImages.Values.Count == 0) return;
            foreach (var item in MaskImages.Values)
            {
                item.BitmapImage?.Dispose();
            }
        }

        private string MaskImageFileName(IReferenceImage maskImage)
        {
            return Path.Combine(MaskImageDir, maskImage.Code + "." + maskImage.Ext);
        }

        public SortedDictionary<string, IReferenceImage> MaskImages { get; set; } = new SortedDictionary<string, IReferenceImage>();

        public IAlgorithmTool CreateAlgorithmTool(AlgorithmToolInfo toolInfo)
        {
            // A null toolInfo returns null. Otherwise the plugin factory creates the tool by its
            // Code and may also return null.
            var algorithmTool = toolInfo != null ? PluginCore.Plugin.PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>().GetAlgorithm(toolInfo.Code) : null;

            if (algorithmTool != null)
            {
                // Id and DisplaySequence are set before Init, which receives the existing tools.
                // The new tool is not in AlgorithmTools until AddOrUpdateAlgorithmTool is called.
                algorithmTool.Id = GetNextAlgorithmToolId();
                algorithmTool.DisplaySequence= GetNextAlgorithmToolSequence();
                algorithmTool.Init(AlgorithmTools.Values);
            }
            return algorithmTool;
        }
        public string GetNextAlgorithmToolId()
        {
            // Each existing Id must end in two digits, or Substring or Convert throws. For
            // example, if Util.NextSequenceInArray returned 3 for a flow with Index 0, the new Id
            // would be "103".
            var index = Util.NextSequenceInArray(AlgorithmTools.Values.Select(x => Convert.ToInt32(x.Id.Substring(x.Id.Length - 2))).ToArray());
            return $"{Index + 1}{index:D2}";
        }

        public int GetNextAlgorithmToolSequence()
        {
            // Uses the same sequence helper, over the DisplaySequence values of the current tools.
            return Util.NextSequenceInArray(AlgorithmTools.Values.Select(x => x.DisplaySequence).ToArray());
        }

        public IAlgorithmTool GetAlgorithmTool(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;
            AlgorithmTools.TryGetValue(id, out var value);
            return value;
        }

        public bool AddOrUpdateAlgorithmTool(IAlgorithmTool algorithmTool)
        {
            if (algorithmTool == null)
                return false;
            // An existing Id is replaced in place. The replaced instance is not disposed here.
            if (AlgorithmTools.ContainsKey(algorithmTool.Id))
            {
                AlgorithmTools[algorithmTool.Id] = algorithmTool;
            }
            else
            {
                AlgorithmTools.Add(algorithmTool.Id, algorithmTool);
            }
            // Without a Project the tool is only kept in memory. With one, its thumbnail is
            // written, the whole configuration is saved and subscribers are notified with this
            // flow's Index.
            if (Project!=null)
            {
                if (algorithmTool.ThumbIcon.IsValidImage())
                {
                    // Thumbnails are named "T" + Id with a lower-case png extension.
                    // RemoveAlgorithmTool and LoadAlgorithmTools rebuild the same path.
                    var fileName = Path.Combine(AlgorithmToolThumbnailDir, "T" + algorithmTool.Id + "." + AlgorithmToolThumbnailFormat.ToString().ToLower());
                    algorithmTool.ThumbIcon.Save(fileName, AlgorithmToolThumbnailFormat);
                }
                Save();
                var notificationData = new AlgorithmToolResultRefreshNotificationData();
                notificationData.AlgorithmTools = new IAlgorithmTool[] { algorithmTool };
                notificationData.CcdIndex = Index;
                EventNotificationCenter.Publish(notificationData);
            }
            return true;
        }

        public bool RemoveAlgorithmTool(string id)
        {
            // A null id throws, because SortedDictionary rejects null keys; an unknown id returns
            // false.
            if (!AlgorithmTools.TryGetValue(id, out var algorithmTool))
            {
                return false;
            }
            // The tool is disposed before it is removed, then its thumbnail file is deleted and
            // the configuration saved.
            if (algorithmTool is IDisposable disposable)
            {
                disposable.Dispose();
            }

            AlgorithmTools.Remove(id);
            var fileName = Path.Combine(AlgorithmToolThumbnailDir, "T" + algorithmTool.Id + "." + AlgorithmToolThumbnailFormat.ToString().ToLower());
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            Save();
            return true;
        }

        public void RemoveAlgorithmTools()
        {
            foreach (var item in AlgorithmTools)
            {
                // Disposes and clears the tools in memory only. Their thumbnail files are left on
                // disk.
                if (item.Value is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
            AlgorithmTools.Clear();
        }

        private void DisposeAlgorithmTools()
        {
            // Unlike RemoveAlgorithmTools, this keeps the disposed tools in the dictionary.
            foreach (var item in AlgorithmTools)
            {
                if (item.Value is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        public void LoadAlgorithmTools()
        {
            // The folder is created here so later thumbnail saves and lookups have a target.
            if (!Directory.Exists(AlgorithmToolThumbnailDir))
            {
                Directory.CreateDirectory(AlgorithmToolThumbnailDir);
            }
            var messageBuilder = new StringBuilder();
            // The keys are copied to an array so that null entries (tools that did not
            // deserialize) can be removed during the loop. Each one adds a line to the error
            // message.
            foreach (var key in AlgorithmTools.Keys.ToArray())
            {
                if (AlgorithmTools[key] == null)
                {
                    messageBuilder.Append("算法T" + key + " 加载出错，未能正确序列化! " + Environment.NewLine);
                    AlgorithmTools.Remove(key);
                }
            }
            foreach (var item in AlgorithmTools)
            {
                var algorithmTool = item.Value;
                // Every tool is initialised with the full tool set, so all null entries must be
                // removed first.
                algorithmTool.Init(AlgorithmTools.Values);
                // A code with no matching reference image, or an empty code, leaves
                // DetectionReferenceImage null.
                algorithmTool.DetectionReferenceImage = GetReferenceImage(algorithmTool.DetectionReferenceImageCode);
                var fileName = Path.Combine(AlgorithmToolThumbnailDir, "T" + algorithmTool.Id + "." + AlgorithmToolThumbnailFormat.ToString().ToLower());
                if (File.Exists(fileName))
                {
                    algorithmTool.ThumbIcon = ImageUtility.LoadImageFromFile(fileName);
                }
            }
            // Load failures are both logged and shown to the user as a tooltip message.
            if (messageBuilder.Length > 0)
            {
                LoggerHelper.Error(messageBuilder.ToString(), null);
                MessageCenter.Instance.Error(messageBuilder.ToString(), MessageMode.ToolTip);
            }
        }
        #endregion

        public void Dispose()
        {
            // Frees bitmaps and tools but keeps every entry and file, so Load or Save must not be
            // relied on afterwards.
            DisposeReferenceImages();
            DisposeMaskImages();
            DisposeAlgorithmTools();
        }
    }
}
