using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Project;
using SysaLix.Log;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SysaLix.EVSLib {
	/// <summary>
	/// 一个项目所有图片的检测数据
	/// </summary>
	public class ProjectDetection : IDisposable, ICloneable {
		/// <summary>
		/// 当前项目被丢弃
		/// </summary>
		public bool IsDiscarded { get; set; } = false;

		/// <summary>
		/// 检测类
		/// </summary>
		public ConcurrentDictionary<int, ImageProcessFlowDetection> DetectionResult { get; set; } = new ConcurrentDictionary<int, ImageProcessFlowDetection>();

		/// <summary>
		/// 单片或多片贴装检测
		/// </summary>
		public ProjectDetection() : this(0) { }

		/// <summary>
		/// 未使用PCB条码
		/// </summary>
		/// <param name="sequnce"></param>
		public ProjectDetection(long sequnce) {
			Sequence = sequnce;
		}

		/// <summary>
		/// 序列名
		/// </summary>
		public string Name {
			get; set;
		}

		/// <summary>
		/// 索引 [1,+)
		/// </summary>
		public long Sequence {
			get; set;
		}

		/// <summary>
		/// 算法类
		/// </summary>
		public IAlgorithmTool AlgorithmTool { get; set; }

		/// <summary>
		/// 条码
		/// </summary>
		public BarCodeData BarCode { get; set; }

		/// <summary>
		/// 检测开始时间
		/// </summary>
		public DateTime DateTime4Begin { get; private set; }

		/// <summary>
		/// 检测结束时间
		/// </summary>
		public DateTime DateTime4End { get; private set; }

		/// <summary>
		/// 计时器是否开始
		/// </summary>
		public bool IsStarted { get; private set; }

		/// <summary>
		/// 耗时(ms)
		/// </summary>
		public int TimeElapsed { get; private set; }

		/// <summary>
		/// 生产良率统计
		/// </summary>
		public Statistics YieldStatistics { get; set; }

		/// <summary>
		/// 是否NG, 组装方式依据是否出现NG操作
		/// </summary>
		public bool IsNG => DetectionResult.Values.Any(x => x.IsNG);

		/// <summary>
		/// 是否检测完毕, 组装方式依据是否结束检测
		/// </summary>
		public bool IsComplete => DetectionResult.Values.All(x => x.IsFinished || x.IsCancelExcute);

		/// <summary>
		/// 强制取消执行
		/// </summary>
		public bool CancelExecution { get; set; }

		/// <summary>
		/// 是否已经检测完毕发布了完成事件
		/// </summary>
		public bool IsPublishCompleteEvents { get; private set; } = false;

		/// <summary>
		/// 是否释放了
		/// </summary>
		public bool IsDisposed { get; private set; }

		private static readonly object _locker = new object();
		/// <summary>
		/// 判断检测完成 ; 这里采用自旋锁防止物料在多线程状态下多个相机会同时判定物料检测完成的异常
		/// </summary>
		public bool CanCheckComplete(string message) {
			try {
				// The lock object is static, so this check is serialized across every
				// ProjectDetection instance, not just this one.
				lock (_locker) {
					// Once the flag is set, every later caller gets false. Completion is reported
					// only once per item until Reset clears the flag.
					if (IsPublishCompleteEvents) {
						LoggerHelper.Warn(message + " 物料执行检测完成事件已发布");
						return false;
					}

					// Values.All returns true on an empty dictionary, so an item with no image
					// results counts as complete here.
					if (this.IsComplete) {
						this.IsPublishCompleteEvents = true;
						return true;
					}

					return false;
				}
			} catch (Exception ex) {
				// A failure is logged and treated as not complete, so the caller does not publish
				// completion.
				LoggerHelper.Error(message + " 获取物料检测完成自旋锁出错:" + ex.Message, null);
				return false;
			}
		}

		/// <summary>
		/// 启动计时器
		/// </summary>
		public void StartWatch() {
			this.DateTime4Begin = DateTime.Now;
			this.IsStarted = true;
		}

		/// <summary>
		/// 停止计时器
		/// </summary>
		public void StopWatch() {
			this.DateTime4End = DateTime.Now;
			// Fractional milliseconds are truncated, so 1234.9 ms is stored as 1234.
			this.TimeElapsed = (int)(DateTime4End - DateTime4Begin).TotalMilliseconds;
		}

		/// <summary>
		/// 检测结果赋值给工程检测数据
		/// </summary>
		public void SetDetectionResult(ImageProcessFlowDetection detectionInfo) {
		}

		/// <summary>
		/// 析构方法
		/// </summary>
		public void Dispose() {
			// Repeat calls do nothing. Reset clears IsDisposed, so the image results can be
			// disposed again afterwards.
			if(this.IsDisposed) {
				return;
			}

			foreach(var item in DetectionResult.Values) {
				item.Dispose();
			}

			this.IsDisposed = true;
		}

		/// <summary>
		/// 根据图片编号获取检测数据
		/// </summary>
		public ImageProcessFlowDetection GetImageProcessFlowDetection(int index) {
			if(DetectionResult.ContainsKey(index)) {
				return DetectionResult[index];
			}
			// Returns null when no entry exists for this image number.
			return null;
		}

		/// <summary>
		/// 图像处理流程正在检测中
		/// </summary>
		/// <param name="ccdIndex"></param>
		/// <returns></returns>
		public bool IsImageProcessFlowNotInProcess(int ccdIndex) {
			// Returns false when ccdIndex has no entry.
			return DetectionResult.ContainsKey(ccdIndex) && !DetectionResult[ccdIndex].IsSettingImageFinished;
		}

		/// <summary>
		/// 复制
		/// </summary>
		public object Clone() {
			var result = this.SerializingClone<ProjectDetection>();
			foreach(var item in DetectionResult.Values) {
				item.Sequence = result.Sequence;
			}
			return result;
		}

		public override string ToString() {
			return "Sequence:" + Sequence;
		}

		/// <summary>
		/// 数据重置
		/// </summary>
		public void Reset() {
			// Entries stay in DetectionResult and are reset in place. Name, BarCode, the times and
			// TimeElapsed keep their values.
			Sequence = 0;
			foreach(var item in this.DetectionResult.Values) {
				item.Reset();
			}
			this.IsStarted = false;
			this.IsDiscarded = false;
			this.IsDisposed = false;
			this.IsPublishCompleteEvents = false;
		}
	}
}
