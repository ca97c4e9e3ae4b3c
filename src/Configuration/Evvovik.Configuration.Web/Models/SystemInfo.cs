/*
 * Snapshot that SystemController.GetSystemInfo fills and returns: OS, runtime, host name, hardware
 * fingerprint and network interfaces, mostly as text.
 */
#region

using System.Collections.Generic;

#endregion

namespace Evvovik.Configuration.Web.Models
{
    public class SystemInfo
    {
        private List<NetworkInterfaceInfo> _networkInterfaces;

        public string CpuType { get; set; }

        public string OsVersion { get; set; }

        public string RamSize { get; set; }

        public string DotNetVersion { get; set; }

        public string SystemType { get; set; }

        public string ComputerName { get; set; }

        public string Domain { get; set; }

        public string HostName { get; set; }

        /// <summary>
        /// Never returns null: a null field is replaced by a new empty list on first read.
        /// </summary>
        public List<NetworkInterfaceInfo> NetworkInterfaces
        {
            get { return _networkInterfaces ?? (_networkInterfaces = new List<NetworkInterfaceInfo>()); }
            set { _networkInterfaces = value; }
        }

        public string HardwareFingerprint { get; set; }
    }
}
