using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Evvovik.HardwareInfo
{
    /// <summary>
    /// A fingerprint of this machine: a SHA-256 hash over the physical addresses of its network interfaces.
    /// </summary>
    public class HardwareFingerprint : IHardwareFingerprint
    {
        /// <summary>
        /// Computed once, on first use, for the life of the instance.
        /// </summary>
        private readonly Lazy<string> _fingerprint = new Lazy<string>(ComputeFingerprint);

        public string Fingerprint => _fingerprint.Value;

        private static string ComputeFingerprint()
        {
            // Interfaces without a physical address are left out. The ordinal sort keeps the hash
            // independent of enumeration order.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(a => a.Length > 0)
                .OrderBy(a => a, StringComparer.Ordinal);

            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join(";", addresses))));
        }
    }
}
