/*
 * Carries local addresses as text; the getter replaces a null field with a new empty list, so
 * reads never return null.
 */
#region

using System.Collections.Generic;

#endregion

namespace Evvovik.Configuration.Web.Models
{
    public class DiscoveryNetworkInformation
    {
        private List<string> _localAddresses;

        public List<string> LocalAddresses
        {
            get { return _localAddresses ?? (_localAddresses = new List<string>()); }
            set { _localAddresses = value; }
        }
    }
}
