/*
 * Asks the SRS endpoint currently held in IDiscoveryConfiguration for its authentication services
 * and wraps the answer in ServicesBaseData. The endpoint is read again on each call, so
 * ChangeEndpoint applies from the next query on.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Discovery.Configuration;
using Evvovik.Registration;

namespace Evvovik.Security
{
    /// <summary>
    /// Asks the service registration server (SRS) for the authentication services (STS) registered there.
    /// </summary>
    public class AuthenticationServiceDiscovery
    {
        private const string AuthenticationServicesPath = "api/v2/Registration/AuthenticationServices";

        /// <summary>
        /// Shared by all instances. After 10 seconds the request is cancelled, and the
        /// TaskCanceledException this raises is swallowed below unless the caller's own token was
        /// cancelled.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly IDiscoveryConfiguration _discoveryConfiguration;

        public AuthenticationServiceDiscovery(IDiscoveryConfiguration discoveryConfiguration)
        {
            if (discoveryConfiguration == null) throw new ArgumentNullException(nameof(discoveryConfiguration));

            _discoveryConfiguration = discoveryConfiguration;
        }

        /// <summary>
        /// An SRS that does not answer gives a result without registration server endpoints and services.
        /// </summary>
        public async Task<ServicesBaseData> GetServicesBaseData(CancellationToken cancellationToken)
        {
            // Read once, so the URL queried and the endpoint recorded in the result agree even if
            // the configuration changes meanwhile.
            var endpoint = _discoveryConfiguration.Endpoint;
            var result = new ServicesBaseData();
            try
            {
                var services = await HttpClient.GetFromJsonAsync<List<RegisteredServiceBaseDto>>($"http://{endpoint}/{AuthenticationServicesPath}", cancellationToken);
                // Recorded only after an answer arrives, so an empty endpoint list means no SRS
                // answered; a JSON null body counts as no services.
                result.RegistrationServerEndpoints.Add(endpoint);
                result.Services.AddRange(services ?? new List<RegisteredServiceBaseDto>());
            }
            catch (Exception e) when (e is HttpRequestException || (e is TaskCanceledException && !cancellationToken.IsCancellationRequested))
            {
            }

            return result;
        }
    }
}
