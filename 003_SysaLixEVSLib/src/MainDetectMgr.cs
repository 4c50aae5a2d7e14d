using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
using SysaLix.AI.Yolo;
using SysaLix.EVSCore.Common;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// The detection orchestrator: its state, the parts in process and the image folders.
    /// </summary>
    public static class MainDetectMgr
    {
        private static readonly Regex DateTimePart = new Regex(@"\{([^{}]+)\}");

        /// <summary>
        /// Parts in process, by sequence.
        /// </summary>
        private static readonly ConcurrentDictionary<long, ProjectDetection> _projectDetections = new ConcurrentDictionary<long, ProjectDetection>();

        /// <summary>
        /// The sequence the capture queues count on from. It is taken from the clock in
        /// milliseconds, so the sequences (and the image file names made of them) of one run do not
        /// repeat those of an earlier run.
        /// </summary>
        private static long _sequenceOrigin = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        public static bool IsStarted { get; private set; }

        public static bool IsDetecting { get; private set; }

        /// <summary>
        /// Folder under the saved-image folder; each {format} part is the current time in that
        /// .NET date-time format, e.g. "{yyyy-MM-dd}" gives "2024-05-01".
        /// </summary>
        public static string ImageFilePathExpression { get; set; } = "{yyyy-MM-dd}";

        /// <summary>
        /// Appended below the OK/NG/raw image folder; empty for none.
        /// </summary>
        public static string AdditionalImageFolder { get; set; } = string.Empty;

        /// <summary>
        /// When set, images are saved here instead of under the saved-image folder.
        /// </summary>
        public static string CustomizedImageFolder { get; set; } = string.Empty;

        /// <summary>
        /// The last sequence before the first part of a CCD's capture queue. Every monitor port
        /// counts from the same origin, so the images of one part keep one sequence across CCDs.
        /// </summary>
        public static long GetInitSequence(int monitorPort)
        {
            return _sequenceOrigin;
        }

        public static string GetFilePathByExpression(string baseDir, string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return baseDir;
            }
            DateTime now = DateTime.Now;
            string relativePath = DateTimePart.Replace(expression, m => now.ToString(m.Groups[1].Value));
            return Path.Combine(baseDir, relativePath);
        }

        public static ProjectDetection GetProjectDetection(long sequence)
        {
            _projectDetections.TryGetValue(sequence, out ProjectDetection detection);
            return detection;
        }

        public static ImageProcessFlowDetection GetImageProcessFlowDetection(long sequence, int ccdIndex)
        {
            return GetProjectDetection(sequence)?.GetImageProcessFlowDetection(ccdIndex);
        }

        /// <summary>
        /// Idle AI detectors; null until LoadAIModel. A detector is taken by one tool at a time.
        /// </summary>
        private static ConcurrentBag<YoloDetector> _aiInstances;

        public static bool AIInstanceAvailable => _aiInstances != null;

        /// <summary>Loads the AI detector, again when reload is set.</summary>
        public static OperationResult LoadAIModel(bool reload)
        {
            if (reload || _aiInstances == null)
            {
                _aiInstances = new ConcurrentBag<YoloDetector> { new YoloDetector() };
            }
            return new OperationResult { Success = true };
        }

        /// <summary>An idle detector (a new one when all are taken); null before LoadAIModel.</summary>
        public static YoloDetector GetAIInstance()
        {
            var instances = _aiInstances;
            if (instances == null)
            {
                return null;
            }
            return instances.TryTake(out YoloDetector detector) ? detector : new YoloDetector();
        }

        public static void ReturnAIInstance(YoloDetector detector)
        {
            _aiInstances?.Add(detector);
        }
    }
}
