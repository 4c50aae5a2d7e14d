/*
 * Appends one CSV row per finished part when the part-detected notification arrives. The handler
 * reads the project's file-output setting, builds the header and row from the checked items, then,
 * under one lock, picks the path and writes. One StreamWriter stays open while the path stays the
 * same; a new path closes it and opens the next file in append mode. SetFilename and Dispose take
 * the same lock, so they never interleave with a write.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SysaLix.EVSCore.Notification.Data;
using SysaLix.EVSCore.Output;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;

namespace SysaLix.EVSLib.Output
{
    /// <summary>
    /// Writes one CSV line per detected part: the checked items of the project's FileOutputSetting,
    /// ordered by their Sequence, under a header of their titles. The file is the one given by
    /// SetFilename, else one per project and day in the detect-result folder; with SaveFilePerSN,
    /// one file per workpiece bar code (or sequence when there is none).
    /// </summary>
    public class FileOutput : BaseOutput, IDisposable
    {
        /// <summary>
        /// An item with this property name gets the part's sequence itself rather than a data-node
        /// value.
        /// </summary>
        private const string SequenceItem = "Sequence";

        private readonly object _lock = new object();
        private string _fileName;
        private string _writerPath;
        private StreamWriter _writer;
        /// <summary>
        /// The header most recently written or matched for the open file, so a change in checked
        /// items within one file adds a new header row.
        /// </summary>
        private string _lastHeader;

        public void SetFilename(string fileName)
        {
            lock (_lock)
            {
                _fileName = fileName;
            }
        }

        public override void OnObjectDetectionEventHandler(ObjectDetectionEventNotificationData e)
        {
            if (e.EventType != ObjectDetectionEventNotificationType.ObjectDetected)
            {
                return;
            }

            var project = ProjectManager.CurrentProject;
            var setting = project?.LoadSetting<FileOutputSetting>(ProjectSettingType.FileOutputSetting, false);
            if (setting == null || !setting.ExecuteOutput)
            {
                return;
            }
            var items = setting.SettingItems.Where(x => x.ExecuteOutput).OrderBy(x => x.Sequence).ToList();
            if (items.Count == 0)
            {
                return;
            }

            var sequenceKey = e.Sequence.ToString();
            var header = string.Join(",", items.Select(x => Escape(x.Title)));
            // Values are read by property name and sequence key; a name ending in ".NG" lets
            // FormatValue write OK/NG instead of a bool.
            var line = string.Join(",", items.Select(x => Escape(x.PropertyName == SequenceItem
                ? sequenceKey
                : FormatValue(EVSDataMgr.GetLuaNode(x.PropertyName, sequenceKey)?.Value, setting.DecimalPlaceNumber, x.PropertyName.EndsWith(".NG")))));

            try
            {
                lock (_lock)
                {
                    // The path is chosen inside the lock because it reads _fileName, which
                    // SetFilename changes under the same lock.
                    Write(GetFilePath(project.Name, setting, sequenceKey), header, line);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"{e.Sequence} 检测结果写入文件出错", ex);
            }
        }

        private string GetFilePath(string projectName, FileOutputSetting setting, string sequenceKey)
        {
            // A per-SN file takes precedence over a name set by SetFilename.
            if (setting.SaveFilePerSN)
            {
                var barCode = EVSDataMgr.GetLuaNode(BarCodeSetting.DefineVariable4WorkpieceBarCode, sequenceKey)?.Value?.ToString();
                var sn = string.IsNullOrWhiteSpace(barCode) ? sequenceKey : barCode;
                // A bar code "A/B" becomes "A_B.csv", since '/' cannot be part of a file name.
                foreach (var c in Path.GetInvalidFileNameChars())
                {
                    sn = sn.Replace(c, '_');
                }
                return Path.Combine(FileDirectory.SavedDetectResultFolder, projectName, sn + ".csv");
            }
            if (!string.IsNullOrWhiteSpace(_fileName))
            {
                return _fileName;
            }
            // The date in the name starts a new file each day; the writer reopens on the first
            // part of a new day because the path changes.
            return Path.Combine(FileDirectory.SavedDetectResultFolder, $"{projectName}_{DateTime.Now:yyyyMMdd}.csv");
        }

        /// <summary>
        /// Appends the line, after the header when the file is new or its header differs from the
        /// items now checked.
        /// </summary>
        private void Write(string path, string header, string line)
        {
            if (_writerPath != path)
            {
                CloseWriter();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // For an existing file, its first line decides whether the header is needed, so
                // reopening a file written earlier does not repeat its header.
                string firstLine = File.Exists(path) ? File.ReadLines(path, Encoding.UTF8).FirstOrDefault() : null;
                _writer = new StreamWriter(path, true, Encoding.UTF8);
                _writerPath = path;
                if (firstLine != header)
                {
                    _writer.WriteLine(header);
                }
                _lastHeader = header;
            }
            else if (_lastHeader != header)
            {
                _writer.WriteLine(header);
                _lastHeader = header;
            }
            _writer.WriteLine(line);
            // Flushed after every row, so the file holds each part's row even though the writer
            // stays open.
            _writer.Flush();
        }

        /// <summary>The value as the file holds it; an NG node's as OK/NG when EVSDataMgr.TextValue4NgValueInFileOutput is set.</summary>
        private static string FormatValue(object value, int decimalPlaces, bool isNgNode)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                // This case must come before the others; a bool that is not an NG node falls to
                // the default and is written as True or False.
                case bool ng when isNgNode && EVSDataMgr.TextValue4NgValueInFileOutput:
                    return ng ? "NG" : "OK";
                case float f:
                    // With 2 decimal places, 3.14159 gives "3.14"; the invariant culture keeps '.'
                    // as the separator so a decimal comma cannot split the field.
                    return f.ToString("F" + decimalPlaces, CultureInfo.InvariantCulture);
                case double d:
                    return d.ToString("F" + decimalPlaces, CultureInfo.InvariantCulture);
                case decimal m:
                    return m.ToString("F" + decimalPlaces, CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static string Escape(string text)
        {
            text = text ?? string.Empty;
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }
            // Quotes are doubled inside the quoted field: a"b,c becomes "a""b,c".
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private void CloseWriter()
        {
            _writer?.Dispose();
            _writer = null;
            // Clearing the path makes the next Write reopen the file even when the path is
            // unchanged.
            _writerPath = null;
        }

        public void Dispose()
        {
            lock (_lock)
            {
                CloseWriter();
            }
        }
    }
}
