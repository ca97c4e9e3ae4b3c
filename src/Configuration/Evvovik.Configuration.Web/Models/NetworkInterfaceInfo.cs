/*
 * Label and formatted speed of one network interface for the system report.
 */
namespace Evvovik.Configuration.Web.Models
{
    public class NetworkInterfaceInfo
    {
        public string Description { get; set; }

        public string NetworkSpeed { get; set; }
    }
}
