using System.Net;

namespace Evvovik.Discovery.Configuration
{
    /// <summary>
    /// Where the service registration server (SRS) is reached.
    /// </summary>
    public interface IDiscoveryConfiguration
    {
        /// <summary>
        /// AuthenticationServiceDiscovery reads this on each query, so a change applies next time.
        /// </summary>
        IPEndPoint Endpoint { get; }

        void ChangeEndpoint(IPEndPoint endpoint);
    }
}
