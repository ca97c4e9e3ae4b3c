using System.Collections.Generic;
using System.Net;

namespace Evvovik.Registration
{
    public class ServicesBaseData
    {
        /// <summary>
        /// The endpoints of the service registration servers (SRS) that answered.
        /// </summary>
        public List<IPEndPoint> RegistrationServerEndpoints { get; } = new List<IPEndPoint>();

        /// <summary>
        /// Empty both when the SRS has no services and when it did not answer.
        /// </summary>
        public List<RegisteredServiceBaseDto> Services { get; } = new List<RegisteredServiceBaseDto>();
    }
}
