/*
 * One log entry for clients, with date, level, message and exception as text.
 */
namespace Evvovik.Configuration.Web.Models
{
    public class Log
    {
        public string Date { get; set; }
        public string Level { get; set; }
        public string Message { get; set; }

        public string Exception { get; set; }
    }
}
