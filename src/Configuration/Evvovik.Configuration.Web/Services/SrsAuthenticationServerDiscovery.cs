/*
 * Turns service registration data into authentication server URLs. GetUrls asks GetStsServices for
 * services that are running or registered and prefers the addresses of running ones. It falls back
 * to registered ones when no running service has addresses. It then appends ids/ to each server
 * URL. Problems are only logged as warnings, so callers get an empty list rather than an
 * exception.
 */
#region

using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Evvovik.Security;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvovik.Registration;

#endregion

namespace Evvovik.Configuration.Web.Services
{
    public class SrsAuthenticationServerDiscovery : IAuthenticationServerDiscovery
    {
        private readonly ILogger _logger;

        private readonly AuthenticationServiceDiscovery _authenticationServiceDiscovery;

        public SrsAuthenticationServerDiscovery(ILogger logger, AuthenticationServiceDiscovery authenticationServiceDiscovery)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            if (authenticationServiceDiscovery == null)
            {
                throw new ArgumentNullException(nameof(authenticationServiceDiscovery));
            }
            _logger = logger;
            _authenticationServiceDiscovery = authenticationServiceDiscovery;
        }


        public async Task<List<Uri>> GetUrls(CancellationToken cancellationToken = default(CancellationToken))
        {
            var stsServices = await GetStsServices(cancellationToken);
            // Example: if A runs and B is only registered, only A's addresses are used; if neither
            // runs, B's are.
            var addresses = stsServices.Where(s => s.Running).SelectMany(s => s.Addresses).ToList();
            if (!addresses.Any())
            {
                addresses = (from s in stsServices where s.Registered from a in s.Addresses select a).ToList();
            }
            _logger.LogInformation("Authentication Server Url: {@ServerUrl}", addresses);
            // Relative resolution replaces the last path segment unless ServerUrl ends with a
            // slash, so a base path /auth becomes /ids/ while /auth/ becomes /auth/ids/.
            return addresses.Select(address => new Uri(new Uri(address.ServerUrl),"ids/")).ToList();
        }

        private async Task<List<RegisteredServiceBaseDto>> GetStsServices(CancellationToken cancellationToken)
        {
            // The checks below form one else-if chain, so at most one warning is logged, and none
            // stops the method; several running services are all still returned.
            var servicesBase = await _authenticationServiceDiscovery.GetServicesBaseData(cancellationToken);

            //Fetch SRS
            if (servicesBase.RegistrationServerEndpoints.Count == 0)
            {
                _logger.LogWarning("SRS AuthenticationServerDiscovery: SRS not found => Cannot search for STS.");
            }
            else if (servicesBase.Services.Count == 0)
            {
                _logger.LogWarning("SRS AuthenticationServerDiscovery: STS not found.");
            }
            else if (servicesBase.Services.Count(s => s.Running) > 1)
            {
                _logger.LogWarning("SRS AuthenticationServerDiscovery: More than 1 STS found.");
            }

            return servicesBase.Services.Where(s => s.Running || s.Registered).ToList();
        }
    }
}
