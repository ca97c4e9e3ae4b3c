/*
 * Holds the local IP addresses that SystemController reports; the getter replaces a null value
 * with an empty read-only list, so reads never return null.
 */
#region

using System.Collections.Generic;
using System.Net;

#endregion

namespace Evvovik.Configuration.Web.Models
{
    public class DiscoveryRuntimeInfo
    {
        private IReadOnlyCollection<IPAddress> _localAddresses;

        public IReadOnlyCollection<IPAddress> LocalAddresses
        {
            get { return _localAddresses ?? (_localAddresses = new List<IPAddress>().AsReadOnly()); }
            set { _localAddresses = value; }
        }
    }
}
