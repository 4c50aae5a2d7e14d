/*
 * Runs a pool of background workers that take queued image-save requests and write each image to
 * disk as BMP, JPEG, PNG or a 3D image. Before saving, a worker can draw each inspection tool's
 * ROIs and results onto a copy of the image and scale it. Init creates the shared queue and
 * cancellation source and starts the workers, Enqueue hands items to them, and Uninit cancels them
 * and disposes the queue, so Init must come before Enqueue. Each worker pins itself to one CPU and
 * takes one item at a time. It renders through RenderOutputRoi, RenderDetecionResult and the two
 * Draw helpers, then saves through SaveImageAsync, which raises OnImageSaved for each written
 * file.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Common;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Settings;
using SysaLix.Geometry;
using SysaLix.Log;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SysaLix.EVSLib.Output
{


    /// <summary>
    /// 保存图像队列
    /// </summary>
    public static class ImageSaveQueue
    {

        /// <summary>
        /// 取消线程标记
        /// </summary>
        private static CancellationTokenSource _cancellationToken;

        /// <summary>
        /// When true, each worker logs a debug line per saved image with its save time and the
        /// number of items still queued.
        /// </summary>
        public static bool EnableLog { get; set; } = false;
        /// <summary>
        /// Milliseconds a worker waits on the queue before looping back to re-check cancellation,
        /// so an idle worker sees a cancelled token within about a second.
        /// </summary>
        const int DequeueItemMaxTimeout = 1000;

        /// <summary>
        /// 保存队列里图像数据
        /// </summary>
        public static int Count => _saveImageQueue.Count;


        /// <summary>
        /// Raised once per file written by SaveImage or SaveImageAsync, with the full path as
        /// argument. A saved raw copy raises it a second time with its own path. In SaveImageAsync
        /// it runs on the thread-pool task that did the save.
        /// </summary>
        public static event EventHandler<string> OnImageSaved;

        /// <summary>
        /// Sender is null because the class is static. The null-conditional skips the call when no
        /// handler is attached.
        /// </summary>
        private static void RaiseImageSaved(string filePath)
        {
            OnImageSaved?.Invoke(null, filePath);
        }

        /// <summary>
        /// True between a completed Init and the next Uninit. Enqueue refuses items while it is
        /// false.
        /// </summary>
        public static bool Initialized => _initialized;

        /// <summary>
        /// Worker count given to Init. Each worker also reads it to spread the workers over CPUs.
        /// </summary>
        public static int Threads { get; private set; } = 1;

        /// <summary>
        /// Calls after a successful Init return at once and keep the first thread count. A new
        /// worker count takes effect only after Uninit.
        /// </summary>
        public static void Init(int threads = 1)
        {
            if (_initialized)
            {
                return;
            }

            Threads = threads;
            // Replaces the queue and token so that a restart after Uninit does not reuse the
            // disposed queue or the already-cancelled token.
            _saveImageQueue = new SemaphoreSlimQueueWorker<ImageSaveParam>();
            _cancellationToken = new CancellationTokenSource();

            LoggerHelper.Info($"共启动{Threads}个线程保存图像");

            for (int i = 0; i < Threads; i++)
            {
                // Copy of the loop variable: a for loop shares one i across iterations, so a
                // lambda capturing i could read it after later increments, for example with every
                // worker seeing Threads.
                int index = i;
                // The token passed here only prevents a worker that has not started yet. Running
                // workers stop by polling the token in their loop.
                Task.Run(() => SaveImage2Disk(index), _cancellationToken.Token);
            }

            // Set only after every worker task has been scheduled, so Enqueue does not accept
            // items before consumers exist.
            _initialized = true;
        }
        /// <summary>
        /// Worker loop for one save thread; indexThreadObj is its 0-based index from Init. It runs
        /// until the shared token is cancelled. An exception while handling one item is logged, and
        /// the loop carries on with the next item.
        /// </summary>
        private static async Task SaveImage2Disk(object indexThreadObj)
        {
            var threads = Environment.ProcessorCount;
            var threadsPerAlgorithmType = Settings.ProjectManager.CurrentProject.ImageProcessFlowMap.Count;
            // Reserves the first CPUs, one per image-process flow, only when the machine has at
            // least twice as many logical processors as flows. Otherwise workers are placed
            // starting from CPU 0.
            var preCore = threads >= threadsPerAlgorithmType * 2 ? threadsPerAlgorithmType : 0;
            var indexThread = Convert.ToInt32(indexThreadObj);
            var sufferThreads = threads - preCore;
            // Workers per remaining CPU, rounded up. Example: 8 processors and 2 flows give
            // preCore 2 and 6 free CPUs. With Threads 4 this is ceil(4/6) = 1, so workers 0 to 3
            // land on CPUs 2 to 5. With Threads 12 it is 2, and worker 5 goes to CPU 5/2 + 2 = 4.
            var sufferThreadsPerSufferCore = (int)(Math.Ceiling(Threads * (double)1 / sufferThreads));
            var cpuIndex = indexThread / sufferThreadsPerSufferCore + preCore;
            // Pins the thread running this worker at start to cpuIndex. The log line shows that
            // index and the matching single-bit mask.
            Util.SetCurrentThreadAffinity(cpuIndex);
            LoggerHelper.Info($"图像保存线程启动：{Thread.CurrentThread.ManagedThreadId}," +
                $"运行在 CPU#: {cpuIndex}, UintPtr:{1 << cpuIndex}");

            // The null check covers the token field not being set yet. The loop ends once Uninit
            // cancels the token.
            while (_cancellationToken != null && !_cancellationToken.IsCancellationRequested)
            {
                // Declared outside the try so the catch can log which file failed. It stays empty
                // if the failure happens before an item is taken.
                string filename = string.Empty;  //文件保存名称
                try
                {
                    // This short pause before each take, together with the 200 ms pause after each
                    // save, limits how fast one worker drains the queue.
                    await Task.Delay(30);
                    ImageSaveParam item;
                    // A false return, such as after the timeout with nothing queued, sends the
                    // loop back to the cancellation check.
                    if (!_saveImageQueue.Take(out item, _cancellationToken.Token, DequeueItemMaxTimeout)) { continue; }
                    // Items with no usable image are logged and skipped without being saved.
                    if (item == null || !item.Image.IsValidImage())
                    {
                        LoggerHelper.Error("无效的图像格式，保存操作异常" + (item?.FileName), null);
                        continue;
                    }

                    DateTime startTicks = DateTime.Now;
                    filename = item.FileName;

                    Bitmap rawBitmap = null;
                    // A copy of the unrendered image is kept only when the item carries an OK/NG
                    // verdict. It is then saved beside the rendered one with a -Raw suffix.
                    if (item.IsNg != null)
                        rawBitmap = item.Image.CloneBitmap();

                    Bitmap saveBitmap = item.Image;
                    // Only a valid rendered bitmap replaces the original. For 3D items
                    // RenderOutputRoi returns item.Image itself. With no algorithm tools, or when
                    // drawing fails, it returns null.
                    var renderBitmap = RenderOutputRoi(item);
                    if (renderBitmap.IsValidImage())
                    {
                        saveBitmap = renderBitmap;

                    }
                    // The zoom factor is a divisor: 2448 x 2048 with factor 2 becomes 1224 x 1024.
                    // Zero or less leaves the size unchanged.
                    if (item.ZoomFactor > 0)
                    {
                        var width = saveBitmap.Width / item.ZoomFactor;
                        var height = saveBitmap.Height / item.ZoomFactor;
                        var zoomBmp = saveBitmap.ScaleBitmap(new Size(width, height));
                        if (zoomBmp.IsValidImage())
                        {
                            // ScaleBitmap may hand back the same instance; disposing it then would
                            // destroy the bitmap about to be saved. When saveBitmap is still
                            // item.Image it is left for item.Dispose to release.
                            if (zoomBmp != saveBitmap && saveBitmap != item.Image)
                            {
                                saveBitmap.Dispose();

                            }
                            saveBitmap = zoomBmp;
                        }
                        // The raw copy is scaled to the same target size as the saved image. A
                        // rendered bitmap has the source's size, so both files end up the same
                        // size.
                        if (rawBitmap != null)
                        {
                            var rawbmp = rawBitmap.ScaleBitmap(new Size(width, height));
                            if (rawbmp.IsValidImage())
                            {
                                // Same guard as above: the old raw copy is disposed only when
                                // scaling produced a new bitmap.
                                if (rawbmp != rawBitmap)
                                {
                                    rawBitmap.Dispose();
                                }
                                rawBitmap = rawbmp;
                            }
                        }

                    }
                    // Creates any missing folder on the target path before saving.
                    var directoryInfo = Path.GetDirectoryName(item.FileName);
                    if (!Directory.Exists(directoryInfo))
                    {
                        Directory.CreateDirectory(directoryInfo);
                    }
                    // 保存3D图像
                    if (item.Is3DImage)
                    {
                        // 3D items are written from item.Image by Image3DHelper. The rendered
                        // bitmap, the zoomed bitmap and the raw copy are not written for them.
                        Image3DHelper.Save3DImage(item.FileName, item.Image);
                    }
                    else
                    {
                        // Encoding runs on a thread-pool task inside SaveImageAsync and is
                        // awaited, so this worker does not take its next item until the file is
                        // written.
                        await SaveImageAsync(saveBitmap, item.FileName, item.SaveFormat, item.Quality);
                        if (rawBitmap != null)
                        {
                            // Builds the raw name by inserting -Raw before the last dot:
                            // img/part_01.jpg becomes img/part_01-Raw.jpg. A name with no dot
                            // gives index -1, and Substring then throws into the catch below.
                            var dotIndex = item.FileName.LastIndexOf(".");
                            var nameWithoutExtension = item.FileName.Substring(0, dotIndex);
                            var extension = item.FileName.Substring(dotIndex);
                            var rawName = nameWithoutExtension + "-Raw" + extension;
                            await SaveImageAsync(rawBitmap, rawName, item.SaveFormat, item.Quality);
                            rawBitmap.Dispose();
                        }

                    }
                    // Releases a rendered or zoomed copy made for this save. item.Image itself is
                    // not disposed by this step.
                    if (saveBitmap != item.Image)
                    {
                        saveBitmap.Dispose();
                    }
                    // The item is disposed once its files are written. Afterwards only its
                    // FileName is read, for the log line.
                    item.Dispose();

                    if (EnableLog)
                    {
                        double timeExecute = (DateTime.Now - startTicks).TotalMilliseconds;
                        LoggerHelper.Debug($"Image Save Ok, FileName: {item.FileName}, {timeExecute}ms, Image Left: {Count}");
                    }
                    // Pause after each saved item. An item that throws skips this pause, and the
                    // loop goes straight back to the cancellation check.
                    await Task.Delay(200);
                    item = null;
                    rawBitmap = null;
                }
                catch (Exception exp)
                {
                    // Errors from one item are logged with its file name and do not stop the
                    // worker.
                    LoggerHelper.Error("Image Save Error, Filename: " + filename + ", " + exp.Message, exp);
                }
            }
            LoggerHelper.Info($"图像保存线程停止：{Thread.CurrentThread.ManagedThreadId}");
        }

        /// <summary>
        /// Synchronous save that handles JPEG quality the same way as SaveImageAsync and raises
        /// OnImageSaved after writing.
        /// </summary>
        private static void SaveImage(Bitmap bmp, string filename, ImageFormat format, int quality)
        {
            if (format != ImageFormat.Jpeg)
            {
                bmp.Save(filename, format);
            }
            else
            {
                // Clamps JPEG quality to 0..100: 120 becomes 100 and -5 becomes 0.
                quality = quality < 0 ? 0 : quality;
                quality = quality > 100 ? 100 : quality;
                // GetEncoder finds the installed JPEG encoder by its format GUID. Setting a
                // quality needs this encoder overload of Save.
                ImageCodecInfo jpgEncoder = GetEncoder(ImageFormat.Jpeg);
                EncoderParameters encoderParameters = new EncoderParameters(1);
                encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                bmp.Save(filename, jpgEncoder, encoderParameters);
            }
            RaiseImageSaved(filename);
        }

        /// <summary>
        /// Writes bmp on a thread-pool task and raises OnImageSaved there once the file is written.
        /// JPEG gets an explicit quality; other formats use the default encoder for the given
        /// format.
        /// </summary>
        private static async Task SaveImageAsync(Bitmap bmp, string filename, ImageFormat format, int quality)
        {
            if (format == ImageFormat.Jpeg)
            {
                // Quality is clamped to the JPEG range 0..100 before it becomes the encoder's
                // Quality parameter.
                quality = quality < 0 ? 0 : quality;
                quality = quality > 100 ? 100 : quality;
                ImageCodecInfo jpgEncoder = GetEncoder(ImageFormat.Jpeg);
                // The using block wraps the awaited task, so the encoder parameters stay alive
                // until the save has finished.
                using (EncoderParameters encoderParameters = new EncoderParameters(1))
                {
                    encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                    await Task.Run(() => { bmp.Save(filename, jpgEncoder, encoderParameters); RaiseImageSaved(filename); });
                }
            }
            else
            {
                await Task.Run(() => { bmp.Save(filename, format); RaiseImageSaved(filename); });
            }

        }

        /// <summary>
        /// 取消任务
        /// </summary>
        public static void Uninit()
        {
            // Does nothing unless Init ran. Clearing the flag first makes Enqueue reject new items
            // while the workers wind down.
            if (!_initialized) return;
            _initialized = false;
            _cancellationToken?.Cancel();
            // Gives the workers 200 ms to observe the cancelled token before the queue they read
            // from is disposed.
            Thread.Sleep(200);
            _saveImageQueue.Dispose();
        }

        /// <summary>
        /// 队列中存储图像数据
        /// </summary>
        /// <param name="item">图像数据项</param>
        public static bool Enqueue(ImageSaveParam item)
        {
            // Enqueue takes ownership of item in every case. When no workers are running, the item
            // is disposed here and false is returned, so callers must not touch it afterwards.
            if (!_initialized)
            {
                LoggerHelper.Error("图像保存消耗任务尚未启动，Filename: " + item.FileName, null);
                item.Dispose();
                return false;
            }
            // Returns the queue's own Add result. When the item is taken, the worker that takes it
            // disposes it after saving.
            return _saveImageQueue.Add(item);
        }

        // 保存图像的格式数组
        public static string[] SaveImageFormats { get; set; } = new string[] { ImageFormat.Bmp.ToString(), ImageFormat.Jpeg.ToString(), ImageFormat.Png.ToString() };

        /// <summary>
        /// Returns the bitmap to save. For 3D items this is item.Image unchanged, and with no
        /// algorithm tools it is null. Otherwise it is a new annotated bitmap owned by the caller,
        /// or null if drawing failed.
        /// </summary>
        public static Bitmap RenderOutputRoi(ImageSaveParam item)
        {
            if (item.Is3DImage) { return item.Image; }
            Bitmap newBitmap = item.Image;
            var algorithmTools = item.AlgorithmTools;


            if (algorithmTools == null || algorithmTools.Count == 0)
            {
                return null;
            }

            return RenderDetecionResult(newBitmap, item.AlgorithmTools, item.PenWidth, item.FontSize, item.AlgorithmToolIdsStringLocation, item.DisplayAlgorithmIds, item.SaveResultImageOkAlgorithmRoi, item.SaveResultImageNgAlgorithmRoi, item.SaveResultImageOkAlgorithmResult, item.SaveResultImageNgAlgorithmResult);
        }



        /// <summary>
        /// Draws one detection ROI outline in the current pen colour. ROI types not matched by any
        /// case draw nothing. Errors are logged, not thrown, so one bad ROI does not stop the
        /// others from being drawn.
        /// </summary>
        private static void DrawDetectRoi(Graphics graphics, IRoiData roiData, Pen pen, Brush brush, Font font, int pointRadius)
        {
            try
            {
                switch (roiData)
                {
                    case SetCircleRoi setCircleROI:
                        {
                            graphics.DrawEllipse(pen, setCircleROI.Location.X - setCircleROI.Radius, setCircleROI.Location.Y - setCircleROI.Radius,
                                setCircleROI.Radius * 2, setCircleROI.Radius * 2);
                            break;
                        }
                    case SetEllipseRoi setEllipseRoi:
                        {
                            // Moves the origin to the ROI centre and rotates by its angle, so the
                            // shape can be drawn axis-aligned around (0,0). The two undo steps
                            // after it run in reverse order to restore the transform for the next
                            // shape.
                            graphics.TranslateTransform(setEllipseRoi.Location.X, setEllipseRoi.Location.Y);
                            graphics.RotateTransform(setEllipseRoi.Angle);
                            graphics.DrawEllipse(pen, -setEllipseRoi.Width / 2, -setEllipseRoi.Height / 2, setEllipseRoi.Width, setEllipseRoi.Height);
                            graphics.RotateTransform(-setEllipseRoi.Angle);
                            graphics.TranslateTransform(-setEllipseRoi.Location.X, -setEllipseRoi.Location.Y);
                            break;
                        }
                    case GraspCircleRoi graspCircleRoi:
                        {
                            graphics.DrawEllipse(pen, graspCircleRoi.Location.X - graspCircleRoi.OuterRadius, graspCircleRoi.Location.Y - graspCircleRoi.OuterRadius,
                                graspCircleRoi.OuterRadius * 2, graspCircleRoi.OuterRadius * 2);
                            break;
                        }
                    case SetRectRoi _:
                    // Line, point and rect grasp ROIs are all drawn as a rotated Width x Height
                    // rectangle centred on Location, using the same translate, rotate and undo
                    // steps.
                    case GraspLineRoi _:
                    case GraspPointRoi _:
                    case GraspRectRoi _:
                        {
                            graphics.TranslateTransform(roiData.Location.X, roiData.Location.Y);
                            graphics.RotateTransform(roiData.Angle);
                            graphics.DrawRectangles(pen, new RectangleF[] { new RectangleF(-roiData.Width / 2, -roiData.Height / 2, roiData.Width, roiData.Height) });
                            graphics.RotateTransform(-roiData.Angle);
                            graphics.TranslateTransform(-roiData.Location.X, -roiData.Location.Y);
                            break;
                        }
                    case SetSectorRoi setSectorRoi:
                        {
                            // Angles are in degrees; converting to radians gives the ends of the
                            // two radial edges. Example: centre (100,100), inner 10, outer 20,
                            // start 0 and end 90 give edges (110,100)-(120,100) and
                            // (100,110)-(100,120). Because image y grows downward, these points
                            // lie on the same clockwise arc that DrawArc draws.
                            double startAngleRadian = setSectorRoi.StartAngle / 180.0 * Math.PI;
                            double endAngleRadian = setSectorRoi.EndAngle / 180.0 * Math.PI;
                            var p11 = setSectorRoi.Location.X + (float)(setSectorRoi.InnerRadius * Math.Cos(startAngleRadian));
                            var p12 = setSectorRoi.Location.Y + (float)(setSectorRoi.InnerRadius * Math.Sin(startAngleRadian));
                            var p21 = setSectorRoi.Location.X + (float)(setSectorRoi.OuterRadius * Math.Cos(startAngleRadian));
                            var p22 = setSectorRoi.Location.Y + (float)(setSectorRoi.OuterRadius * Math.Sin(startAngleRadian));
                            var p31 = setSectorRoi.Location.X + (float)(setSectorRoi.InnerRadius * Math.Cos(endAngleRadian));
                            var p32 = setSectorRoi.Location.Y + (float)(setSectorRoi.InnerRadius * Math.Sin(endAngleRadian));
                            var p41 = setSectorRoi.Location.X + (float)(setSectorRoi.OuterRadius * Math.Cos(endAngleRadian));
                            var p42 = setSectorRoi.Location.Y + (float)(setSectorRoi.OuterRadius * Math.Sin(endAngleRadian));

                            // DrawArc takes a start angle and a sweep, so EndAngle - StartAngle is
                            // the sweep: 90 degrees in the example above.
                            graphics.DrawArc(pen, setSectorRoi.Location.X - setSectorRoi.OuterRadius, setSectorRoi.Location.Y - setSectorRoi.OuterRadius,
                                setSectorRoi.OuterRadius * 2, setSectorRoi.OuterRadius * 2, setSectorRoi.StartAngle, setSectorRoi.EndAngle - setSectorRoi.StartAngle);

                            graphics.DrawArc(pen, setSectorRoi.Location.X - setSectorRoi.InnerRadius, setSectorRoi.Location.Y - setSectorRoi.InnerRadius,
                                setSectorRoi.InnerRadius * 2, setSectorRoi.InnerRadius * 2, setSectorRoi.StartAngle, setSectorRoi.EndAngle - setSectorRoi.StartAngle);

                            graphics.DrawLine(pen, new PointF(p11, p12), new PointF(p21, p22));
                            graphics.DrawLine(pen, new PointF(p31, p32), new PointF(p41, p42));
                            break;
                        }

                    case SetRingRoi setRingRoi:
                        {
                            graphics.DrawEllipse(pen, setRingRoi.Location.X - setRingRoi.InnerRadius, setRingRoi.Location.Y - setRingRoi.InnerRadius,
                                setRingRoi.InnerRadius * 2, setRingRoi.InnerRadius * 2);
                            graphics.DrawEllipse(pen, setRingRoi.Location.X - setRingRoi.OuterRadius, setRingRoi.Location.Y - setRingRoi.OuterRadius,
                                setRingRoi.OuterRadius * 2, setRingRoi.OuterRadius * 2);
                            break;
                        }

                    case SetPolygonRoi setpPolygonRoi:
                        {
                            // The polygon is drawn closed, through its points in order.
                            graphics.DrawPolygon(pen, setpPolygonRoi.Points.ToArray());
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.Error("保存检测图像时绘制检测ROI出错:" + ex.Message, ex);
            }

        }

        /// <summary>
        /// Draws one algorithm result shape in the current pen colour. For lines, circles and rings
        /// with non-blank DisplayText it also draws a label after the shape. Errors are logged, not
        /// thrown.
        /// </summary>
        private static void DrawOutputRoi(Graphics graphics, IOutputRoiData roiData, Pen pen, Brush brush, Font font, int pointRadius)
        {
            try
            {
                // These stay empty for shapes without a label, so the text step after the switch
                // is skipped for them.
                var displayText = string.Empty;
                var displayTextSize = SizeF.Empty;
                var displayPoint = PointF.Empty;

                switch (roiData)
                {
                    case RenderLine renderLine:
                        {
                            if (!string.IsNullOrWhiteSpace(renderLine.DisplayText))
                            {
                                displayText = renderLine.DisplayText;
                                displayTextSize = graphics.MeasureString(renderLine.DisplayText, font);
                                // The label starts at the segment's midpoint: (0,0) to (100,50)
                                // puts it at (50,25).
                                displayPoint = new PointF(renderLine.StartPoint.X + (renderLine.EndPoint.X - renderLine.StartPoint.X) / 2,
                                    renderLine.StartPoint.Y + (renderLine.EndPoint.Y - renderLine.StartPoint.Y) / 2);
                            }
                            // A failing DrawLine is ignored, so the label for this line is still
                            // drawn.
                            try
                            {
                                graphics.DrawLine(pen, renderLine.StartPoint.X, renderLine.StartPoint.Y,
                                    renderLine.EndPoint.X, renderLine.EndPoint.Y);
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        }

                    case RenderCircle renderCircle:
                        {
                            if (!string.IsNullOrWhiteSpace(renderCircle.DisplayText))
                            {
                                displayText = renderCircle.DisplayText;
                                displayTextSize = graphics.MeasureString(renderCircle.DisplayText, font);
                                // The label is placed half its width to the right of the centre
                                // and one text height below it.
                                displayPoint = new PointF(renderCircle.Location.X + displayTextSize.Width / 2,
                                    renderCircle.Location.Y + displayTextSize.Height);
                            }
                            graphics.DrawEllipse(pen, renderCircle.Location.X - renderCircle.Radius, renderCircle.Location.Y - renderCircle.Radius,
                                renderCircle.Radius * 2, renderCircle.Radius * 2);
                            break;
                        }

                    case RenderEllipse renderEllipse:
                        {
                            graphics.TranslateTransform(renderEllipse.Location.X, renderEllipse.Location.Y);
                            graphics.RotateTransform(renderEllipse.Angle);
                            graphics.DrawEllipse(pen, -renderEllipse.Width / 2, -renderEllipse.Height / 2, renderEllipse.Width, renderEllipse.Height);
                            graphics.RotateTransform(-renderEllipse.Angle);
                            graphics.TranslateTransform(-renderEllipse.Location.X, -renderEllipse.Location.Y);
                            break;
                        }

                    case RenderPoint renderPoint:
                        {
                            // Points are filled discs with pointRadius from the draw settings, in
                            // the brush colour.
                            graphics.FillEllipse(brush, renderPoint.Location.X - pointRadius, renderPoint.Location.Y - pointRadius,
                                pointRadius * 2, pointRadius * 2);
                            break;
                        }
                    case RenderRectangle renderRect:
                        {
                            graphics.TranslateTransform(renderRect.Location.X, renderRect.Location.Y);
                            graphics.RotateTransform(renderRect.Angle);
                            graphics.DrawRectangles(pen, new RectangleF[] { new RectangleF(-renderRect.Width / 2, -renderRect.Height / 2, renderRect.Width, renderRect.Height) });
                            graphics.RotateTransform(-renderRect.Angle);
                            graphics.TranslateTransform(-renderRect.Location.X, -renderRect.Location.Y);
                            break;
                        }

                    case RenderSector renderSector:
                        {
                            double startAngleRadian = renderSector.StartAngle / 180.0 * Math.PI;
                            double endAngleRadian = renderSector.EndAngle / 180.0 * Math.PI;
                            var p11 = renderSector.Location.X + (float)(renderSector.InnerRadius * Math.Cos(startAngleRadian));
                            var p12 = renderSector.Location.Y + (float)(renderSector.InnerRadius * Math.Sin(startAngleRadian));
                            var p21 = renderSector.Location.X + (float)(renderSector.OuterRadius * Math.Cos(startAngleRadian));
                            var p22 = renderSector.Location.Y + (float)(renderSector.OuterRadius * Math.Sin(startAngleRadian));
                            var p31 = renderSector.Location.X + (float)(renderSector.InnerRadius * Math.Cos(endAngleRadian));
                            var p32 = renderSector.Location.Y + (float)(renderSector.InnerRadius * Math.Sin(endAngleRadian));
                            var p41 = renderSector.Location.X + (float)(renderSector.OuterRadius * Math.Cos(endAngleRadian));
                            var p42 = renderSector.Location.Y + (float)(renderSector.OuterRadius * Math.Sin(endAngleRadian));

                            graphics.DrawArc(pen, renderSector.Location.X - renderSector.OuterRadius, renderSector.Location.Y - renderSector.OuterRadius,
                                renderSector.OuterRadius * 2, renderSector.OuterRadius * 2, renderSector.StartAngle, renderSector.EndAngle - renderSector.StartAngle);

                            graphics.DrawArc(pen, renderSector.Location.X - renderSector.InnerRadius, renderSector.Location.Y - renderSector.InnerRadius,
                                renderSector.InnerRadius * 2, renderSector.InnerRadius * 2, renderSector.StartAngle, renderSector.EndAngle - renderSector.StartAngle);

                            graphics.DrawLine(pen, new PointF(p11, p12), new PointF(p21, p22));
                            graphics.DrawLine(pen, new PointF(p31, p32), new PointF(p41, p42));
                            break;
                        }

                    case RenderRing renderRing:
                        {
                            if (!string.IsNullOrWhiteSpace(renderRing.DisplayText))
                            {
                                displayText = renderRing.DisplayText;
                                displayTextSize = graphics.MeasureString(renderRing.DisplayText, font);
                                displayPoint = new PointF(renderRing.Location.X + displayTextSize.Width / 2,
                                    renderRing.Location.Y + displayTextSize.Height);
                            }
                            graphics.DrawEllipse(pen, renderRing.Location.X - renderRing.InnerRadius, renderRing.Location.Y - renderRing.InnerRadius,
                                renderRing.InnerRadius * 2, renderRing.InnerRadius * 2);
                            graphics.DrawEllipse(pen, renderRing.Location.X - renderRing.OuterRadius, renderRing.Location.Y - renderRing.OuterRadius,
                                renderRing.OuterRadius * 2, renderRing.OuterRadius * 2);
                            break;
                        }

                    case RenderPolygon renderPolygon:
                        {
                            graphics.DrawPolygon(pen, renderPolygon.Points.ToArray());
                            break;
                        }

                    case RenderArc renderArc:
                        {
                            // DrawArc's last argument is the sweep, so EndAngle here gives the
                            // arc's extent measured from StartAngle.
                            graphics.DrawArc(pen, renderArc.Location.X - renderArc.Radius, renderArc.CenterY - renderArc.Radius,
                                renderArc.Radius * 2, renderArc.Radius * 2, renderArc.StartAngle, renderArc.EndAngle);
                            break;
                        }
                    case RenderCoordinateSystem renderCoordinate:
                        {
                            // Axes are drawn from the origin to the X and Y axis points, then each
                            // tip gets a two-stroke arrowhead and a letter. Every translate and
                            // rotate is undone, so the net shift is origin + xPoint + (yPoint -
                            // xPoint) - yPoint - origin = 0.
                            var originPoint = renderCoordinate.CoordinateSystemInfo.Origin;

                            // Axis tips are taken relative to the origin, since the origin becomes
                            // (0,0) after the next translate.
                            var xPoint = new PointF(renderCoordinate.CoordinateSystemInfo.XAxisPoint.X - originPoint.X, renderCoordinate.CoordinateSystemInfo.XAxisPoint.Y - originPoint.Y);
                            var yPoint = new PointF(renderCoordinate.CoordinateSystemInfo.YAxisPoint.X - originPoint.X, renderCoordinate.CoordinateSystemInfo.YAxisPoint.Y - originPoint.Y);

                            graphics.TranslateTransform(originPoint.X, originPoint.Y);

                            // 绘制X轴
                            graphics.DrawLine(pen, 0f, 0f, xPoint.X, xPoint.Y);
                            // 绘制Y轴
                            graphics.DrawLine(pen, 0f, 0f, yPoint.X, yPoint.Y);

                            var offset = 10;

                            var content = "X";
                            var displayXSize = graphics.MeasureString(content, font);
                            graphics.TranslateTransform(xPoint.X, xPoint.Y);
                            graphics.RotateTransform(renderCoordinate.CoordinateSystemInfo.Angle);

                            var arrowLength = 20;
                            var arrowAngle = 30;
                            // Each arrowhead stroke starts as a 20-unit vector pointing back along
                            // the local X axis. It is rotated by +30 and then by -30 through
                            // VectorUtility.RotateVector, giving one barb on each side of the tip.
                            double arrowX = -arrowLength;
                            var arrowY = 0d;
                            VectorUtility.RotateVector(ref arrowX, ref arrowY, arrowAngle);
                            graphics.DrawLine(pen, 0f, 0f, (float)arrowX, (float)arrowY);
                            arrowX = -arrowLength;
                            arrowY = 0;
                            VectorUtility.RotateVector(ref arrowX, ref arrowY, -arrowAngle);
                            graphics.DrawLine(pen, 0f, 0f, (float)arrowX, (float)arrowY);
                            // The X label sits offset 10 past the tip along the rotated axis,
                            // centred vertically on it.
                            graphics.DrawString(content, font, brush, offset, -displayXSize.Height / 2);
                            graphics.RotateTransform(-renderCoordinate.CoordinateSystemInfo.Angle);

                            content = "Y";
                            var displayYSize = graphics.MeasureString(content, font);
                            // Moves from the X tip to the Y tip in one step, after the rotation at
                            // the X tip has been undone.
                            graphics.TranslateTransform(yPoint.X - xPoint.X, yPoint.Y - xPoint.Y);
                            graphics.RotateTransform(renderCoordinate.CoordinateSystemInfo.Angle);
                            // The Y barbs start from a vector along local +Y, with the same length
                            // and the same ±30 rotation as the X barbs.
                            arrowX = 0;
                            arrowY = arrowLength;
                            VectorUtility.RotateVector(ref arrowX, ref arrowY, arrowAngle);
                            graphics.DrawLine(pen, 0f, 0f, (float)arrowX, (float)arrowY);
                            arrowX = 0;
                            arrowY = arrowLength;
                            VectorUtility.RotateVector(ref arrowX, ref arrowY, -arrowAngle);
                            graphics.DrawLine(pen, 0f, 0f, (float)arrowX, (float)arrowY);
                            // The Y label is centred horizontally and placed offset 10 plus one
                            // text height above the tip.
                            graphics.DrawString(content, font, brush, -displayYSize.Width / 2, -offset - displayYSize.Height);
                            graphics.RotateTransform(-renderCoordinate.CoordinateSystemInfo.Angle);
                            // These two translations return the origin to where it was before this
                            // shape.
                            graphics.TranslateTransform(-yPoint.X, -yPoint.Y);
                            graphics.TranslateTransform(-originPoint.X, -originPoint.Y);

                            break;
                        }

                }

                // Drawn after the switch, inside the measured size, for whichever shape set a
                // label.
                if (!string.IsNullOrWhiteSpace(displayText))
                {
                    graphics.DrawString(displayText, font, brush, new RectangleF(displayPoint.X, displayPoint.Y, displayTextSize.Width, displayTextSize.Height));
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("保存检测图像时绘制结果ROI出错:" + ex.Message, ex);
            }

        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose format GUID matches, or null when none
        /// does.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid) {
                    return codec;
                }
            }
            return null;
        }


        /// <summary>
        /// Draws onto a new bitmap of the source's size: first the source, then for each tool
        /// implementing ICanvasToolRequired its ROI-mode canvas tools and its output shapes. Each
        /// group is drawn only when the flag for that tool's OK/NG state is set. Example:
        /// saveNgAlgorithmRoi true and saveOkAlgorithmRoi false draw ROIs for NG tools only. The
        /// caller owns the result; on any error the partial bitmap is disposed and null is
        /// returned.
        /// </summary>
        public static Bitmap RenderDetecionResult(Bitmap sourceBmp, IReadOnlyList<IAlgorithmTool> algorithmTools, int penWidth, int fontSize,
            Point algorithmToolIdsStringLocation, bool displayAlgorithmIds, bool saveOkAlgorithmRoi, bool saveNgAlgorithmRoi, bool saveOkAlgorithmResult,
            bool saveNgAlgorithmResult)
        {
            // Takes the drawing settings for this source image, then overrides pen width and font
            // size with the caller's values.
            var drawRoiInfo = ROIUIInfo.GetDrawRoiInfo(sourceBmp);
            drawRoiInfo.PenWidth = penWidth;
            drawRoiInfo.FontSize = fontSize;

            Bitmap newOutputBmp = null;
            try
            {
                // A separate bitmap leaves sourceBmp untouched, so the caller can still save or
                // dispose the original.
                newOutputBmp = new Bitmap(sourceBmp.Width, sourceBmp.Height);

                using (Graphics graphics = Graphics.FromImage(newOutputBmp))
                {
                    using (SolidBrush solidBrush = new SolidBrush(drawRoiInfo.LineColor))
                    {
                        using (Pen LinePen = new Pen(drawRoiInfo.LineColor, drawRoiInfo.PenWidth))
                        {
                            using (Font font = new Font(drawRoiInfo.FontFamily, drawRoiInfo.FontSize))
                            {
                                // 绘制源图像
                                graphics.DrawImage(sourceBmp, Point.Empty);

                                // 绘制检测工具产生的ROI
                                foreach (var algorithmTool in algorithmTools)
                                {
                                    if (!(algorithmTool is ICanvasToolRequired canvasToolRequiredTool)) { continue; }
                                    var isNg = algorithmTool.IsNg;
                                    // Pen and brush are reused and recoloured per tool: the
                                    // configured NG colour for failed tools and the OK colour
                                    // otherwise.
                                    var color = isNg ? AppSetting.Instance.Color4NG : AppSetting.Instance.Color4OK;
                                    LinePen.Color = color;
                                    solidBrush.Color = color;
                                    var roisToDraw = canvasToolRequiredTool.CanvasTools.Where(x => x.RoiMode == CanvasToolMode.ROI);
                                    var displayROIsToDraw = canvasToolRequiredTool.OutputRoiData.ToArray();

                                    if ((saveOkAlgorithmRoi && !isNg) || (saveNgAlgorithmRoi && isNg))
                                    {
                                        foreach (var roiToDraw in roisToDraw)
                                        {
                                            DrawDetectRoi(graphics, roiToDraw.AutoRoiData, LinePen, solidBrush, font, drawRoiInfo.PointRadius);
                                        }
                                    }
                                    if ((saveOkAlgorithmResult && !isNg) || (saveNgAlgorithmResult && isNg))
                                    {
                                        foreach (var displayROItoDraw in displayROIsToDraw)
                                        {
                                            DrawOutputRoi(graphics, displayROItoDraw, LinePen, solidBrush, font, drawRoiInfo.PointRadius);
                                        }
                                    }
                                }

                                // 绘制检测工具的编号
                                if (displayAlgorithmIds)
                                {
                                    // Lists every NG tool in algorithmTools, canvas tool or not,
                                    // as T plus its Id; ids 3 and 7 give T3,T7. The list is drawn
                                    // at the given location in the NG colour, and nothing is drawn
                                    // when no tool is NG.
                                    var ngAlgorithmIdsString = algorithmTools.Where(x => x.IsNg).Select(x => ("T" + x.Id)).Join(',');
                                    if (!string.IsNullOrEmpty(ngAlgorithmIdsString))
                                    {
                                        solidBrush.Color = AppSetting.Instance.Color4NG;
                                        graphics.DrawString(ngAlgorithmIdsString, font, solidBrush, algorithmToolIdsStringLocation);
                                    }

                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                LoggerHelper.Error(e.Message, e);
                newOutputBmp?.Dispose();
                newOutputBmp = null;
            }
            return newOutputBmp;
        }

        /// <summary>
        /// 保存图像队列
        /// </summary>
        private static SemaphoreSlimQueueWorker<ImageSaveParam> _saveImageQueue = new SemaphoreSlimQueueWorker<ImageSaveParam>();
        /// <summary>
        /// Set at the end of Init and cleared at the start of Uninit. Workers stop on the token,
        /// not on this flag.
        /// </summary>
        private static bool _initialized = false;
    }
}
