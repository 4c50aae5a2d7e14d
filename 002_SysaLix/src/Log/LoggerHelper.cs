/*
 * Formats each line with the time, the level padded to five characters, the managed thread id and
 * the message, plus the exception text when there is one, then appends it to a per-day file. One
 * writer is shared across calls under a lock and replaced when a line's date differs from the date
 * it was opened for.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SysaLix.Log
{
    /// <summary>
    /// Writes log lines to Log/&lt;yyyy-MM-dd&gt;.log under the program's folder. Safe to call from any thread.
    /// </summary>
    public static class LoggerHelper
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Read and replaced only inside the lock.
        /// </summary>
        private static StreamWriter _writer;
        private static DateTime _writerDate;

        public static void Debug(string message)
        {
            Write("DEBUG", message, null);
        }

        public static void Info(string message)
        {
            Write("INFO", message, null);
        }

        public static void Warn(string message)
        {
            Write("WARN", message, null);
        }

        public static void Error(string message)
        {
            Write("ERROR", message, null);
        }

        public static void Error(string message, Exception exception)
        {
            Write("ERROR", message, exception);
        }

        private static void Write(string level, string message, Exception exception)
        {
            DateTime now = DateTime.Now;
            // {level,-5} left-aligns the level in five characters, so "INFO" becomes "INFO " and
            // the columns line up.
            string line = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level,-5}] [{Thread.CurrentThread.ManagedThreadId}] {message}";
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }

            lock (_lock)
            {
                // A new file is started on the first line of each day.
                if (_writer == null || _writerDate != now.Date)
                {
                    _writer?.Dispose();
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                    Directory.CreateDirectory(folder);
                    // true appends, so a restart on the same day continues that day's file;
                    // AutoFlush flushes each line as it is written.
                    _writer = new StreamWriter(Path.Combine(folder, now.ToString("yyyy-MM-dd") + ".log"), true, Encoding.UTF8) { AutoFlush = true };
                    _writerDate = now.Date;
                }
                _writer.WriteLine(line);
            }
        }
    }
}
