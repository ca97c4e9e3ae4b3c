/*
 * Serves diagnostics and configuration endpoints for the host: anonymous ping and
 * authentication-server lookups, a snapshot of OS, runtime, network interfaces and hardware
 * fingerprint, log listings and downloads, and reading or changing the discovery endpoint. Each
 * action passes its work to a service injected once through the constructor and kept in a readonly
 * field. The logs and micro-service providers are optional. Log actions handle a missing provider
 * with empty results or error codes. A missing micro-service provider is replaced by an empty one.
 */
#region

using System;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.PlatformAbstractions;
using Evvovik.Configuration.Web.Models;
using Evvovik.Configuration.Web.Services;
using Evvovik.Discovery.Configuration;
using Evvovik.HardwareInfo;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

#endregion

namespace Evvovik.Configuration.Web.Controllers
{
    [Authorize]
    [Route("api/v2/[controller]")]
    public class SystemController : Controller
    {
        private readonly IDiscoveryConfiguration _discoveryConfiguration;
        private readonly DiscoveryRuntimeInfo _discoveryRuntimeInfo;
        private readonly IAuthenticationServerDiscovery _authServerDiscovery;
        private readonly ILogsProvider _logsProvider;
        private readonly IMicroServiceInformationProvider _microServiceInformationProvider;
        private readonly IHardwareFingerprint _fingerprint;
        private readonly PlatformServices _platformServices;
        private readonly ILogger _logger;

        /// <summary>
        /// The first five dependencies are required and throw ArgumentNullException when null; the
        /// last two default to null so the container can build the controller without them.
        /// </summary>
        public SystemController(
            IDiscoveryConfiguration discoveryConfiguration,
            DiscoveryRuntimeInfo discoveryRuntimeInfo,
            IAuthenticationServerDiscovery authServerDiscovery,
            ILogger logger,
            IHardwareFingerprint fingerprint,
            IMicroServiceInformationProvider microServiceInformationProvider = null,
            ILogsProvider logsProvider = null)
        {
            if (discoveryConfiguration == null)
            {
                throw new ArgumentNullException(nameof(discoveryConfiguration));
            }
            if (discoveryRuntimeInfo == null)
            {
                throw new ArgumentNullException(nameof(discoveryRuntimeInfo));
            }
            if (authServerDiscovery == null)
            {
                throw new ArgumentNullException(nameof(authServerDiscovery));
            }
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            if (fingerprint == null)
            {
                throw new ArgumentNullException(nameof(fingerprint));
            }

            _discoveryConfiguration = discoveryConfiguration;
            _discoveryRuntimeInfo = discoveryRuntimeInfo;
            _authServerDiscovery = authServerDiscovery;
            // Stored even when null; GetLogs, GetLogFiles and DownloadLogFile check it before use.
            _logsProvider = logsProvider;
            _logger = logger;
            // Substituting the Empty provider here lets GetUiPlugins call it without a null check.
            _microServiceInformationProvider = microServiceInformationProvider ?? MicroServiceInformationProvider.Empty;
            _fingerprint = fingerprint;
            _platformServices = PlatformServices.Default;
        }

        /// <summary>
        /// Returns the fixed text Ok without touching any dependency, and anonymous callers may
        /// reach it.
        /// </summary>
        [HttpGet("Ping")]
        [AllowAnonymous]
        public string Ping()
        {
            return "Ok";
        }

        [HttpGet("ThrowException")]
        [AllowAnonymous]
        public void ThrowException()
        {
            throw new Exception("Test-Exception thrown at " + DateTime.Now);
        }

        /// <summary>
        /// Reachable without authentication; passing CancellationToken.None means an aborted HTTP
        /// request does not cancel the discovery lookup.
        /// </summary>
        [HttpGet("GetAuthUrls")]
        [AllowAnonymous]
        public Task<List<Uri>> GetAuthUrls()
        {
            return _authServerDiscovery.GetUrls(CancellationToken.None);
        }

        [HttpGet("GetUiPlugins")]
        public IEnumerable<MicroServiceInformation> GetUiPlugins()
        {
            return _microServiceInformationProvider.GetMicroServiceInformations();
        }

        [HttpGet("GetSystemInfo")]
        public SystemInfo GetSystemInfo()
        {
            var networkInterfaces = new List<NetworkInterfaceInfo>();

            // Only interfaces with at least one unicast address are listed, so adapters with no
            // assigned address are left out.
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.GetIPProperties().UnicastAddresses.Count > 0)
                {
                    // Both values come from helpers that catch platform exceptions, so one
                    // interface that cannot report them does not fail the whole response.
                    var networkInterfaceInfo = new NetworkInterfaceInfo
                    {
                        Description = GetDescription(networkInterface),
                        NetworkSpeed = GetNetworkSpeed(networkInterface)
                    };

                    networkInterfaces.Add(networkInterfaceInfo);
                }
            }

            var framework = _platformServices.Application.RuntimeFramework;

