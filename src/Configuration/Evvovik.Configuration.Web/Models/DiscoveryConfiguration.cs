/*
 * Address text and port of the discovery endpoint, exchanged with clients.
 */
namespace Evvovik.Configuration.Web.Models
{
    public class DiscoveryConfiguration
    {
        public string IP { get; set; }

        public int Port { get; set; }
    }
}
