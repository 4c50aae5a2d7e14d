using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace SysaLix.EVSCore.Common
{
    /// <summary>
    /// Times the steps of a piece of work: Start(step) ends the running step and starts the next;
    /// Stop() ends the running step. Not thread-safe: one profiler per run.
    /// </summary>
    public class Profiler
    {
        private readonly string _name;
        private readonly List<KeyValuePair<string, long>> _steps = new List<KeyValuePair<string, long>>();
        private readonly Stopwatch _stepWatch = new Stopwatch();
        private string _currentStep;

        public Profiler()
            : this(null)
        {
        }

        public Profiler(string name)
        {
            _name = name;
            _currentStep = string.Empty;
            _stepWatch.Start();
        }

        /// <summary>
        /// Ends the running step, if any, and starts timing step.
        /// </summary>
        public void Start(string step)
        {
            Stop();
            _currentStep = step ?? string.Empty;
            _stepWatch.Restart();
        }

        /// <summary>
        /// Ends the running step; nothing is timed until the next Start.
        /// </summary>
        public void Stop()
        {
            if (_currentStep == null)
            {
                return;
            }
            _stepWatch.Stop();
            _steps.Add(new KeyValuePair<string, long>(_currentStep, _stepWatch.ElapsedMilliseconds));
            _currentStep = null;
        }

        /// <summary>
        /// Milliseconds of all ended steps plus the running one.
        /// </summary>
        public long GetTotalElapsedTime()
        {
            long total = 0;
            foreach (var step in _steps)
            {
                total += step.Value;
            }
            if (_currentStep != null)
            {
                total += _stepWatch.ElapsedMilliseconds;
            }
            return total;
        }

        /// <summary>
        /// For the log, e.g. "Run: Load=12ms, Process=30ms, Total=42ms".
        /// </summary>
        public string GetElapsedTimeString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(_name))
            {
                sb.Append(_name).Append(": ");
            }
            foreach (var step in _steps)
            {
                sb.Append(string.IsNullOrEmpty(step.Key) ? "-" : step.Key).Append('=').Append(step.Value).Append("ms, ");
            }
            if (_currentStep != null)
            {
                sb.Append(string.IsNullOrEmpty(_currentStep) ? "-" : _currentStep).Append('=').Append(_stepWatch.ElapsedMilliseconds).Append("ms, ");
            }
            sb.Append("Total=").Append(GetTotalElapsedTime()).Append("ms");
            return sb.ToString();
        }
    }
}