            // OsVersion joins operating system, version and platform as "Name (vVersion,
            // Platform)", and DotNetVersion joins framework name, version, architecture and
            // profile the same way.
            var systemInfo = new SystemInfo
            {
                CpuType = "Not implemented in RC1 (CPUs #" + Environment.ProcessorCount + ")",
                OsVersion = Microsoft.DotNet.PlatformAbstractions.RuntimeEnvironment.OperatingSystem +
                            " (v" +
                            Microsoft.DotNet.PlatformAbstractions.RuntimeEnvironment.OperatingSystemVersion + ", " +
                            Microsoft.DotNet.PlatformAbstractions.RuntimeEnvironment.OperatingSystemPlatform + ")",
                RamSize = "Not implemented in RC1",
                DotNetVersion = framework.FullName +
                                " (" + framework.Version + ", " +
                                Microsoft.DotNet.PlatformAbstractions.RuntimeEnvironment.RuntimeArchitecture +
                                ", " + framework.Profile +
                                ")",
                SystemType = "Not implemented in RC1",
                ComputerName = "Not implemented in RC1",
                HostName = Dns.GetHostName(),
                Domain = "Not implemented in RC1",
                NetworkInterfaces = networkInterfaces,
                HardwareFingerprint = _fingerprint.Fingerprint
            };

            return systemInfo;
        }

        /// <summary>
        /// Converts bits per second to a whole-number label. For example, 100000000 gives 100
        /// MBit/s and 1400000 rounds to 1 MBit/s. 10000000000 is 10000 MBit, which is at least
        /// 1000, so it becomes 10 GBit/s. A non-positive speed, or an exception while reading it,
        /// yields an empty string.
        /// </summary>
        private string GetNetworkSpeed(NetworkInterface networkInterface)
        {
            try
            {
                if (networkInterface.Speed <= 0)
                {
                    return string.Empty;
                }

                double mbits = networkInterface.Speed / 1000000.0;

                return mbits >= 1000 ? string.Format("{0:#} GBit/s", mbits / 1000) : string.Format("{0:#} MBit/s", mbits);
            }
            catch (Exception e)
            {
                //Mono has a known issue with the property "Speed"
                //https://bugzilla.xamarin.com/show_bug.cgi?id=10522
                _logger.LogError(0, e, "Error during accessing the property \"Speed\" of a network interface.");

                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to the interface name only for PlatformNotSupportedException; other
        /// exceptions propagate into GetSystemInfo.
        /// </summary>
        private string GetDescription(NetworkInterface networkInterface)
        {
            try
            {
                return networkInterface.Description;
            }
            catch (PlatformNotSupportedException)
            {
                //Mono can throw this exception:
                //https://bugzilla.xamarin.com/show_bug.cgi?id=21296
                return networkInterface.Name;
            }
        }

        /// <summary>
        /// Passes Information as the minimum level; with no provider, or when the provider returns
        /// null, the caller gets an empty list.
        /// </summary>
        [HttpGet("GetLogs")]
        public List<Log> GetLogs()
        {
            return _logsProvider?.GetLogs(LogLevel.Information) ?? new List<Log>(0);
        }

        [HttpGet("GetLogFiles")]
        public List<LogFile> GetLogFiles()
        {
            return _logsProvider?.GetLogFiles() ?? new List<LogFile>(0);
        }

        /// <summary>
        /// Answers 400 when no logs provider is registered. Answers 404 when the name is empty,
        /// when the list is null, or when no listed file has exactly this name under ordinal,
        /// case-sensitive comparison. Only a name the provider itself lists is passed on to
        /// GetLogFile.
        /// </summary>
        [HttpGet("DownloadLogFile")]
        public IActionResult DownloadLogFile([FromQuery]string filename)
        {
            if (_logsProvider == null)
            {
                return BadRequest();
            }

            var logFiles = _logsProvider.GetLogFiles();
            if (string.IsNullOrEmpty(filename) || logFiles == null ||
                !logFiles.Any(f => f != null && string.Equals(f.FileName, filename, StringComparison.Ordinal)))
            {
                return NotFound();
            }

            var stream = _logsProvider.GetLogFile(filename);
            // ASP.NET Core disposes the stream after writing the response; filename also becomes
            // the download name.
            return File(stream, "text/plain", filename);
        }

        [HttpGet("GetDiscoveryNetworkInformation")]
        public DiscoveryNetworkInformation GetDiscoveryNetworkInformation()
        {
            // Each address is turned into its text form; an unset list yields an empty result
            // because the getter creates one.
            return new DiscoveryNetworkInformation
            {
                LocalAddresses = _discoveryRuntimeInfo.LocalAddresses.Select(ip => ip.ToString()).ToList()
            };
        }

        [HttpGet("GetDiscoveryConfiguration")]
        public DiscoveryConfiguration GetDiscoveryConfiguration()
        {
            return new DiscoveryConfiguration
            {
                IP = _discoveryConfiguration.Endpoint.Address.ToString(),
                Port = _discoveryConfiguration.Endpoint.Port
            };
        }

        [HttpPost("UpdateDiscoveryConfiguration")]
        public void UpdateDiscoveryConfiguration([FromBody]DiscoveryConfiguration config)
        {
            // IPAddress.Parse throws FormatException for text that is not a literal IP address, so
            // host names are not accepted here.
            _discoveryConfiguration.ChangeEndpoint(new IPEndPoint(IPAddress.Parse(config.IP), config.Port));
        }
    }
}
