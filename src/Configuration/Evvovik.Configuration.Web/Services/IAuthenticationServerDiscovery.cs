/*
 * Finds the base URLs of authentication servers asynchronously, accepting an optional cancellation
 * token.
 */
#region

using System;
using System.Threading;
using Evvovik.Security;
using System.Threading.Tasks;
using System.Collections.Generic;

#endregion

namespace Evvovik.Configuration.Web.Services
{
    public interface IAuthenticationServerDiscovery
    {
        Task<List<Uri>> GetUrls(CancellationToken cancellationToken = default(CancellationToken));
    }
}
