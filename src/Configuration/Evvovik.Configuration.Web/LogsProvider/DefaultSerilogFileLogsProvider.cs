/*
 * Reads text log files whose names start with a given prefix and end in ".txt" from one directory.
 * GetLogs takes the path that sorts last, reads it with shared access so a running logger can keep
 * writing, joins physical lines into records marked by the record separator, and parses the newest
 * records that meet a minimum level. GetLogFiles lists the files with a date taken from each name.
 * GetLogFile opens one file by name and rejects names that resolve outside the directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Evvovik.Configuration.Web.Models;
using Evvovik.Logging;

namespace Evvovik.Configuration.Web
{
    public class DefaultSerilogFileLogsProvider : ILogsProvider
    {
        #region Fields

        private readonly string _loggingDirectory;
        private readonly string _filenamePrefix;
        private readonly Dictionary<string, LogLevel> _logLevelLookup;

        #endregion

        #region Constructors

        public DefaultSerilogFileLogsProvider(string loggingDirectory, string filenamePrefix)
        {
            if (loggingDirectory == null) throw new ArgumentNullException(nameof(loggingDirectory));
            if (filenamePrefix == null) throw new ArgumentNullException(nameof(filenamePrefix));

            // Full path with exactly one trailing separator, so "logs" and "logs/" give the same
            // value and the prefix check in GetLogFile cannot accept a sibling directory such as
            // "logs-old".
            _loggingDirectory = Path.TrimEndingDirectorySeparator(Path.GetFullPath(loggingDirectory)) + Path.DirectorySeparatorChar;
            _filenamePrefix = filenamePrefix;

            _logLevelLookup = GetLogLevelLookup();
        }

        private static Dictionary<string, LogLevel> GetLogLevelLookup()
        {
            var names = Enum.GetNames(typeof(LogLevel));
            var values = Enum.GetValues(typeof(LogLevel));

            // Keys are compared ordinally and case-sensitively, so "Error" maps to LogLevel.Error
            // but "error" is unknown and later counts as Trace.
            var logLevelLookup = new Dictionary<string, LogLevel>(StringComparer.Ordinal);
            for (var i = 0; i < names.Length; i++)
                logLevelLookup[names[i]] = (LogLevel)values.GetValue(i);
            logLevelLookup["Fatal"] = LogLevel.Critical; // Serilog writes Critical as "Fatal"

            return logLevelLookup;
        }

        #endregion

        #region Public members

        public List<Log> GetLogs(LogLevel minLogLevel)
        {
            // With a yyyyMMdd date after the prefix, the latest date sorts last, so the descending
            // order puts it first.
            var logFilePath = GetLogFilePaths()
                .OrderByDescending(p => p)
                .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(logFilePath))
            {
                using (var stream = File.Open(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    var rawLogEntries = new List<string>();

                    string line;
                    while ((line = reader.ReadLine()) != null)
                        rawLogEntries.Add(line);

                    var logEntries = ExtractLogEntries(rawLogEntries);

                    return ParseLogs(logEntries, minLogLevel);
                }
            }
            else
            {
                return new List<Log>();
            }
        }

        /// <summary>
        /// A record starts at a line beginning with the record separator and ends at a line ending
        /// with it. Lines in between are joined with newlines, so multi-line messages and stack
        /// traces stay in one entry. For example, the lines "&lt;RS&gt;a" and "b&lt;RS&gt;" give
        /// the single entry "a\nb". A last record with no closing separator is not added.
        /// </summary>
        private List<string> ExtractLogEntries(List<string> lines)
        {
            var logEntries = new List<string>();
            var sb = new StringBuilder();

            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];

                if (line.StartsWith(LogFormatInfo.RecordSeparator))
                {
                    AddLogLine(sb, logEntries);
                    line = line.Substring(LogFormatInfo.RecordSeparator.Length);
                }

                var isEndline = line.EndsWith(LogFormatInfo.RecordSeparator);
                if (isEndline)
                {
                    line = line.Substring(0, line.Length - LogFormatInfo.RecordSeparator.Length);
                    sb.Append(line);
                }
                else
                {
                    sb.AppendLine(line);
                }

                if (isEndline)
                    AddLogLine(sb, logEntries);
            }

            return logEntries;
        }

        /// <summary>
        /// Skips an empty builder, so back-to-back separators add no empty entries. Clearing the
        /// length lets the same builder be reused.
        /// </summary>
        private void AddLogLine(StringBuilder sb, List<string> logEntries)
        {
            if (sb.Length > 0)
            {
                logEntries.Add(sb.ToString());
                sb.Length = 0;
            }
        }

        /// <summary>
        /// Walks from the end so the newest entries come first. It stops after 1000 accepted logs,
        /// and entries filtered out by level do not count toward that limit.
        /// </summary>
        private List<Log> ParseLogs(List<string> logEntries, LogLevel minLogLevel)
        {
            const int maxLogCount = 1000;

            var logs = new List<Log>();

            for (var i = logEntries.Count - 1; i >= 0 && logs.Count < maxLogCount; i--)
            {
                // The limit of 4 parts keeps any unit separators inside the exception text in the
                // last part. Parts are date, level, message and exception, in that order.
                var parts = logEntries[i].Split(new [] { LogFormatInfo.UnitSeparator }, 4, StringSplitOptions.None);

                // The brackets are removed so that a level written as "[Warning]" matches the
                // lookup key "Warning".
                var adjustedLevelText = RemoveBrackets(parts.Length > 1 ? parts[1].Trim() : null);

                var logLevel = ExtractLogLevel(adjustedLevelText);
                if (logLevel < minLogLevel) continue;

                var log = new Log
                {
                    Date = ConvertToIsoDate(parts[0].Trim()),
                    Level = adjustedLevelText,
                    Message = parts.Length > 2 ? parts[2].Trim() : null,
                    Exception = parts.Length > 3 ? parts[3].Trim() : null
                };

                logs.Add(log);
            }

            return logs;
        }

        /// <summary>
        /// A missing or unknown level counts as Trace, the lowest level, so such entries appear
        /// only when minLogLevel is Trace.
        /// </summary>
        private LogLevel ExtractLogLevel(string level)
        {
            if (level == null || !_logLevelLookup.TryGetValue(level, out LogLevel logLevel)) return LogLevel.Trace;
            return logLevel;
        }

        /// <summary>
        /// Parses the date with the current culture and rewrites it in the sortable "s" format.
        /// Text that does not parse is returned unchanged.
        /// </summary>
        private string ConvertToIsoDate(string text)
        {
            DateTime date;
            return !string.IsNullOrWhiteSpace(text) && DateTime.TryParse(text, out date) ?
                date.ToString("s") :
                text;
        }

        private static string RemoveBrackets(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && text.StartsWith("[") && text.EndsWith("]") ?
                text.Substring(1, text.Length - 2) :
                text;
        }

        private static FileStream OpenFile(string filePath)
        {
            return File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public List<LogFile> GetLogFiles()
        {
            if (Directory.Exists(_loggingDirectory))
            {
                return GetLogFilePaths()
                    .Select(f =>
                    {
                        var filename = Path.GetFileName(f);
                        return new LogFile
                        {
                            FileName = filename,
                            Date = ExtractDate(filename)
                        };
                    })
                    .ToList();
            }
            else
            {
                return new List<LogFile>();
            }
        }

        private string[] GetLogFilePaths()
        {
            if (!Directory.Exists(_loggingDirectory)) return new string[0];
            return Directory.GetFiles(_loggingDirectory, _filenamePrefix + "*.txt");
        }

        /// <summary>
        /// Takes the text between the prefix and the last four characters, which are assumed to be
        /// ".txt", and parses it exactly as yyyyMMdd. A name no longer than the prefix plus four
        /// characters, or a middle part that is not a date, gives null.
        /// </summary>
        private DateTime? ExtractDate(string filename)
        {
            if (filename == null) throw new ArgumentNullException(nameof(filename));

            return (filename.Length > _filenamePrefix.Length + 4 && DateTime.TryParseExact(
                s: filename.Substring(_filenamePrefix.Length, filename.Length - _filenamePrefix.Length - 4).Trim(),
                format: "yyyyMMdd",
                provider: CultureInfo.InvariantCulture,
                style: DateTimeStyles.AssumeLocal,
                result: out DateTime date)) ?
                    date :
                    null;
        }

        public Stream GetLogFile(string filename)
        {
            if (filename == null) throw new ArgumentNullException(nameof(filename));

            // GetFullPath resolves ".." segments, so a name like "../other.txt" lands outside the
            // directory and fails the prefix check. An absolute name replaces the directory in
            // Combine and is checked the same way.
            var logFilePath = Path.GetFullPath(Path.Combine(_loggingDirectory, filename));
            if (!logFilePath.StartsWith(_loggingDirectory)) throw new InvalidOperationException("The file path is pointing outside of the logging directory.");

            return OpenFile(logFilePath);
        }

        #endregion
    }
}
