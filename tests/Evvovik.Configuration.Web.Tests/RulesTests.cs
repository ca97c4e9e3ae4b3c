/*
 * Tests the log parsing and the two resource file providers, built directly without the web host.
 * Each test writes its own files into a fresh temporary directory, so the tests don't depend on
 * one another or on what the app has logged.
 */
using System;
using System.IO;
using System.Linq;
using Evvovik.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Evvovik.Configuration.Web.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Builds one log record framed the way Program's Serilog template writes it, so parsing
        /// can be tested without Serilog.
        /// </summary>
        private static string Record(string level, string message, string exception = "")
        {
            return LogFormatInfo.RecordSeparator + "2026-12-11 10:00:00.000 +00:00" + LogFormatInfo.UnitSeparator + "[" + level + "]" +
                   LogFormatInfo.UnitSeparator + message + LogFormatInfo.UnitSeparator + exception + LogFormatInfo.RecordSeparator + Environment.NewLine;
        }

        [Fact]
        public void LogsProvider_ParsesTheNewestFile_NewestFirst_FromTheMinimumLevel()
        {
            var directory = Directory.CreateTempSubdirectory().FullName;
            // This file's name has the earlier day, and its record must not show up in the parsed
            // logs.
            File.WriteAllText(Path.Combine(directory, "app-20261210.txt"), Record("Error", "older file"));
            File.WriteAllText(Path.Combine(directory, "app-20261211.txt"),
                Record("Fatal", "stopped") + Record("Debug", "filtered") + Record("Information", "first line\nsecond line") + Record("Error", "failed", "System.Exception: boom\n   at X\n"));
            var provider = new DefaultSerilogFileLogsProvider(directory, "app-");

            // From Information up: the Debug record is dropped, and the rest come newest first, in
            // reverse file order.
            var logs = provider.GetLogs(LogLevel.Information);

            Assert.Equal(new[] { "failed", "first line" + Environment.NewLine + "second line", "stopped" }, logs.Select(l => l.Message));
            Assert.Equal(new[] { "Error", "Information", "Fatal" }, logs.Select(l => l.Level));
            // Line breaks inside messages come back as Environment.NewLine, and the exception's
            // trailing line break is trimmed.
            Assert.Equal("System.Exception: boom" + Environment.NewLine + "   at X", logs[0].Exception);
            Assert.Equal("2026-12-11T10:00:00", DateTime.Parse(logs[0].Date).ToUniversalTime().ToString("s"));
            Assert.Equal(new DateTime(2026, 12, 10), provider.GetLogFiles().Single(f => f.FileName == "app-20261210.txt").Date);
            Assert.Throws<InvalidOperationException>(() => provider.GetLogFile("../outside.txt"));
            // A sibling directory whose name starts with the log directory's name must be refused
            // too, not just a plain '..' path.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(directory + "-other").FullName, "app-20261211.txt"), Record("Error", "sibling"));
            Assert.Throws<InvalidOperationException>(() => provider.GetLogFile("../" + Path.GetFileName(directory) + "-other/app-20261211.txt"));
        }

        [Fact]
        public void ResourceFileProvider_FindsEmbeddedFilesWithDashInFolderAndFileName()
        {
            var provider = new ResourceFileProvider("Evvovik.Configuration.Web.Tests.wwwroot.", typeof(RulesTests).Assembly, "vendor-lib.js");

            // Dashes in the folder and file names must still find the embedded resource;
            // RootComponent returns the same file object.
            var file = provider.GetFileByUrl("js-lib/vendor-lib.js");

            Assert.Equal("vendor-lib.js", file.FileName);
            Assert.Same(file, provider.RootComponent());
            using var reader = new StreamReader(provider.GetFileStream(file.ResourcePath));
            Assert.Contains("vendor-lib", reader.ReadToEnd());
            Assert.Null(provider.GetFileByUrl("js-lib/other.js"));
        }

        [Fact]
        public void DevelopmentResourceFileProvider_ServesFilesBelowItsDirectoryOnly()
        {
            var parent = Directory.CreateTempSubdirectory().FullName;
            var directory = Directory.CreateDirectory(Path.Combine(parent, "web", "js.lib")).Parent.FullName;
            File.WriteAllText(Path.Combine(directory, "js.lib", "app.js"), "// app");
            File.WriteAllText(Path.Combine(parent, "outside.js"), "// outside");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(parent, "web-other")).FullName, "outside.js"), "// outside");
            var provider = new ConfigurationWebDevelopmentResourceFileProvider(NullLogger.Instance, directory);

            var file = provider.GetFileByUrl("js.lib/app.js");

            Assert.Equal("js.lib/app.js", file.GetResourcePathAsUrl());
            Assert.Equal(file.ResourcePath, provider.RootComponent().ResourcePath);
            using (var stream = provider.GetFileStream(file.ResourcePath)) Assert.NotNull(stream);
            // Paths to the parent or to the sibling web-other give null, and so does an absolute
            // path outside the directory.
            Assert.Null(provider.GetFileByUrl("../outside.js"));
            Assert.Null(provider.GetFileByUrl("../web-other/outside.js"));
            Assert.Null(provider.GetFileStream(Path.Combine(parent, "outside.js")));
        }
    }
}
