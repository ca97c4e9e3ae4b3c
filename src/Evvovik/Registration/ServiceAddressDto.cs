/*
 * One address of a registered service, given as a server URL.
 */
namespace Evvovik.Registration
{
    public class ServiceAddressDto
    {
        public string ServerUrl { get; set; }
    }
}
