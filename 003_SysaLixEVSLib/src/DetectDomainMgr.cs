/*
 * Declares an empty DetectDomainMgr and a singleton that gathers runtime statistics. Each
 * ProjectDetection adds its total time under key -1 and each result's time under that result's
 * key. Counts of pending images per CCD and samples of detections in progress are kept as well.
 * Queries sort lazily: recording clears the sorted flag, and the next query snapshots every queue
 * into a sorted array once. Clear must run before the first Record, because only Clear creates the
 * -1 queue.
 */
using System.Collections.Concurrent;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.EVSLib
{
    public class DetectDomainMgr
    {
    }

    /// <summary>
    /// 为了实时掌握软件运行状态，并根据这些参数进行调整，所定义的一个类
    /// 记录了当前的分段时间，每张图像跑完整个流程的耗时
    /// </summary>
    public class DetectionRuntimeUtility
    {
        public static DetectionRuntimeUtility Instance { get; } = new DetectionRuntimeUtility();

        private bool sorted = false;
        /// <summary>
        /// Key -1 collects whole-detection times; other keys come from the DetectionResult keys.
        /// </summary>
        private ConcurrentDictionary<int, ConcurrentQueue<int>> _ellapsedTimeMap = new ConcurrentDictionary<int, ConcurrentQueue<int>>();
        private ConcurrentDictionary<int, int[]> _sortedEllapsedTimeMap = new ConcurrentDictionary<int, int[]>();
        /// <summary>
        /// Keeps the largest count ever recorded per CCD index.
        /// </summary>
        private ConcurrentDictionary<int, int> _ccdImages2ProcessCount = new ConcurrentDictionary<int, int>();
        private List<int> _detectionInProcess = new List<int>();

        private DetectionRuntimeUtility() { }

        public void Clear()
        {
            _ellapsedTimeMap.Clear();
            // Record indexes key -1 directly, so calling Record before Clear throws
            // KeyNotFoundException.
            _ellapsedTimeMap[-1] = new ConcurrentQueue<int>();

            _sortedEllapsedTimeMap.Clear();
            _ccdImages2ProcessCount.Clear();
            _detectionInProcess.Clear();

            sorted = false;
        }


        public void Record(ProjectDetection projectDetection)
        {
            _ellapsedTimeMap[-1].Enqueue(projectDetection.TimeElapsed);
            foreach (var item in projectDetection.DetectionResult)
            {
                // TryAdd does nothing if another thread added the key first. TryGetValue then
                // fetches whichever queue is stored.
                if (!_ellapsedTimeMap.ContainsKey(item.Key))
                {
                    _ellapsedTimeMap.TryAdd(item.Key, new ConcurrentQueue<int>());
                }

                _ellapsedTimeMap.TryGetValue(item.Key, out ConcurrentQueue<int> timeQueue);
                timeQueue.Enqueue(item.Value.TimeElapsed);
            }
            
            sorted = false;
        }

        private void SorteEllapsedTime()
        {
            if (sorted) return;
            foreach (var kvp in _ellapsedTimeMap)
            {
                // ToArray takes a snapshot of the queue, which is then sorted in place. Times
                // recorded later wait for the next re-sort.
                _sortedEllapsedTimeMap[kvp.Key] = kvp.Value.ToArray();
                Array.Sort(_sortedEllapsedTimeMap[kvp.Key]);
            }
            _detectionInProcess.Sort();

            sorted = true;
        }
        
        public int MinTime(int id)
        {
            SorteEllapsedTime();

            if (_sortedEllapsedTimeMap.ContainsKey(id))
            {
                // Returns 0 for an unknown id or an empty sample set.
                return _sortedEllapsedTimeMap[id].Length == 0 ? 0 : _sortedEllapsedTimeMap[id].Min();
            }
            return 0;
        }

        public int MaxTime(int id)
        {
            SorteEllapsedTime();

            if (_sortedEllapsedTimeMap.ContainsKey(id))
            {
                return _sortedEllapsedTimeMap[id].Length == 0 ? 0 : _sortedEllapsedTimeMap[id].Max();
            }
            return 0;
        }

        public int PercentageTime(int id, float percentage)
        {
            SorteEllapsedTime();

            if (_sortedEllapsedTimeMap.ContainsKey(id))
            {
                // Nearest-rank index: for 10 samples and 0.5, Ceiling(5)-1 = 4, the fifth
                // smallest. With 0.999, Ceiling(9.99)-1 = 9, the largest.
                var index = (int)Math.Ceiling(_sortedEllapsedTimeMap[id].Length * percentage) - 1;
                return _sortedEllapsedTimeMap[id].Length == 0 ? 0 : _sortedEllapsedTimeMap[id][index];
            }
            return 0;
        }

        public int P99Time(int id)
        {
            return PercentageTime(id, 0.99f);
        }

        public int P999Time(int id)
        {
            return PercentageTime(id, 0.999f);
        }

        public void Record(int ccdIndex, int count)
        {
            // On update, the larger of the stored and new count is kept. For example, 5 and then 3
            // leaves 5.
            _ccdImages2ProcessCount.AddOrUpdate(ccdIndex, count, (int key, int value) => count > value ? count : value);
        }

        public int MaxImage2Process(int ccdIndex)
        {
            // An unknown CCD index yields 0.
            _ccdImages2ProcessCount.TryGetValue(ccdIndex, out int value);
            return value;
        }

        public void RecordDetectionInProcessCount(int count)
        {
            // Samples stay in arrival order until the next query sorts them.
            _detectionInProcess.Add(count);
            sorted = false;
        }

        public int DetectionInProcessMin()
        {
            SorteEllapsedTime();
            // After sorting, the first element is the smallest count; an empty list gives 0.
            return _detectionInProcess.Count <= 0 ? 0 : _detectionInProcess[0];
        }

        public int DetectionInProcessMax()
        {
            SorteEllapsedTime();
            return _detectionInProcess.Count <= 0 ? 0 : _detectionInProcess[_detectionInProcess.Count - 1];
        }

        public int DetectionInProcessPercentage(float percentage)
        {
            SorteEllapsedTime();
            // Uses the same nearest-rank index as PercentageTime.
            var index = (int)Math.Ceiling(_detectionInProcess.Count * percentage) - 1;
            return _detectionInProcess.Count <= 0 ? 0 : _detectionInProcess[index];
        }

        public int DetectionInProcessP99()
        {
            return DetectionInProcessPercentage(0.99f);
        }

        public int DetectionInProcessP999()
        {
            return DetectionInProcessPercentage(0.999f);
        }

    }
}
