/*
 * Lists recent log entries at or above a level, lists log files, and opens one file by name as a
 * stream.
 */
#region

using Microsoft.Extensions.Logging;
using Evvovik.Configuration.Web.Models;
using System.Collections.Generic;
using System.IO;

#endregion

namespace Evvovik.Configuration.Web
{
    public interface ILogsProvider
    {
        List<Log> GetLogs(LogLevel minLogLevel);

        List<LogFile> GetLogFiles();

        Stream GetLogFile(string filename);
    }
}
