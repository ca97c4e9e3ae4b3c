using System;
using System.Net;

namespace Evvovik.Discovery.Configuration
{
    /// <summary>
    /// The SRS endpoint from the settings, until it is changed.
    /// This class is safe to use in a multi-threaded environment.
    /// </summary>
    public class DiscoveryEndpointConfiguration : IDiscoveryConfiguration
    {
        /// <summary>
        /// Volatile, so a change made by one thread is read by the others without a lock.
        /// </summary>
        private volatile IPEndPoint _endpoint;

        public DiscoveryEndpointConfiguration(IPEndPoint endpoint)
        {
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));

            _endpoint = endpoint;
        }

        public IPEndPoint Endpoint => _endpoint;

        public void ChangeEndpoint(IPEndPoint endpoint)
        {
            // Null is refused, so Endpoint is never null.
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));

            _endpoint = endpoint;
        }
    }
}
