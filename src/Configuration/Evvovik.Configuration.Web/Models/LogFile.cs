/*
 * Names one log file; its date is optional and may be null.
 */
#region

using System;

#endregion

namespace Evvovik.Configuration.Web.Models
{
    public class LogFile
    {
        public DateTime? Date { get; set; }
        public string FileName { get; set; }
    }
}
